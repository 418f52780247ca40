// Plain stand-in for Segment.Model (Analytics.NET): the dictionaries and options a call carries.
using System.Collections.Generic;

namespace Segment.Model
{
    public class Traits : Dictionary<string, object> { }

    public class Properties : Dictionary<string, object> { }

    public class Context : Dictionary<string, object> { }

    public class Options
    {
        public string AnonymousId { get; private set; }
        public Context Context { get; } = new Context();

        public Options SetAnonymousId(string anonymousId)
        {
            AnonymousId = anonymousId;
            return this;
        }
    }
}

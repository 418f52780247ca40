using System;
using System.Globalization;

namespace ZalbeVo
{
    /// <summary>
    /// Base of the JSON contracts that send dates to the server.
    /// </summary>
    public class BrariVoJsonBase
    {
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC as invariant text, e.g. "1577934245".
        /// </summary>
        protected string DateTimeToUnixTimestamp(DateTime dateTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long seconds = (long)(dateTime.ToUniversalTime() - epoch).TotalSeconds;
            return seconds.ToString(CultureInfo.InvariantCulture);
        }
    }
}

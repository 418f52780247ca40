/*
 * Describes an event that arrives as a named message with an optional channel and a string
 * payload, plus a generic form that also carries the payload as a typed object.
 */
using System.Runtime.Serialization;

namespace BrariVo.Common.Environment
{
    public interface IIncomingEvent
    {
        [DataMember(Name = "event")]
        string EventName { get; set; }

        [DataMember(Name = "channel", EmitDefaultValue = false, IsRequired = false)]
        string Channel { get; set; }

        [DataMember(Name = "data")]
        string Data { get; set; }
    }

    public interface IIncomingEvent<T> : IIncomingEvent
    {
        /// <summary>
        /// Typed counterpart of Data, for callers that know the payload type T.
        /// </summary>
        T DataObject { get; set; }
    }
}

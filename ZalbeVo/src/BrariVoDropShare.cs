/*
 * Recipients, subject and message for sharing; null members serialize as JSON null, since
 * EmitDefaultValue stays true.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoDropShare
    {
        [DataMember(Name = "recipients")]
        public string[] Recipients { get; set; }

        [DataMember(Name = "subject")]
        public string Subject { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}

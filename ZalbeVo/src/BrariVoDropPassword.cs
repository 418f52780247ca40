/*
 * Carries one value under the "password" key for serialization.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoDropPassword
    {
        [DataMember(Name = "password")]
        public string Password { get; set; }
    }
}

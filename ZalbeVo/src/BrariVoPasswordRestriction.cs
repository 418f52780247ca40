/*
 * Carries one "password" value; build it empty and set Password, or pass the password to the
 * second constructor.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoPasswordRestriction
    {
        public BrariVoPasswordRestriction()
        {}

        public BrariVoPasswordRestriction(string password)
        {
            Password = password;
        }

        [DataMember(Name = "password")]
        public string Password { get; set; }
    }
}

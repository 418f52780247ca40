/*
 * Pairs a user list with a notify flag; the parameterless constructor leaves Users null and Notify
 * false, and the other stores the caller's list reference.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZalbeVo
{
    [DataContract]
    public class BrariVoMembersRestriction
    {
        public BrariVoMembersRestriction() {}

        public BrariVoMembersRestriction(List<string> users, bool notify)
        {
            Users = users;
            Notify = notify;
        }

        [DataMember(Name = "users")]
        public List<string> Users {get ; set;}

        [DataMember(Name = "notify")]
        public bool Notify { get; set; }
    }
}

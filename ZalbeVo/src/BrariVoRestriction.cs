using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// Body of a drop's security update: the chosen option (a BrariVoDropSecurityOption name), its
    /// settings (BrariVoPasswordRestriction, BrariVoMembersRestriction or BrariVoNewDropSecurity),
    /// and the expiry to set or to remove.
    /// </summary>
    [DataContract]
    public class BrariVoRestriction
    {
        [DataMember(Name = "option")]
        public string Option { get; set; }

        [DataMember(Name = "settings")]
        public object Settings { get; set; }

        [DataMember(Name = "expiration")]
        public BrariVoDropExpiresAt Expiration { get; set; }

        [DataMember(Name = "remove_expiration")]
        public bool RemoveExpiration { get; set; }
    }
}

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// The signed-in account. Only ID, Email, Team and Socket come with "account"; the sign-in
    /// fills the rest from the later calls (token, plan, teams, abilities, ...).
    /// </summary>
    [DataContract]
    public class BrariVoUser
    {
        [DataMember(Name = "id")]
        public int ID { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "team")]
        public BrariVoTeam Team { get; set; }

        [DataMember(Name = "socket")]
        public BrariVoPusherDetails Socket { get; set; }

        public string Token { get; set; }

        public string JWTToken { get; set; }

        public string GraphQLToken { get; set; }

        public BrariVoPlan Plan { get; set; }

        public List<BrariVoTeam> Teams { get; set; }

        public BrariVoUserAbilities Abilities { get; set; }

        public BrariVoActionBar ActionBar { get; set; }

        public BrariVoMessageContainer LimitMessages { get; set; }

        public BrariVoAchievements Achievements { get; set; }
    }
}

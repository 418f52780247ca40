using System.Runtime.Serialization;

namespace ZalbeVo
{
    /// <summary>
    /// A team of the account. ReqFormattedTeamId is the owner id the GraphQL queries take.
    /// </summary>
    [DataContract]
    public class BrariVoTeam
    {
        [DataMember(Name = "slug")]
        public string Slug { get; set; }

        [DataMember(Name = "req_formatted_team_id")]
        public string ReqFormattedTeamId { get; set; }
    }
}

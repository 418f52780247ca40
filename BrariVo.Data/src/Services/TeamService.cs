/*
 * Invites someone by email to a team through the team's invitations route.
 */
using System.Threading.Tasks;
using BrariVo.Data.Core;
using ZalbeVo;
using RestSharp;

namespace BrariVo.Data.Services
{
    public class TeamService : AuthorizedServiceBase, ITeamService
    {
        public TeamService(IBrariVoContextLocator contextLocator)
            : base(contextLocator)
        {
        }

        public Task<BrariVoInvitationResponse> InviteMember(BrariVoTeam team, string email)
        {
            var content = new {invitation = new {email}};
            // The URL is built by joining the client's BaseUrl with the team's Slug, so BaseUrl
            // needs a trailing slash: ".../api/" gives ".../api/teams/{slug}/invitations".
            var url = $"{GetClient().BaseUrl}teams/{team.Slug}/invitations";
            return ExecuteAsync<BrariVoInvitationResponse>(url, Method.POST, content);
        }
    }
}

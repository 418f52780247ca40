using BrariVo.Data.Core;
using System.Threading.Tasks;
using BrariVo.Data.Services;
using ZalbeVo;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Team membership invitations.
    /// </summary>
    public interface ITeamService
    {
        /// <summary>
        /// Invites a member to subscribe using a specific email address
        /// </summary>
        /// <param name="team">Team account to be sent the invite</param>
        /// <param name="email">Email to be invited</param>
        /// <returns>The status of the invitation</returns>
        Task<BrariVoInvitationResponse> InviteMember(BrariVoTeam team, string email);
    }
}

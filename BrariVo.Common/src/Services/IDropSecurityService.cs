/*
 * Reads a drop's security settings and updates its restriction and expiration, optionally removing
 * an existing expiration.
 */
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using ZalbeVo;

using System.Threading.Tasks;

namespace BrariVo.Common.Services
{
    public interface IDropSecurityService
    {
        Task<BrariVoDropSecurity> GetSecurity(DropItem drop);

        Task UpdateSecurity(DropItem model, DropRestriction restriction,
            CustomAutoDestroy expiration, bool removeExpiration);
    }
}

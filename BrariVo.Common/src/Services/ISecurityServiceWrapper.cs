/*
 * Async access to a drop's security settings: read them, or update restriction and expiration.
 */
using System.Threading.Tasks;
using ZalbeVo;
using BrariVo.Common.Model;

namespace BrariVo.Common.Services
{
    public interface ISecurityServiceWrapper
    {
        Task<BrariVoDropSecurity> GetSecurity(DropItem drop);
        /// <summary>
        /// removeExpiration is passed alongside the expiration value as a separate flag.
        /// </summary>
        Task UpdateSecurity(DropItem model, DropRestriction restriction, CustomAutoDestroy expiration, bool removeExpiration);
    }
}

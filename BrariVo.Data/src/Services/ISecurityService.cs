using BrariVo.Data.Core;
using System.Threading.Tasks;
using BrariVo.Data.Exceptions;
using ZalbeVo;

namespace BrariVo.Data.Services
{
    /// <summary>
    /// Per-item access restrictions by user, domain or IP address.
    /// </summary>
    public interface ISecurityService
    {
        /// <summary>
        /// Retrieves the restrictions per user, domain and or ip address of an item
        /// </summary>
        /// <param name="item">Item to be queried</param>
        /// <returns>The <see cref="BrariVoDropSecurity" /> of the item</returns>
        Task<BrariVoDropSecurity> GetSecurity(BrariVoItem item);
        /// <summary>
        /// Secures an item for a specific user, domain and or ip address
        /// </summary>
        Task UpdateSecurity(BrariVoItem data, BrariVoRestriction restriction);
    }
}

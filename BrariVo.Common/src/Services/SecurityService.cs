/*
 * Reads and updates drop security through the wrapper. For an update, it builds optional
 * expiration data from a CustomAutoDestroy, converts the restriction and expiration into the API
 * model with DropRestrictionConverter, and sends that model with the drop's data.
 */
using System.Threading.Tasks;
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using BrariVo.Common.Communication;
using ZalbeVo;

namespace BrariVo.Common.Services
{
    public class SecurityService : ServiceBase, IDropSecurityService
    {
        public SecurityService(IBrariVoWrapper brariVoWrapper) : base(brariVoWrapper)
        {
        }

        public Task<BrariVoDropSecurity> GetSecurity(DropItem drop)
        {
            return _brariVoWrapper.GetSecurity(drop);
        }

        public Task UpdateSecurity(DropItem drop, DropRestriction restriction,
            CustomAutoDestroy expiration, bool removeExpiration)
        {
            BrariVoDropExpiresAt expirationData = null;
            // Expiration data is built only when expiration is non-null and HasValue; otherwise
            // null goes to the converter.
            if (expiration != null && expiration.HasValue)
            {
                expirationData = new BrariVoDropExpiresAt()
                {
                    ExpiresAt = expiration.GetDestroyTime(System.DateTime.UtcNow),
                    ExpiresAfterViews = expiration.Views
                };
            }


            var converter = new DropRestrictionConverter();
            // removeExpiration is handed to the converter alongside the possibly null expiration
            // data.
            var security = converter.ToApiModel(restriction, expirationData, removeExpiration);
            return _brariVoWrapper.UpdateSecurity(drop.Data, security);
        }
    }
}

/*
 * Passes drop security reads and writes through to ISecurityService, and turns the UI's
 * restriction and auto-destroy choices into the API settings model through
 * DropRestrictionConverter.
 */
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using BrariVo.Data.Services;
using ZalbeVo;
using System.Threading.Tasks;

namespace BrariVo.Common.Services
{
    public class SecurityServiceWrapper : ISecurityServiceWrapper
    {
        private ISecurityService _securityService;

        public SecurityServiceWrapper(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        public Task<BrariVoDropSecurity> GetSecurity(DropItem drop)
        {
            return _securityService.GetSecurity(drop.Data);
        }

        public Task UpdateSecurity(DropItem drop, DropRestriction restriction, CustomAutoDestroy expiration, bool removeExpiration)
        {
            BrariVoDropExpiresAt expiresAt = null;
            // With no expiration, or one without a value, expiresAt stays null and only the
            // restriction and removeExpiration reach the converter; otherwise the destroy time is
            // computed from the current UTC time.
            if (expiration != null && expiration.HasValue)
            {
                expiresAt = new BrariVoDropExpiresAt
                {
                    ExpiresAt = expiration.GetDestroyTime(System.DateTime.UtcNow),
                    ExpiresAfterViews = expiration.Views
                };
            }
            var converter = new DropRestrictionConverter();
            var setting = converter.ToApiModel(restriction, expiresAt, removeExpiration);
            return _securityService.UpdateSecurity(drop.Data, setting);
        }
    }
}

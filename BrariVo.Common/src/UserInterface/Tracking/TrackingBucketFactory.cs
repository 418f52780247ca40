/*
 * Creates TrackingBucket instances pre-filled with the app name, campaign source, version and the
 * signed-in account's plan, so callers supply only the event name and optional extras.
 */
using BrariVo.Common.Data;
using BrariVo.Common.Environment;

namespace BrariVo.Common.UserInterface.Tracking
{
    public class TrackingBucketFactory
    {
        private IVersionInfo _versionInfo;

        private IConstants _consts;

        private ISessionManager _sessionManager;

        private const string CAMPAIGN_SOURCE = "win_app";

        private const string APP_NAME = "BrariVo for Windows";

        public TrackingBucketFactory(IVersionInfo versionInfo, IConstants consts, ISessionManager sessionManager)
        {
            _versionInfo = versionInfo;
            _consts = consts;
            _sessionManager = sessionManager;
        }

        public TrackingBucket Get(string eventName)
        {
            var result = new TrackingBucket();

            result.AppName = APP_NAME;
            // The version followed by the installation source in brackets, such as
            // "{version}[Direct]" with VersionInfo.
            result.AppVersion = _versionInfo.GetInternal() + "[" + _versionInfo.InstallationSource + "]";
            // Plan stays null when there is no session or account, and Send then leaves the plan
            // property out.
            if (_sessionManager.Session != null && _sessionManager.Session.Account != null)
            {
                result.Plan = _sessionManager.Session.Account.Plan;
            }
            result.CampaignSource = CAMPAIGN_SOURCE;
            result.EventName = eventName;

            return result;
        }

        public TrackingBucket Get(string eventName, CampaignMedium? medium, PropList @params = null)
        {
            var result = Get(eventName);
            result.CampaignMedium = medium;
            if (@params != null)
            {
                // Extra properties are appended here, and Send later lets them override the
                // standard keys.
                result.Properties.AddRange(@params);
            }
            return result;
        }
    }
}

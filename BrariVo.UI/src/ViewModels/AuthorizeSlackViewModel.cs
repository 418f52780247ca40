/*
 * Drives Slack's OAuth page inside the embedded browser and inspects each page load for an API
 * token. A token found on an oauth page is kept in SlackToken across loads. When the browser
 * reaches the redirect carrying the state marker set in the constructor, the user is told whether
 * access was denied, the token was missing or the account was linked. In the last case the token
 * is saved to settings, and OnComplete is then raised.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using BrariVo.Data.Integrations;
using System.Text.RegularExpressions;

namespace BrariVo.UI.ViewModels
{
    public class AuthorizeSlackViewModel : InnerBrowserViewModel
    {
        private readonly IConstants _constants;
        private readonly ISettingsProvider _settings;
        private readonly INotificationService _notify;
        private string SlackAuthorizationBaseUrl;
        private string SlackToken = string.Empty;

        public AuthorizeSlackViewModel(ILogger logger, IConstants constants, ISettingsProvider settings, INotificationService notify) : base(logger)
        {
            _constants = constants;
            _settings = settings;
            _notify = notify;
            SlackAuthorizationBaseUrl = "http://slack.com/oauth/authorize?client_id=" + constants.SlackClientId + "&scope=chat:write:user,channels:read,team:read&state=brarivo_slack_completed";
            Title = "Slack Authorization";
            UrlAddress = SlackAuthorizationBaseUrl;
        }

        protected override async void DoHtmlContentChanged(string content)
        {
            base.DoHtmlContentChanged(content);
            var address = UrlAddress;
            string token;
            bool tokenFound = TryExtractToken(content, out token);
            // A token marker with an empty value on the authorize page or the site root is ignored
            // and leaves SlackToken unchanged.
            if (address.Contains(_constants.SlackClientId) && tokenFound && string.IsNullOrEmpty(token))
            {
                return;
            }
            if (address.EndsWith("slack.com/") && tokenFound && string.IsNullOrEmpty(token))
            {
                return;
            }
            if (address.Contains("oauth") && tokenFound && !string.IsNullOrEmpty(token))
            {
                SlackToken = token;
                return;
            }
            // Every outcome inside this branch ends in OnComplete; any other address leaves the
            // window open.
            if (address.Contains("drophost.example") && address.Contains("state=brarivo_slack_completed"))
            {
                if (address.Contains("access_denied"))
                {
                    _notify.ShowMessage("Slack Authorization", "Authorization denied");
                }
                else
                {
                    if (string.IsNullOrEmpty(SlackToken))
                    {
                        _notify.ShowMessage("Slack Authorization", "Token not received correctly. Please try to authorize Slack again.");
                    }
                    else
                    {

                        _notify.ShowMessage("Slack Authorization", "Account linked. You can share your drops in Slack now!");
                        // The save runs off the calling thread and is awaited before OnComplete.
                        await Task.Run(() => UpdateSettings());
                    }
                }
                OnComplete();
            }
        }
        private async void UpdateSettings()
        {
            try
            {
                // The captured text runs past the closing quote, so it is cut at the first double
                // quote: a capture of abc", team becomes abc. With no double quote, IndexOf gives
                // -1, Substring throws, and the catch leaves the setting unchanged.
                _settings.SlIntegrationToken = SlackToken.Substring(0, SlackToken.IndexOf('"'));
            }
            catch { }
        }

        private bool TryExtractToken(string content, out string token)
        {
            token = string.Empty;

            // Captures everything after the opening double quote up to the first single quote or
            // the end of the content.
            var regex = new Regex("api_token: \"([^']*)");
            var match = regex.Match(content);
            if (match.Success)
            {
                string rawData = match.Groups[1].Value;
                string extractedToken = rawData;
                token = extractedToken;
            }
            return match.Success;
        }
    }
}

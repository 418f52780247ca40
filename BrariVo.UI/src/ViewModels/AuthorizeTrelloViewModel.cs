/*
 * Drives Trello's token authorization page in the embedded browser. On the approve page, the token
 * shown is pulled from the HTML and checked by asking TrelloService for the user's info. If that
 * succeeds, the token and user name are saved in settings. Landing on the bare site root counts as
 * a denial. Both cases end with OnComplete, and any other page is ignored.
 */
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using System;
using CommonServiceLocator;
using BrariVo.Data.Integrations;
using System.Text.RegularExpressions;

namespace BrariVo.UI.ViewModels
{
    public class AuthorizeTrelloViewModel : InnerBrowserViewModel
    {
        private readonly IConstants _constants;
        private readonly ISettingsProvider _settings;
        private readonly INotificationService _notify;
        private string TrelloAuthorizationBaseUrl;
        private string TrelloToken = string.Empty;

        public AuthorizeTrelloViewModel (ILogger logger, IConstants constants, ISettingsProvider settings, INotificationService notify) : base(logger)
        {
            _constants = constants;
            _settings = settings;
            _notify = notify;
            TrelloAuthorizationBaseUrl = "https://trello.com/1/authorize?scope=read,write&expiration=never&response_type=token&name=BrariVo&key=" + _constants.TrelloApiKey;
            Title = "Trello Authorization";
            UrlAddress = TrelloAuthorizationBaseUrl;
        }

        protected override async void DoHtmlContentChanged(string content)
        {
            base.DoHtmlContentChanged(content);
            var address = UrlAddress;
            // Only an exact match on the root address is read as a denial.
            if (address == "https://trello.com/")
            {
                _notify.ShowMessage("Trello Authorization", "Authorization denied");
            }
            else if (address.Contains("https://trello.com/1/token/approve"))
            {
                string token;
                if(TryExtractToken(content, out token))
                {
                    TrelloService service = ServiceLocator.Current.GetInstance<TrelloService>();
                    service.TrelloApiKey = _constants.TrelloApiKey;
                    service.TrelloUserToken = token;
                    // An empty or null user name is taken as a failed token, and nothing is saved.
                    string username = await service.GetUserInfo();
                    if (string.IsNullOrEmpty(username))
                    {
                        _notify.ShowError("Trello Authorization", "An error occurred while authorizing app :(");
                    }
                    else
                    {
                        _notify.ShowMessage("Trello Authorization", "Account linked. You can share your drops in Trello now!");
                        _settings.TlUid = username;
                        _settings.TlIntegrationToken = token;
                    }
                }
                else
                {
                    _notify.ShowMessage("Trello Authorization", "Authorization denied");
                }
            }
            else
            {
                // Intermediate pages return early, so OnComplete is raised only for a final
                // outcome.
                return;
            }
            OnComplete();
        }
        private bool TryExtractToken(string content, out string token)
        {
            // The token is the text between <pre> and a newline followed by </pre>; for example,
            // <pre>, a space, abc, newline, </pre> captures a space plus abc, which is trimmed to
            // abc. The greedy match stops at a single quote and otherwise extends to the last such
            // closing tag.
            token = string.Empty;
            // Example
            // <pre>… (long token here) …
            //</pre> 
            var regex = new Regex("<pre>([^']*)\n</pre>");
            var match = regex.Match(content);
            if (match.Success)
            {
                string rawData = match.Groups[1].Value;
                string extractedToken = rawData.TrimStart(' ');
                token = extractedToken;
            }
            return match.Success;
        }
    }
}

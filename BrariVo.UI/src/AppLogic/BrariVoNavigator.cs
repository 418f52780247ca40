/*
 * Turns app actions into browser launches. Each Open method picks a path or address, may append a
 * referral query, and passes the result to AddTokenToUrl before IClientBrowser opens it.
 * AddTokenToUrl resolves relative targets against the hostname from IBrariVoContextLocator. When
 * the current session holds an account token, it also wraps the target in the host's token sign-in
 * redirect. PerformSearch builds its own query carrying the user agent, the token and the search
 * text, and OpenWithoutToken opens an address with no wrapping at all.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Core;
using System;
using System.Collections.Specialized;
using System.Web;

namespace BrariVo.UI.AppLogic
{
    /// <summary>
    /// Handles BrariVo URL manipulation.
    /// </summary>
    public class BrariVoNavigator : IBrariVoNavigator
    {
        private IClientBrowser _browser;
        private ISettingsProvider _settings;
        private IVersionInfo _version;
        private ISessionManager _session;
        private IBrariVoContextLocator _contextLocator;

        /// <summary>
        /// Values starting with "/" are resolved against the hostname in AddTokenToUrl; the
        /// absolute and mailto values are kept as given, though they are still wrapped when a token
        /// exists.
        /// </summary>
        private const string LOGIN_PAGE = "/login";
        private const string FORGOT_PASSWORD_PAGE = "/reset";
        private const string TERMS_PAGE = "http://www.vendor.example/terms";
        private const string SUPPORT_EMAIL = "mailto:support@vendor.example";
        private const string PLANS = "/plans";
        private const string CREATE_TEAM = "/teams/new";
        private const string TEAMS = "/teams";
        private const string ACCOUNT = "/account";
        /// <summary>
        /// The team name is inserted unescaped, e.g. "alpha" gives "/teams/alpha/memberships".
        /// </summary>
        private const string TEAM = "/teams/{0}/memberships";

        public BrariVoNavigator(ISessionManager session, ISettingsProvider settings, IClientBrowser browser, IVersionInfo version, IBrariVoContextLocator contextLocator)
        {
            _session = session;
            _settings = settings;
            _browser = browser;
            _version = version;
            _contextLocator = contextLocator;
        }

        #region IBrariVoNavigator Members

        /// <summary>
        /// The absolute hostname passes through AddTokenToUrl unchanged apart from the token
        /// wrapping; OpenHomePage below does the same.
        /// </summary>
        public void OpenMyBrariVo()
        {
            OpenWithToken(_contextLocator.GetHostname());
        }

        public void OpenHomePage()
        {
            OpenWithToken(_contextLocator.GetHostname());
        }

        public void OpenLoginPage()
        {
            OpenWithToken(LOGIN_PAGE);
        }
        public void OpenForgotPassword()
        {
            OpenWithToken(FORGOT_PASSWORD_PAGE);
        }

        public void OpenTerms()
        {
            OpenWithToken(TERMS_PAGE);
        }

        public void OpenSupportEmail()
        {
            OpenWithToken(SUPPORT_EMAIL);
        }

        public void OpenDropInAnnotationMode(string dropUrl)
        {
            OpenWithToken(dropUrl + "?mode=annotations");
        }

        public void OpenPlans(string sourceReferral = null)
        {
            OpenWithToken(AddSourceReferral(PLANS, sourceReferral));
        }

        public void CreateTeam(string sourceReferral = null)
        {
            OpenWithToken(AddSourceReferral(CREATE_TEAM, sourceReferral));
        }

        public void Teams()
        {
            OpenWithToken(TEAMS);
        }

        public void Teams(string teamName, string sourceReferral)
        {
            OpenWithToken(AddSourceReferral(string.Format(TEAM, teamName), sourceReferral));
        }

        public void OpenWithToken(string redirectUrl)
        {
            _browser.Open(AddTokenToUrl(redirectUrl));
        }

        /// <summary>
        /// Opens the address exactly as given, with no hostname resolution and no token.
        /// </summary>
        public void OpenWithoutToken(string url)
        {
            _browser.Open(url);
        }

        /// <summary>
        /// Builds the sign-in redirect: with a token the result is hostname +
        /// "mac?token=…&amp;redirect_to=" + the target, otherwise just the target; a relative
        /// target is first put under the hostname.
        /// </summary>
        public string AddTokenToUrl(string redirectUrl)
        {
            // The token branch appends "mac?token=" straight onto this value, so the hostname
            // needs its trailing "/".
            var hostname = _contextLocator.GetHostname();
            Uri source = null;

            // RelativeOrAbsolute accepts most strings, so the hostname-prefix fallback runs just
            // when parsing fails.
            if(!Uri.TryCreate(redirectUrl, UriKind.RelativeOrAbsolute, out source))
            {
                source = new Uri(hostname + redirectUrl);
            }

            // A relative target such as "/login" goes under the API host, with or without a token
            // (a leading "/" marks one too, since Mono reads it as a file path).
            redirectUrl = !source.IsAbsoluteUri || redirectUrl.StartsWith("/")
                ? new Uri(new Uri(hostname), redirectUrl).AbsoluteUri
                : source.ToString();
            var token = GetToken();

            if(!string.IsNullOrWhiteSpace(token))
            {
                return hostname + "mac?token=" + token + "&redirect_to=" + redirectUrl;
            }
            else
            {
                return redirectUrl;
            }
        }

        /// <summary>
        /// With referral "tray", "/plans" becomes
        /// "/plans?source_app=win_app%26source_referral=tray": the separator stays percent-encoded
        /// and the referral text goes in unescaped. A null or blank referral returns the url
        /// untouched.
        /// </summary>
        private string AddSourceReferral(string url, string sourceReferral)
        {
            if (string.IsNullOrWhiteSpace(sourceReferral))
                return url;

            var sourceReferralQueryParam = $"source_app=win_app%26source_referral={sourceReferral}";
            return url + $"?{sourceReferralQueryParam}";
        }

        /// <summary>
        /// Returns null when there is no session or no account, which AddTokenToUrl treats the same
        /// as a blank token.
        /// </summary>
        private string GetToken()
        {
            if (_session.Session == null)
                return null;
            if (_session.Session.Account == null)
                return null;
            return _session.Session.Account.Token;
        }
        #endregion

        public void Account()
        {
            OpenWithToken(ACCOUNT);
        }

        public void FixPendingTeam()
        {
            // Unlike AddSourceReferral, this target joins its parameters with plain "&".
            var redirectUrl = TEAMS + "/quick_checkout/new?utm_campaign=cta-active-users&utm_medium=win-bar&utm_source=win_app";
            OpenWithToken(redirectUrl);
        }

        public void PerformSearch(string text)
        {
            // The relative path is concatenated onto the hostname, so it also relies on the
            // hostname's trailing "/".
            var url = "redirect/search";
            var hostname = _contextLocator.GetHostname();
            UriBuilder builder = new UriBuilder(hostname + url);
            // The collection from ParseQueryString URL-encodes its values in ToString, so search
            // text with spaces or "&" is escaped. This URL skips AddTokenToUrl and carries the
            // token as its own parameter.
            NameValueCollection query =HttpUtility.ParseQueryString(builder.Query);

            query["version"] = _version.GetUserAgent();
            query["token"] = this.GetToken();
            query["query"] = text;

            builder.Query = query.ToString();
            url = builder.ToString();

            _browser.Open(url);
        }
    }
}

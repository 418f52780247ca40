/*
 * Watches the inner browser's address and acts once it lands on a fixed share-link host or any of
 * its subdomains. It then reads the token query parameter, starts a session with an empty email
 * and completes the view. Every assignment to UrlAddress runs this check, and a failure only
 * clears the busy flag.
 */
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using System;
using System.Threading.Tasks;
using System.Web;

namespace BrariVo.UI.ViewModels
{
    public class SignInWithSSOViewModel : InnerBrowserViewModel
    {
        private ISessionManager _session;

        public SignInWithSSOViewModel(ILogger logger, ISessionManager session) : base(logger)
        {
            _session = session;
        }

        public override string UrlAddress
        {
            get { return base.UrlAddress; }
            set
            {
                // The base value is stored first, so the check reads the new address.
                base.UrlAddress = value;
                ExecuteHandleUrlChanged(UrlAddress);
            }
        }
        private async void ExecuteHandleUrlChanged(string address)
        {
            try
            {
                await HandleUrlChanged(UrlAddress);
            }
            catch (Exception)
            {
                // Any exception ends here, for example a malformed address rejected by UriBuilder
                // or a failed session start; the view stays open and OnComplete is not called.
                IsBusy = false;
            }
        }
        private async Task HandleUrlChanged(string urlAddress)
        {
            UriBuilder uriBuilder = new UriBuilder(urlAddress);
            var host = uriBuilder.Host;
            // The host comparison ignores case, and the suffix check includes the leading dot, so
            // a host that only shares the final letters without a dot boundary is not accepted.
            if (string.Equals(host, "share-links.example", StringComparison.OrdinalIgnoreCase)
                || host.EndsWith(".share-links.example", StringComparison.OrdinalIgnoreCase))
            {
                IsBusy = true;

                // The indexer yields null when the query has no token parameter.
                var token = HttpUtility.ParseQueryString(uriBuilder.Query)["token"];

                await _session.BeginGoogleSession(string.Empty, token);
                IsBusy = false;
                OnComplete();
            }
        }
    }
}

/*
 * Runs a one-time network check when the view model is built and exposes each result as a bound
 * Boolean. The checks run in order: whether any network interface is up; then DNS resolution and
 * an HTTPS HEAD request, first for the API host and then for the host of the account's socket
 * AuthUrl; then the connection state of the push wrapper chosen by settings. Each reach check runs
 * only if the matching resolve succeeded, and every flag stays false until its own check sets it.
 * Results arrive after the constructor has returned, through property-change notifications.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BrariVo.UI.ViewModels
{
    public class NetworkDiagnosticToolViewModel : WindowViewModelBase
    {
		ISessionManager _sessionManager; 
        IConstants _constants;
        ISettingsProvider _settings;

        #region Bindings
        #region IsNetworkAvailable
        private const String IsNetworkAvailable_Property = "IsNetworkAvailable";
        Boolean _IsNetworkAvailable;
        #endregion

        #region CanResolveApiGetBrariVo
        private const String CanResolveApiGetBrariVo_Property = "CanResolveApiGetBrariVo";
        Boolean _CanResolveApiGetBrariVo;
        #endregion

        #region CanReachApiGetBrariVo
        private const String CanReachApiGetBrariVo_Property = "CanReachApiGetBrariVo";
        Boolean _CanReachApiGetBrariVo;
        #endregion

        #region CanResolveMyclly
        private const String CanResolveMyclly_Property = "CanResolveMyclly";
        Boolean _CanResolveMyclly;
        #endregion

        #region CanReachMyclly
        private const String CanReachMyclly_Property = "CanReachMyclly";
        Boolean _CanReachMyclly;
        #endregion

        #region IsPusherConnected
        private const String IsPusherConnected_Property = "IsPusherConnected";
        Boolean _IsPusherConnected;
        #endregion
        #endregion

		#region Constructors
		public NetworkDiagnosticToolViewModel(
            ILogger logger,
			ISessionManager sessionManager,
            IConstants constants,
            ISettingsProvider settings) : base(logger)
		{
			this.Title = "Network Diagnostics";
			this._sessionManager = sessionManager;
            _constants = constants;
            _settings = settings;

            // InitializeNetworkDiagnostics is async void, so the constructor does not wait for it.
            // The window can appear before any flag is set, and each flag updates as its await
            // completes.
            InitializeNetworkDiagnostics();
		}

		#endregion

        #region Bindings
        public Boolean IsNetworkAvailable
        {
            get { return this._IsNetworkAvailable; }
            set { this.Set(IsNetworkAvailable_Property, ref _IsNetworkAvailable, value); }
        }

        public Boolean CanResolveApiGetBrariVo
        {
            get { return this._CanResolveApiGetBrariVo; }
            set { this.Set(CanResolveApiGetBrariVo_Property, ref _CanResolveApiGetBrariVo, value); }
        }

        public Boolean CanReachApiGetBrariVo
        {
            get { return this._CanReachApiGetBrariVo; }
            set { this.Set(CanReachApiGetBrariVo_Property, ref _CanReachApiGetBrariVo, value); }
        }

        public Boolean CanResolveMyclly
        {
            get { return this._CanResolveMyclly; }
            set { this.Set(CanResolveMyclly_Property, ref _CanResolveMyclly, value); }
        }

        public Boolean CanReachMyclly
        {
            get { return this._CanReachMyclly; }
            set { this.Set(CanReachMyclly_Property, ref _CanReachMyclly, value); }
        }


        public Boolean IsPusherConnected
        {
            get { return this._IsPusherConnected; }
            set { this.Set(IsPusherConnected_Property, ref _IsPusherConnected, value); }
        }
        #endregion

		#region Operations
        private async void InitializeNetworkDiagnostics()
        {
            try
            {
                this.IsNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();

                // With no network, no lookup is attempted and every other flag keeps its false
                // default.
                if (this.IsNetworkAvailable)
                {
                    String apiGetBrariVo = _constants.BrariVoApiProductionHost;

                    // The host may carry a port (a BrariVoHost with one); DNS is asked for its name alone.
                    this.CanResolveApiGetBrariVo = await CanResolveHost(new Uri("https://" + apiGetBrariVo).DnsSafeHost);
                    if (this.CanResolveApiGetBrariVo)
                    {
                        // The whole configured host string is used here, including its port if it
                        // has one, so the HEAD request goes to that port.
                        this.CanReachApiGetBrariVo = await CanReachHost(apiGetBrariVo);
                    }

                    // If Session, Account or Socket is null, or AuthUrl is not an absolute URL,
                    // this line throws. The catch below then logs the error and the remaining
                    // flags stay false.
                    Uri myClLy = new Uri(_sessionManager.Session.Account.Socket.AuthUrl);

                    this.CanResolveMyclly = await CanResolveHost(myClLy.Host);
                    if (this.CanResolveMyclly)
                    {
                        // Only the host part of AuthUrl is probed, so the request uses HTTPS on
                        // the default port whatever scheme, port or path the URL had.
                        this.CanReachMyclly = await CanReachHost(myClLy.Host);
                    }

                    // A negative PushNotificationMethod skips this check. Otherwise its ToString()
                    // text is the key used to resolve the IPusherWrapper instance.
                    if (_sessionManager.IsSignedIn && _settings.PushNotificationMethod >= 0)
                    {
                        IPusherWrapper pusherWrapper = CommonServiceLocator.ServiceLocator.Current.GetInstance<IPusherWrapper>(_settings.PushNotificationMethod.ToString());
                        this.IsPusherConnected = pusherWrapper.IsConnected;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with true as the second argument. The checks after the one that failed
                // are not run.
                _logger.Error(ex, true);
            }
        }

        private async Task<Boolean> CanResolveHost(String host)
        {
            try
            {
                IPAddress[] addresses = await Dns.GetHostAddressesAsync(host);

                // A lookup that throws or returns no address counts as unresolved.
                if (addresses != null && addresses.Length > 0)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        private async Task<Boolean> CanReachHost(String host)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(new Uri("https://" + host, UriKind.Absolute)) as HttpWebRequest;
                // The timeout is 4000 milliseconds, and HEAD requests only the response headers.
                request.Timeout = 4000;
                request.Method = "HEAD";
                HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse;
                HttpStatusCode statusCode = response.StatusCode;
                response.Close();

                // Only 200 counts as reachable. HttpWebRequest raises a WebException for error
                // statuses, and the catch turns that into false, as it does for any other
                // exception.
                if (statusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception) { }

            return false;
        }
		#endregion
    }
}

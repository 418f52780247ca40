/*
 * Keeps a Pusher-library client subscribed to the signed-in account's items and user channels and
 * re-raises each incoming event as EventReceived. The constructor starts Initialize without
 * waiting for it. Initialize fetches the push configuration, then builds the client with a
 * PusherAuthenticator and a WebSocketConnectionFactory and stores the channel names for Connect.
 * Connect opens the socket and subscribes; Disconnect detaches handlers and closes the socket.
 * IsConnected is a flag set by these two methods and is not read from the socket.
 */
using BrariVo.Common;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using ZalbeVo;
using static ZalbeVo.BrariVoPusherDetails;
using CommonServiceLocator;
using System;
using System.Threading.Tasks;

namespace BrariVo.UI.Pusher
{
    public class PusherWrapper : IPusherWrapper, IDisposable
    {
        public event EventHandler<IIncomingEvent> EventReceived;

        public bool IsConnected { get; set; }

        private global::Pusher.Pusher _pusher;
        private PusherChannels _channelNames;
        private global::Pusher.Channel itemsChannel;
        private global::Pusher.Channel userChannel;

        private ILogger _logger;
        private ISessionManager _session;
        private IConstants _constants;
        private ISettingsProvider _settings;
        private PushNotificationsInitService _pushService;

        public PusherWrapper(
            ILogger logger, 
            ISessionManager session, 
            IConstants constants, 
            ISettingsProvider settings, 
            PushNotificationsInitService pushService)
        {
            _logger = logger;
            _session = session;
            _constants = constants;
            _settings = settings;

            this.IsConnected = false;
            _pushService = pushService;

            Initialize();
        }

        /// <summary>
        /// As async void, this returns to the constructor before the configuration arrives. Any
        /// exception here is logged at Info level and not raised, and nothing is built when nobody
        /// is signed in.
        /// </summary>
        private async void Initialize()
        {
            if (_session.IsSignedIn)
            {
                try
                {
                    var server = "https://" + (_settings.UseStagingEnvironment ? _constants.BrariVoApiStagingHost : _constants.BrariVoApiProductionHost);
                    var config = await _pushService.GetPusherConfiguration(server, _session.Session.Account.Token);
                    var user = _session.Session.Account;
                    var socket = user.Socket;

                    // The same account object supplies the authenticator's token, and its socket
                    // supplies the channel names passed on below.
                    var authenticator = new PusherAuthenticator(user: user, url: config.AuthorizationUrl);
                    var details = _session.Session.Account.Socket.Channels;

                    Initialize(authenticator: authenticator, apiKey: config.ApiKey, channelNames: details);
                }
                catch (Exception ex)
                {
                    _logger.Info(message: ex.ToString());
                }
            }
        }

        /// <summary>
        /// Builds the options with the authenticator, applies the host and key override, and
        /// creates the client. Nothing is connected here; that happens in Connect.
        /// </summary>
        private void Initialize(PusherAuthenticator authenticator, string apiKey, PusherChannels channelNames)
        {
            var options = new global::Pusher.Options();
            options.Authenticator = authenticator;
            var settings = ServiceLocator.Current.GetInstance<ISettingsProvider>();

            // Same host and key override as in PurePusherWrapper (with UseBrarivoPusher or a
            // BrariVoPushHost setting), except that these settings are resolved through the service locator.
            if (settings.UseBrarivoPusher || AppConstants.HasPushHostSetting)
            {
                if (settings.UseStagingEnvironment)
                {
                    if (settings.UseAltBrarivoPusherHost)
                    {
                        options.Host = _constants.CloudAltAppStagingPusherHost;
                    }
                    else
                    {
                        options.Host = _constants.BrariVoStagingPusherHost;
                    }
                    apiKey = _constants.BrariVoStagingPusherKey;
                }
                else
                {
                    options.Host = _constants.BrariVoProductionPusherHost;
                    apiKey = _constants.BrariVoProductionPusherKey;
                }
            }

            // The client gets its own WebSocketConnectionFactory, which hands this wrapper's
            // logger to every connection it creates.
            _pusher = new global::Pusher.Pusher(connectionFactory: new Connections.TEST.WebSocketConnectionFactory(logger: _logger), appKey: apiKey, options: options);
            _channelNames = channelNames;
        }

        /// <summary>
        /// If no client exists, the parameterless Initialize is started again. ExceptionHandler is
        /// added on every call and removed by Disconnect. The items channel is always subscribed,
        /// but the user channel only when its name is non-empty. Any exception sets IsConnected to
        /// false, runs Disconnect, waits 5 seconds and returns false.
        /// </summary>
        public async Task<bool> Connect()
        {
            if (_pusher == null)
            {
                Initialize();
            }
            
            var initError = false;
            
            try
            {
                _logger.Info(message: "[PUSHER1] Connecting...");
                _pusher.ExceptionOccured += ExceptionHandler;

                await _pusher.ConnectAsync();

                itemsChannel = await _pusher.SubscribeToChannelAsync(channelName: _channelNames.items);
                itemsChannel.EventEmitted += ItemsChannel_EventEmitted;

                if (!String.IsNullOrEmpty(value: _channelNames.user))
                {
                    userChannel = await _pusher.SubscribeToChannelAsync(channelName: _channelNames.user);
                    userChannel.EventEmitted += UserChannel_EventEmitted;
                }

                IsConnected = true;
                _logger.Info(message: "[PUSHER1] Connected");
                return IsConnected;
            }
            catch (Exception ex)
            {
                initError = true;
                IsConnected = false;
                _logger.Error(message: "[PUSHER1] Error in Connect() ", ex: ex, log: false);
            }
            if (initError)
            {
                await this.Disconnect();
                await Task.Delay(5000);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Copies data, channel and event name from the library's event into the app's
        /// IncomingEvent. Unlike PurePusherWrapper, the channel name is read from the event itself.
        /// </summary>
        private void UserChannel_EventEmitted(object sender, global::Pusher.IIncomingEvent e)
        {
            var evnt = new BrariVo.Common.Environment.IncomingEvent()
            {
                Data = e.Data,
                Channel = e.Channel,
                EventName = e.EventName
            };

            if (EventReceived != null)
            {
                EventReceived(this, evnt);
            }
        }

        /// <summary>
        /// This is the same mapping as the user-channel handler; the two differ only in which
        /// subscription they are attached to.
        /// </summary>
        private void ItemsChannel_EventEmitted(object sender, global::Pusher.IIncomingEvent e)
        {
            var evnt = new BrariVo.Common.Environment.IncomingEvent()
            {
                Data = e.Data,
                Channel = e.Channel,
                EventName = e.EventName
            };

            if (EventReceived != null)
            {
                EventReceived(this, evnt);
            }

        }

        private void ExceptionHandler(object sender, global::Pusher.Events.ExceptionEventArgs e)
        {

        }

        /// <summary>
        /// IsConnected is cleared before anything else, so it reads false even if detaching or
        /// closing fails. The channel handlers are detached but the channel fields are kept, and
        /// the client is closed after a 100 ms pause.
        /// </summary>
        public async Task Disconnect()
        {
            this.IsConnected = false;
            try
            {
                // Detach event handlers
                if (itemsChannel != null)
                {
                    itemsChannel.EventEmitted -= ItemsChannel_EventEmitted;
                }
                if (userChannel != null)
                {
                    userChannel.EventEmitted -= UserChannel_EventEmitted;
                }

                // The field is copied before the first await. A Dispose call that clears _pusher
                // right after starting Disconnect therefore still leaves this call holding the
                // client to close.
                var pusher = _pusher;
                if (pusher != null)
                {
                    pusher.ExceptionOccured -= ExceptionHandler;
                    await Task.Delay(100);
                    _logger.Info(message: "[PUSHER1] Disconnect");
                    pusher.Disconnect();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(message: "[PUSHER1] Error in Disconnect() ", ex: ex, log: false);
            }
        }

        /// <summary>
        /// Only the disposing path does any work: it clears the flag, starts Disconnect without
        /// awaiting its task, and drops the client reference. The finalizer's call with false does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose managed state (managed objects)
                this.IsConnected = false;
                this.Disconnect();
                _pusher = null;
            }
        }

        ~PusherWrapper()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

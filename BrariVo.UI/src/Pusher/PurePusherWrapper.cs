/*
 * Keeps one PurePusher client connected for the signed-in account and raises EventReceived for
 * each event on its items and user channels. Connect first tears down any earlier client through
 * Disconnect. It then checks sign-in and the network, fetches the push configuration, and confirms
 * that the authorization host answers and the push host resolves before building a new client. The
 * client's Connected event runs PusherConnected, which subscribes both channels and forwards every
 * event with its channel name. Disconnect unsubscribes the channels, detaches the state and
 * Connected handlers, and closes an open socket; Dispose only runs Disconnect.
 */
using BrariVo.Common;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Core;
using BrariVo.Data.Services;
using BrariVo.UI.Pusher;
using ZalbeVo;
using PurePusher;
using PurePusher.Interfaces;
using PurePusher.Types;
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace BrariVo.UI.Pusher
{
    public class PurePusherWrapper : IPusherWrapper, IDisposable
    {
        /// <summary>
        /// Holds the current client, which Connect replaces on each successful pass. Disconnect
        /// leaves the field set, so IsConnected and later calls still see the old instance after a
        /// disconnect.
        /// </summary>
        private PurePusherClient pusher;

        private ILogger _logger;
        private ISessionManager _session;
        private IConstants _constants;
        private IProxyHelper _proxy;
        private ISettingsProvider _settings;
        private PushNotificationsInitService _pushService;

        public event EventHandler<IIncomingEvent> EventReceived;

        public bool IsConnected
        {
            get
            {
                // True only while a client exists and its socket reports Open. Every other state,
                // including Connecting, counts as not connected.
                return pusher != null && pusher.Connection != null && pusher.Connection.State == WebSocketState.Open;
            }
        }

        public PurePusherWrapper(
            ILogger logger,
            ISessionManager session,
            IConstants constants,
            IProxyHelper proxy,
            ISettingsProvider settings,
            PushNotificationsInitService pushService)
        {
            _logger = logger;
            _session = session;
            _constants = constants;
            _proxy = proxy;
            _settings = settings;
            _pushService = pushService;
        }

        /// <summary>
        /// Returns true only after the new client's Connect reports success. The other outcomes
        /// wait 5 seconds before returning, and the listed ones return false: not signed in, no
        /// network, an unreachable host, a false result from Connect, or an exception. That wait
        /// comes on top of the 2.5 seconds Disconnect spends when an old client exists.
        /// </summary>
        public async Task<bool> Connect()
        {
            var connected = false;

            try
            {
                // Disconnect runs before the sign-in check, so an earlier client is always torn
                // down. When nobody is signed in, control then skips straight to the final delay.
                await Disconnect();

                if (_session.IsSignedIn)
                {
                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        await Task.Delay(5000);
                        return false;
                    }

                    var server = "https://" + (_settings.UseStagingEnvironment ? _constants.BrariVoApiStagingHost : _constants.BrariVoApiProductionHost);
                    var config = await _pushService.GetPusherConfiguration(server, _session.Session.Account.Token);
                    // The URI is parsed only to get its authority for the reachability check. A
                    // malformed AuthorizationUrl throws here and ends in the generic catch.
                    var authUri = new Uri(config.AuthorizationUrl);

                    //Check if we can reach the host name before trying to connect via websockets            
                    var canResolveAuthHost = await CanReachHost(authUri.Authority);
                    // CanReachHost needs an HTTP 200 from a HEAD request to the authorization
                    // host. CanResolveHost only needs the push host to resolve. If either check
                    // fails, the attempt ends after 5 seconds.
                    var canResolvePusherDns = await CanResolveHost(_constants.PusherServiceHost);

                    if (!canResolveAuthHost || !canResolvePusherDns)
                    {
                        await Task.Delay(5000);
                        return false;
                    }

                    _logger.Info("[PUSHER2] Connecting...");

                    // BrariVoPusherAuthorizer appends the socket and channel parameters to this
                    // URL, so it must already contain a query string.
                    var authPoint = config.AuthorizationUrl;

                    // DebugMode is on when logging is enabled or staging is used. The proxy
                    // helper's Reload is called on every Connect pass that gets this far.
                    var clientOptions = new PurePusherClientOptions()
                    {
                        DebugMode = _settings.Log || _settings.UseStagingEnvironment,
                        Authorizer = new BrariVoPusherAuthorizer(authPoint, _session.Session.Account.Token),
                        IgnoreCertErrors = false,
                        Serializer = new NewtonsoftJsonSerializer(),
                        Proxy = _proxy.Reload(),
                        ProtocolVersion = ProtocolVersions.V5,
                        Encrypted = false
                    };

                    // This is the default key from the fetched configuration; the override block
                    // below can replace it along with the host.
                    var pusherClientKey = config.ApiKey;

                    // With UseBrarivoPusher or a BrariVoPushHost setting, the host and key come from
                    // constants instead of the configuration's ApiKey. Staging also forces DebugMode and picks the
                    // alternate host by flag. Without the flag the client's default host is used.
                    if (_settings.UseBrarivoPusher || AppConstants.HasPushHostSetting)
                    {
                        if (_settings.UseStagingEnvironment)
                        {
                            clientOptions.DebugMode = true;

                            if (_settings.UseAltBrarivoPusherHost)
                            {
                                clientOptions.Host = _constants.CloudAltAppStagingPusherHost;
                            }
                            else
                            {
                                clientOptions.Host = _constants.BrariVoStagingPusherHost;
                            }

                            pusherClientKey = _constants.BrariVoStagingPusherKey;
                        }
                        else
                        {
                            clientOptions.Host = _constants.BrariVoProductionPusherHost;
                            pusherClientKey = _constants.BrariVoProductionPusherKey;
                        }
                    }

                    // The handlers are attached before Connect is called, so a Connected event
                    // raised during Connect still reaches PusherConnected and the channels get
                    // subscribed.
                    pusher = new PurePusherClient(pusherClientKey, clientOptions);
                    pusher.ConnectionStateChanged += Pusher_ConnectionStateChanged;
                    pusher.Connected += PusherConnected;
                    pusher.Error += Pusher_Error;

                    connected = pusher.Connect();
                    if (connected)
                    {
                        _logger.Info("[PUSHER2] Connected");
                        return true;
                    }
                }
            }
            catch (AggregateException ex)
            {
                ex.Flatten();
                _logger.Error(message: "[PUSHER2] Error on Connect() - ", ex: ex, log: false);
            }
            catch (Exception ex)
            {
                // The message includes the client's socket state when a client exists. If the
                // failure happened before the new client was created, this may be the previous
                // client.
                _logger.Error(message: $"[PUSHER2] Error on Connect() {pusher?.Connection?.State}", ex: ex, log: false);
            }

            await Task.Delay(5000);
            return connected;
        }

        private async void Pusher_Error(object sender, Exception error)
        {
            _logger.Error(message: "[PUSHER2] Initialization Error ", ex: error, log: false);
        }

        private void Pusher_ConnectionStateChanged(object sender, WebSocketState state)
        {
            _logger.Info(message: $"[PUSHER2] Connection state changed {state}");
        }

        /// <summary>
        /// Runs on each Connected event of a client still attached to it. It waits 500 ms, then
        /// builds default channel names from the account ID: ID 42 gives 'private-items_42' and
        /// 'private-user_42'. Each default is replaced by the matching non-empty name from the
        /// account's socket channels. Both channels are subscribed through the pusher field and
        /// bound with catch-all handlers. Any exception is logged, and the remaining subscriptions
        /// are skipped.
        /// </summary>
        private async void PusherConnected(object sender)
        {
            try
            {
                await Task.Delay(500);
                _logger.Info("[PUSHER2] Subscribing to private channels");

                var itemsChannelName = $"private-items_{_session.Session.Account.ID}";
                var userChannelName = $"private-user_{_session.Session.Account.ID}";

                // The type pattern is false for a null Channels value or any other type, which
                // leaves both default names in place.
                if (_session.Session.Account.Socket.Channels is ZalbeVo.BrariVoPusherDetails.PusherChannels API_channels)
                {
                    if (!string.IsNullOrEmpty(API_channels.items))
                    {
                        itemsChannelName = API_channels.items;
                    }

                    if (!string.IsNullOrEmpty(API_channels.user))
                    {
                        userChannelName = API_channels.user;
                    }
                }

                //Register handler for items channel

                var newItemsData = new Action<string, object>((name, data) =>
                {
                    // Convert.ToString turns null data into an empty string. The channel name
                    // reported is the one captured above, not read from the incoming event.
                    var serializedData = Convert.ToString(value: data);

                    EventReceived?.Invoke(sender: this, e: new BrariVo.Common.Environment.IncomingEvent()
                    {
                        Channel = itemsChannelName,
                        EventName = name,
                        Data = serializedData
                    });
                });

                // Subscribe returns the channel object, and BindAll attaches the handler to it
                // after a 500 ms pause. The user channel below follows the same sequence.
                var private_items_channel = pusher.Subscribe(channelName: itemsChannelName);

                await Task.Delay(500);

                private_items_channel.BindAll(eventHandler: newItemsData);
                //Register handler for user channel
                var newUserData = new Action<string, object>((name, data) =>
                {
                    var serializedData = Convert.ToString(value: data);

                    EventReceived?.Invoke(sender: this, e: new BrariVo.Common.Environment.IncomingEvent()
                    {
                        Channel = userChannelName,
                        EventName = name,
                        Data = serializedData
                    });
                });
                
                var private_user_channel = pusher.Subscribe(channelName: userChannelName);

                await Task.Delay(500);

                private_user_channel.BindAll(eventHandler: newUserData);
            }
            catch (Exception ex)
            {
                _logger.Error(message: "[PUSHER2] Error Channel Subscribing", ex: ex, log: false);
            }
        }

        /// <summary>
        /// Unsubscribes each channel still marked subscribed and waits 2.5 seconds. It then
        /// detaches the state-change and Connected handlers and closes the socket only if it is
        /// Open. Exceptions are logged rather than rethrown, so a failure here does not stop
        /// Connect, which calls this first.
        /// </summary>
        public async Task Disconnect()
        {
            try
            {                
                if (pusher != null)
                { 
                    if (pusher.Channels != null)
                    {
                        foreach (var sub in pusher.Channels)
                        {
                            if (sub.Value.IsSubscribed)
                            {
                                sub.Value.Unsubscribe();
                            }
                        }
                    }

                    await Task.Delay(2500);

                    pusher.ConnectionStateChanged -= Pusher_ConnectionStateChanged;
                    // Detaching Connected stops a late event from this client from running
                    // PusherConnected. That handler subscribes through the pusher field, which by
                    // then may hold a newer client.
                    pusher.Connected -= PusherConnected;

                    if (pusher.Connection != null && pusher.Connection.State == WebSocketState.Open) 
                    {
                        _logger.Info("[PUSHER2] Disconnect");
                        pusher.Disconnect();
                    }
                }
            }
            catch (AggregateException ex)
            {
                ex.Flatten();
                _logger.Error(message: "[PUSHER2] Error on Disconnect()", ex: ex, log: false);
            }
            catch (Exception ex)
            {
                _logger.Error(message: "[PUSHER2] Error on Disconnect()", ex: ex, log: false);
            }
        }

        /// <summary>
        /// Any exception from Disconnect is discarded. Because this is async void, it returns to
        /// the caller at the first await, before Disconnect's 2.5-second wait ends when a client
        /// exists.
        /// </summary>
        public async void Dispose()
        {
            try
            {
                await Disconnect();
            } catch {}
        }

        private async Task<bool> CanReachHost(string host)
        {
            try
            {
                var request = WebRequest.Create(requestUri: new Uri("https://" + host, UriKind.Absolute)) as HttpWebRequest;

                request.Timeout = 4000;
                request.Method = "HEAD";

                var response = await request.GetResponseAsync() as HttpWebResponse;
                var statusCode = response.StatusCode;
                // The response is closed as soon as its status is read.
                response.Close();

                if (statusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Resolves the host through DNS and pings each address in turn, returning true at the
        /// first successful ping. If no ping succeeds, any resolved address still gives true. False
        /// comes only from an empty result or from an exception in the lookup or a ping.
        /// </summary>
        private async Task<bool> CanResolveHost(string host)
        {
            try
            {
                var addresses = await Dns.GetHostAddressesAsync(hostNameOrAddress: host);

                foreach (var ipAddr in addresses)
                {
                    var ping = new Ping();
                    var pingResult = await ping.SendPingAsync(address: ipAddr);

                    if (pingResult.Status == IPStatus.Success)
                    {
                        return true;
                    }
                }

                if (addresses != null && addresses.Length > 0) 
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}

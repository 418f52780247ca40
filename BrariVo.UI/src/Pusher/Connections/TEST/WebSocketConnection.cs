/*
 * Keeps one WebSocket4Net connection to a Pusher endpoint alive and passes each received text
 * message to OnData subscribers. Any incoming message restarts a three-minute ping timer; if that
 * timer fires, a ping is sent and a one-minute pong timer starts, whose expiry triggers Reconnect.
 * A socket closing on its own, a failed Open, an exception from an OnData handler and a power
 * resume all lead to Reconnect, which waits five seconds and rebuilds the socket through
 * SetupSocket before opening it. Close detaches the reconnect path and nulls the socket.
 */
using global::Pusher;
using global::Pusher.Events;
using Microsoft.Win32;
using BrariVo.Common.Environment;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace BrariVo.UI.Pusher.Connections.TEST
{
    public class WebSocketConnection : IConnection
    {
        /// <summary>
        /// Replaced on every SetupSocket; null only after Close, which SendMessage treats as a
        /// reason to drop the message.
        /// </summary>
        private WebSocket4Net.WebSocket _socket;

        private readonly Uri _endpoint;
        private ILogger _logger;

        public event EventHandler<ExceptionEventArgs> OnError;

        public event EventHandler<EventArgs> OnClose;

        public event EventHandler<EventArgs> OnOpen;

        public event EventHandler<DataReceivedEventArgs> OnData;

        private const string PingEvent = "pusher:ping";
        private const string PongEvent = "pusher:pong";
        /// <summary>
        /// Both timers outlive socket rebuilds; Close and a socket's Closed event stop both.
        /// </summary>
        private Timer _pingTimer;
        private Timer _pongTimer;

        private static readonly object locker = new object();

        public WebSocketConnection(Uri endpoint, ILogger logger)
        {
            this._logger = logger;
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            _endpoint = endpoint;
            _pingTimer = new Timer(3 * 60 * 1000); // ping server every 3 minutes
            _pingTimer.AutoReset = true;
            _pingTimer.Elapsed += _pingTimer_Elapsed;

            _pongTimer = new Timer(2 * 30 * 1000); // wait 60 seconds for pong response
            _pongTimer.AutoReset = true;
            _pongTimer.Elapsed += _pongTimer_Elapsed;

            // Builds the socket without connecting; a connection needs Open, Reconnect or
            // SendMessage.
            SetupSocket();
        }

        /// <summary>
        /// After resume the old socket may look alive but be dead, so it is closed, given 5 seconds
        /// to settle, then rebuilt. A connection that Close has shut (its socket is null) stays shut
        /// until the next Open.
        /// </summary>
        private async void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Resume && _socket != null)
            {

                if (_socket != null && _socket.State != WebSocket4Net.WebSocketState.Closed)
                {
                    _socket.Close();
                    await Task.Delay(TimeSpan.FromSeconds(5));
                }

                await Reconnect();
            }
        }

        /// <summary>
        /// Sets up the websocket, hooking all events.
        /// </summary>
        private void SetupSocket()
        {
            _pingTimer.Start();
            // Handlers are detached before the old socket is closed so its Closed event can't
            // start another reconnect.
            if (_socket != null)
            {
                _socket.Closed -= OnSocketClosed;
                _socket.Opened -= OnSocketOpened;
                _socket.MessageReceived -= OnMessageReceived;

                if (_socket.State != WebSocket4Net.WebSocketState.Closed)
                {
                    _socket.Close();
                }
                _socket.Dispose();
            }
            _socket = new WebSocket4Net.WebSocket(_endpoint.ToString());

            _socket.Closed += OnSocketClosed;
            _socket.Opened += OnSocketOpened;

            _socket.MessageReceived += OnMessageReceived;
        }

        /// <summary>
        /// Handles the OnOpen event
        /// </summary>
        private void OnSocketOpened(object sender, EventArgs e)
        {
            _logger.Info("Socket opened");
            if (OnOpen != null)
            {
                OnOpen(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handles the OnMessage event and triggers OnData event
        /// </summary>
        private async void OnMessageReceived(object sender, WebSocket4Net.MessageReceivedEventArgs args)
        {
            // Any traffic shows the link is alive: the ping countdown restarts from three minutes
            // and a pending pong wait is cancelled, so a reply to a ping needs no special
            // handling.
            _pingTimer.Stop();
            _pingTimer.Start();
            _pongTimer.Stop();

            // Without OnData subscribers the message is dropped unlogged.
            if (OnData != null)
            {
                bool    shouldReconnect = false;

                try
                {
                    String  msg = args.Message;

                    // Messages starting with the drop-create or drop-update event prefixes are
                    // passed on but not logged; escaped quotes in other messages are unescaped for
                    // the log only.
                    if (!msg.StartsWith("{\"event\": \"drop-create\"") && !msg.StartsWith("{\"event\":\"drop-update\""))
                        _logger.Info($"[PUSHER] {msg.Replace("\\\"", "\"")}");
                    OnData(sender, new DataReceivedEventArgs { TextData = args.Message });
                }
                catch (Exception)
                {
                    // An exception from logging or from an OnData handler leads to a reconnect
                    // attempt.
                    shouldReconnect = true;
                }

                if (shouldReconnect)
                {
                    try
                    {
                        await Reconnect();
                    }
                    catch (Exception ex)
                    {
                        Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while the current socket is connecting or open, so overlapping triggers
        /// don't pile up rebuilds. Otherwise, after a five-second pause, it replaces the socket and
        /// opens the new one; with a null socket after Close it reconnects as well.
        /// </summary>
        public async Task Reconnect()
        {
            if (_socket != null)
            {
                if (_socket.State == WebSocket4Net.WebSocketState.Connecting || _socket.State == WebSocket4Net.WebSocketState.Open)
                    return;
            }

            await Task.Delay(TimeSpan.FromSeconds(5));
            _logger.Info("Trying to reconnect");
            SetupSocket();
            await Open();
        }
        /// <summary>
        /// Handles the OnClose event and triggers reconnect
        /// </summary>
        private async void OnSocketClosed(object sender, EventArgs args)
        {
            _logger.Info("Socket closed");

            _pingTimer.Stop();
            _pongTimer.Stop();

            // A socket that reports Closing is treated as deliberately closed and only OnClose is
            // raised; any other state counts as a dropped link and starts Reconnect, whose errors
            // go to OnError.
            if (_socket.State != WebSocket4Net.WebSocketState.Closing)
            {
                try
                {
                    await Reconnect();
                }
                catch (Exception ex)
                {
                    Error(ex);
                }
            }
            else
            {
                if (OnClose != null)
                    OnClose(sender, new EventArgs());
            }
        }

        private async void _pingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _logger.Info("[PUSHER] Pusher connection activity timeout reached, sending ping to server");
            // Sends the Pusher ping as a JSON event, then starts the 60-second wait that any
            // incoming message cancels.
            await SendMessage("{\"event\":\"" + PingEvent + "\"}");
            _pongTimer.Start();
        }

        private async void _pongTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped first because the timer auto-resets and would otherwise fire again every
            // minute during the reconnect.
            _pongTimer.Stop();
            _logger.Info("[PUSHER] Server did not respond to ping within timeout, attempting to reconnect");
            try
            {
                await Reconnect();
            }
            catch (Exception ex)
            {
                Error(ex);
            }
        }
        /// <summary>
        /// Disposes the socket and sets it to null, so the next Open builds a new one; errors while
        /// closing are ignored. The timers stop and the socket's Closed handler is detached first, so
        /// a requested close neither reconnects nor reads the nulled socket.
        /// </summary>
        public void Close()
        {
            try
            {
                _pingTimer.Stop();
                _pongTimer.Stop();
                _socket.Closed -= OnSocketClosed;
                if (_socket.State != WebSocket4Net.WebSocketState.Closed)
                {
                    _socket.Close(1000, "Close requested");
                }
                _socket.Dispose();
                _socket = null;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs the open logic on a worker task. A null socket is rebuilt, an already open one is
        /// closed and replaced so opening it again starts a fresh connection, and a connecting one
        /// is left alone. If the socket's Open throws, the socket is rebuilt and Reconnect retries
        /// after five seconds.
        /// </summary>
        public async Task Open()
        {
            await Task.Factory.StartNew(async () =>
            {
                if (_socket == null)
                {
                    SetupSocket();
                }

                if (_socket.State == WebSocket4Net.WebSocketState.Open)
                {
                    // Close nulls the socket, so SetupSocket has to follow before the state check
                    // below.
                    Close();
                    SetupSocket();
                }

                if (_socket.State == WebSocket4Net.WebSocketState.Connecting)
                {
                    _logger.Info("!!!Try to connect again while connecting!!!");

                    return;
                }

                bool shouldReconnect = false;
                try
                {
                    _socket.Open();
                    if (!failed)
                    {
                        failed = true;
                    }
                }
                catch (Exception)
                {
                    shouldReconnect = true;
                }

                if (shouldReconnect)
                {
                    SetupSocket();
                    await Reconnect();
                }

                return;
            });
        }

        /// <summary>
        /// A null socket, after Close, makes this a silent no-op, and a socket that is not open is
        /// opened first. Every exception, including a failed send, is swallowed, so callers get no
        /// sign of failure.
        /// </summary>
        public async Task SendMessage(string data)
        {
            try
            {
                if (_socket != null)
                {
                    if (_socket.State != WebSocket4Net.WebSocketState.Open)
                        await Open();

                    _socket.Send(data);
                }
            }
            catch (Exception)
            {
                //Suppress all exceptions
            }
        }
        bool failed = false;
        /// <summary>
        /// Raises OnError with the exception when anyone is subscribed; it reports failures inside
        /// reconnect attempts, which run in async void handlers with no caller to report to.
        /// </summary>
        private void Error(Exception e)
        {
            if (OnError != null)
            {
                OnError(this, new ExceptionEventArgs { Exception = e });
            }
        }
    }
}

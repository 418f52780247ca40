// Stand-in for PurePusher's PurePusherClient: speaks the Pusher protocol (JSON text frames with
// "event", "data" and "channel") over a ClientWebSocket to {ws|wss}://Host/app/{key}. Connect
// returns once pusher:connection_established gave the socket_id (and raises Connected); Subscribe
// signs private and presence channels with the Authorizer and marks the channel subscribed on
// pusher_internal:subscription_succeeded; channel events go to the handlers bound with BindAll;
// pusher:error and failures are raised through Error, and state changes through ConnectionStateChanged.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PurePusher.Interfaces;

namespace PurePusher
{
    public delegate void ConnectionStateChangedEventHandler(object sender, WebSocketState state);
    public delegate void ConnectedEventHandler(object sender);
    public delegate void ErrorEventHandler(object sender, Exception error);

    public class PurePusherClient
    {
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

        private readonly string _key;
        private readonly PurePusherClientOptions _options;
        private readonly ISerializer _serializer;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private ClientWebSocket _socket;
        private TaskCompletionSource<string> _established;

        public event ConnectionStateChangedEventHandler ConnectionStateChanged;
        public event ConnectedEventHandler Connected;
        public event ErrorEventHandler Error;

        public PurePusherClient(string key, PurePusherClientOptions options = null)
        {
            _key = key;
            _options = options ?? new PurePusherClientOptions();
            _serializer = _options.Serializer ?? new JsonSerializer();
        }

        public Connection Connection { get; } = new Connection();

        public ConcurrentDictionary<string, Channel> Channels { get; } = new ConcurrentDictionary<string, Channel>();

        public string SocketId { get; private set; }

        /// <summary>Opens the socket and waits for the handshake; false (and Error raised) when either fails.</summary>
        public bool Connect()
        {
            try
            {
                var scheme = _options.Encrypted ? "wss" : "ws";
                var uri = new Uri($"{scheme}://{_options.Host}/app/{_key}?protocol={(int)_options.ProtocolVersion}&client=dotnet");
                var socket = new ClientWebSocket();
                if (_options.Proxy != null)
                    socket.Options.Proxy = _options.Proxy;
                _socket = socket;
                Connection.Socket = socket;
                _established = new TaskCompletionSource<string>();
                ChangeState(WebSocketState.Connecting);
                if (!socket.ConnectAsync(uri, CancellationToken.None).Wait(ConnectTimeout))
                    throw new TimeoutException("Could not open " + uri);
                ChangeState(socket.State);
                Task.Run(() => ReceiveLoop(socket));
                if (!_established.Task.Wait(ConnectTimeout))
                    throw new TimeoutException("No pusher:connection_established from " + uri);
                return true;
            }
            catch (Exception ex)
            {
                var error = ex is AggregateException agg ? agg.Flatten().InnerException : ex;
                RaiseError(error);
                CloseSocket();
                return false;
            }
        }

        /// <summary>Adds the channel and asks the server for it; a private channel that cannot be signed raises Error.</summary>
        public Channel Subscribe(string channelName)
        {
            var channel = Channels.GetOrAdd(channelName, n => new Channel(this, n));
            try
            {
                var data = new SubscribeData { channel = channelName };
                if (channelName.StartsWith("private-") || channelName.StartsWith("presence-"))
                {
                    if (_options.Authorizer == null)
                        throw new InvalidOperationException("A private channel needs an Authorizer.");
                    var answer = _options.Authorizer.Authorize(channelName, SocketId);
                    if (string.IsNullOrEmpty(answer))
                        throw new InvalidOperationException("The channel " + channelName + " was not authorized.");
                    var auth = _serializer.Deserialize<AuthAnswer>(answer);
                    data.auth = auth.auth;
                    data.channel_data = auth.channel_data == null ? null : Convert.ToString(auth.channel_data);
                }
                Send(new OutgoingFrame { @event = "pusher:subscribe", data = data });
            }
            catch (Exception ex)
            {
                RaiseError(ex);
            }
            return channel;
        }

        internal void SendUnsubscribe(string channelName)
        {
            try
            {
                Send(new OutgoingFrame { @event = "pusher:unsubscribe", data = new SubscribeData { channel = channelName } });
            }
            catch (Exception ex)
            {
                RaiseError(ex);
            }
        }

        public void Disconnect()
        {
            var socket = _socket;
            if (socket == null)
                return;
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    ChangeState(WebSocketState.CloseSent);
                    socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Disconnect", CancellationToken.None).Wait(ConnectTimeout);
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex);
            }
            CloseSocket();
        }

        private void CloseSocket()
        {
            var socket = _socket;
            _socket = null;
            SocketId = null;
            foreach (var channel in Channels.Values)
                channel.IsSubscribed = false;
            if (socket != null)
            {
                socket.Dispose();
                ChangeState(WebSocketState.Closed);
            }
        }

        private async Task ReceiveLoop(ClientWebSocket socket)
        {
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                            message.Write(buffer, 0, result.Count);
                        } while (!result.EndOfMessage);
                        if (result.MessageType == WebSocketMessageType.Close)
                            break;
                        OnMessage(Encoding.UTF8.GetString(message.ToArray()));
                    }
                }
            }
            catch (Exception ex)
            {
                if (_socket == socket)
                    RaiseError(ex);
            }
            _established?.TrySetException(new WebSocketException("The push connection closed."));
            if (_socket == socket)
                CloseSocket();
        }

        private void OnMessage(string text)
        {
            if (_options.DebugMode)
                Trace.WriteLine("[PurePusher] < " + text);
            IncomingFrame frame;
            try
            {
                frame = _serializer.Deserialize<IncomingFrame>(text);
            }
            catch (Exception ex)
            {
                RaiseError(ex);
                return;
            }
            var data = frame.data == null ? null : Convert.ToString(frame.data);

            switch (frame.@event)
            {
                case "pusher:connection_established":
                    SocketId = _serializer.Deserialize<Established>(data).socket_id;
                    _established.TrySetResult(SocketId);
                    Connected?.Invoke(this);
                    break;
                case "pusher:error":
                    var error = _serializer.Deserialize<ErrorData>(data ?? "{}");
                    var ex = new PurePusherException(error.message, error.code, frame.channel);
                    _established.TrySetException(ex);
                    RaiseError(ex);
                    break;
                case "pusher:ping":
                    Task.Run(() => { try { Send(new OutgoingFrame { @event = "pusher:pong", data = new object() }); } catch (Exception e) { RaiseError(e); } });
                    break;
                case "pusher_internal:subscription_succeeded":
                    if (frame.channel != null && Channels.TryGetValue(frame.channel, out var subscribed))
                        subscribed.IsSubscribed = true;
                    break;
                default:
                    if (frame.channel != null && frame.@event != null && !frame.@event.StartsWith("pusher")
                        && Channels.TryGetValue(frame.channel, out var channel))
                        channel.Emit(frame.@event, data);
                    break;
            }
        }

        private void Send(OutgoingFrame frame)
        {
            var socket = _socket;
            if (socket == null || socket.State != WebSocketState.Open)
                throw new InvalidOperationException("The push connection is not open.");
            var bytes = _serializer.Serialize(frame);
            if (_options.DebugMode)
                Trace.WriteLine("[PurePusher] > " + Encoding.UTF8.GetString(bytes));
            _sendLock.Wait();
            try
            {
                socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait(ConnectTimeout);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private void ChangeState(WebSocketState state)
        {
            ConnectionStateChanged?.Invoke(this, state);
        }

        private void RaiseError(Exception ex)
        {
            Error?.Invoke(this, ex);
        }

        // Frame shapes, named as on the wire, for the ISerializer to read and write.
        private class IncomingFrame { public string @event; public object data; public string channel; }
        private class OutgoingFrame { public string @event; public object data; }
        private class SubscribeData
        {
            public string channel;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string auth;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public string channel_data;
        }
        private class AuthAnswer { public string auth; public object channel_data; }
        private class Established { public string socket_id; }
        private class ErrorData { public string message; public int? code; }

        private class JsonSerializer : ISerializer
        {
            public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
            public byte[] Serialize(object obj) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        }
    }

    /// <summary>The socket's state, as the client's Connection shows it.</summary>
    public class Connection
    {
        internal ClientWebSocket Socket { get; set; }

        public WebSocketState State
        {
            get
            {
                try
                {
                    return Socket?.State ?? WebSocketState.None;
                }
                catch (ObjectDisposedException)
                {
                    return WebSocketState.Closed;
                }
            }
        }
    }

    /// <summary>An error the push server sent (pusher:error), with its code and the channel it concerns.</summary>
    public class PurePusherException : Exception
    {
        public PurePusherException(string message, int? code, string channel) : base(message)
        {
            Code = code;
            Channel = channel;
        }

        public int? Code { get; }
        public string Channel { get; }
    }
}

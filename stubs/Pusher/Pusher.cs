// Stand-in for the `Pusher` async push client: speaks the Pusher protocol (JSON text frames with
// "event", "data" and "channel") over the connection its factory creates for ws://Host/app/{key}.
// ConnectAsync waits for pusher:connection_established and keeps its socket_id; private and
// presence channels are subscribed with the authenticator's signature and wait for
// pusher_internal:subscription_succeeded; other events go to their channel's listeners. When the
// connection comes back with a new socket_id, every channel is subscribed again.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pusher.Events;

namespace Pusher
{
    public class Pusher
    {
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(30);

        private readonly IConnectionFactory _connectionFactory;
        private readonly string _appKey;
        private readonly Options _options;
        private readonly ConcurrentDictionary<string, Channel> _channels = new ConcurrentDictionary<string, Channel>();
        private readonly ConcurrentDictionary<string, TaskCompletionSource<bool>> _pendingSubscriptions =
            new ConcurrentDictionary<string, TaskCompletionSource<bool>>();
        private TaskCompletionSource<string> _established = new TaskCompletionSource<string>();
        private IConnection _connection;

        public event EventHandler<ExceptionEventArgs> ExceptionOccured;

        public Pusher(IConnectionFactory connectionFactory, string appKey, Options options = null)
        {
            _connectionFactory = connectionFactory;
            _appKey = appKey;
            _options = options ?? new Options();
        }

        public string SocketId { get; private set; }

        public async Task ConnectAsync()
        {
            if (_connection == null)
            {
                _connection = _connectionFactory.Create(new Uri($"ws://{_options.Host}/app/{_appKey}?protocol=7&client=dotnet"));
                _connection.OnData += OnData;
                _connection.OnError += (s, e) => Raise(e.Exception);
                _connection.OnClose += (s, e) => OnClosed();
            }
            if (SocketId != null)
                return;
            var established = _established;
            await _connection.Open().ConfigureAwait(false);
            await WithTimeout(established.Task, "connection").ConfigureAwait(false);
        }

        public async Task<Channel> SubscribeToChannelAsync(string channelName)
        {
            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            if (SocketId == null)
                throw new InvalidOperationException("Not connected.");
            var channel = _channels.GetOrAdd(channelName, n => new Channel(n));
            await SendSubscribe(channelName).ConfigureAwait(false);
            return channel;
        }

        public void Disconnect()
        {
            var connection = _connection;
            _connection = null;
            SocketId = null;
            _channels.Clear();
            connection?.Close();
            OnClosed();
        }

        private async Task SendSubscribe(string channelName)
        {
            var data = new JObject { ["channel"] = channelName };
            if (channelName.StartsWith("private-") || channelName.StartsWith("presence-"))
            {
                if (_options.Authenticator == null)
                    throw new InvalidOperationException("A private channel needs an Authenticator.");
                var auth = await _options.Authenticator.AuthenticateAsync(SocketId, channelName).ConfigureAwait(false);
                data["auth"] = auth?.Auth;
                if (auth?.ChannelData != null)
                    data["channel_data"] = auth.ChannelData is string s ? s : JsonConvert.SerializeObject(auth.ChannelData);
            }
            var pending = new TaskCompletionSource<bool>();
            _pendingSubscriptions[channelName] = pending;
            await _connection.SendMessage(new JObject { ["event"] = "pusher:subscribe", ["data"] = data }.ToString(Formatting.None))
                .ConfigureAwait(false);
            await WithTimeout(pending.Task, "subscription to " + channelName).ConfigureAwait(false);
        }

        private void OnData(object sender, DataReceivedEventArgs e)
        {
            JObject frame;
            try
            {
                frame = JObject.Parse(e.TextData);
            }
            catch (JsonException ex)
            {
                Raise(ex);
                return;
            }
            var name = (string)frame["event"];
            var channelName = (string)frame["channel"];
            var data = frame["data"];
            var dataText = data == null ? null : data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None);

            switch (name)
            {
                case "pusher:connection_established":
                    var first = SocketId == null;
                    SocketId = (string)JObject.Parse(dataText)["socket_id"];
                    _established.TrySetResult(SocketId);
                    if (!first)
                        Task.Run(Resubscribe);
                    break;
                case "pusher:error":
                    var error = JObject.Parse(dataText ?? "{}");
                    var ex = new PusherException((string)error["message"], (int?)error["code"]);
                    _established.TrySetException(ex);
                    foreach (var pending in _pendingSubscriptions.Where(p => channelName == null || p.Key == channelName).ToList())
                        if (_pendingSubscriptions.TryRemove(pending.Key, out var tcs))
                            tcs.TrySetException(ex);
                    Raise(ex);
                    break;
                case "pusher:ping":
                    _connection?.SendMessage("{\"event\":\"pusher:pong\",\"data\":{}}");
                    break;
                case "pusher_internal:subscription_succeeded":
                    if (channelName != null && _pendingSubscriptions.TryRemove(channelName, out var done))
                        done.TrySetResult(true);
                    break;
                default:
                    if (channelName != null && name != null && !name.StartsWith("pusher") && _channels.TryGetValue(channelName, out var channel))
                        channel.Emit(new IncomingEvent { EventName = name, Channel = channelName, Data = dataText });
                    break;
            }
        }

        /// <summary>A new socket_id after a reconnect makes the old signatures invalid, so each channel is signed again.</summary>
        private async Task Resubscribe()
        {
            foreach (var name in _channels.Keys.ToList())
            {
                try
                {
                    await SendSubscribe(name).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Raise(ex);
                }
            }
        }

        private void OnClosed()
        {
            var closed = new InvalidOperationException("The push connection closed.");
            _established.TrySetException(closed);
            _established = new TaskCompletionSource<string>();
            foreach (var key in _pendingSubscriptions.Keys.ToList())
                if (_pendingSubscriptions.TryRemove(key, out var tcs))
                    tcs.TrySetException(closed);
            SocketId = null;
        }

        private static async Task WithTimeout(Task task, string what)
        {
            if (await Task.WhenAny(task, Task.Delay(ReplyTimeout)).ConfigureAwait(false) != task)
                throw new TimeoutException("No answer from the push server for the " + what + ".");
            await task.ConfigureAwait(false);
        }

        private void Raise(Exception ex)
        {
            ExceptionOccured?.Invoke(this, new ExceptionEventArgs { Exception = ex });
        }
    }
}

// Stand-in for the push service (a Pusher-compatible host): a minimal RFC 6455 WebSocket server over
// TcpListener speaking Pusher-style JSON frames: pusher:connection_established (socket_id),
// pusher:subscribe with a private-channel auth signature, pusher_internal:subscription_succeeded, pusher:error,
// pusher:ping/pong, and events {event, channel, data} published to the sockets subscribed to a channel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public class PushServer
    {
        private readonly TcpListener _listener;
        private readonly string _key;
        private readonly string _secret;
        private readonly List<Socket> _sockets = new List<Socket>();
        private int _nextSocket;
        private readonly Func<ApiRequest, ApiResponse> _http;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        private class Socket
        {
            public string Id;
            public Stream Stream;
            public HashSet<string> Channels = new HashSet<string>();
            public readonly object WriteLock = new object();
        }

        /// <summary>Requests that are no WebSocket upgrade (the channel auth POST) go to http.</summary>
        public PushServer(int port, string key, string secret, Func<ApiRequest, ApiResponse> http)
        {
            _http = http;
            _key = key;
            _secret = secret;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "push-ws" }.Start();
        }

        public void Stop()
        {
            try { _listener.Stop(); } catch { }
            lock (_sockets)
            {
                foreach (var s in _sockets)
                    try { s.Stream.Close(); } catch { }
                _sockets.Clear();
            }
        }

        /// <summary>The signature a private channel subscription must carry: "key:hex(HMAC-SHA256(secret, socket_id:channel))".</summary>
        public string Sign(string socketId, string channel)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(_secret)))
            {
                var sig = h.ComputeHash(Encoding.UTF8.GetBytes(socketId + ":" + channel));
                return _key + ":" + string.Concat(sig.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Sends an event to every socket subscribed to the channel; data travels as a JSON string.</summary>
        public void Publish(string channel, string eventName, JToken data)
        {
            var frame = new JObject { ["event"] = eventName, ["channel"] = channel, ["data"] = data.ToString(Newtonsoft.Json.Formatting.None) };
            List<Socket> targets;
            lock (_sockets)
                targets = _sockets.Where(s => s.Channels.Contains(channel)).ToList();
            foreach (var s in targets)
                Send(s, frame);
        }

        private void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            Socket socket = null;
            try
            {
                var stream = client.GetStream();
                var req = RawHttp.Read(stream);
                var wsKey = req?.Headers["Sec-WebSocket-Key"];
                if (wsKey == null)
                {
                    if (req != null)
                        RawHttp.Write(stream, _http(req), req.Method == "HEAD");
                    return;
                }
                string accept;
                using (var sha = SHA1.Create())
                    accept = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(wsKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                var hs = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n";
                var hsBytes = Encoding.ASCII.GetBytes(hs);
                stream.Write(hsBytes, 0, hsBytes.Length);

                socket = new Socket { Id = $"{Interlocked.Increment(ref _nextSocket)}.{new Random().Next(100000, 999999)}", Stream = stream };
                // The app key is the last path segment: /app/<key>
                if (!req.Path.StartsWith("app/") || req.Path.Substring(4) != _key)
                {
                    Send(socket, new JObject { ["event"] = "pusher:error", ["data"] = new JObject { ["code"] = 4001, ["message"] = "App key " + req.Path + " does not exist" }.ToString(Newtonsoft.Json.Formatting.None) });
                    SendClose(socket);
                    return;
                }
                lock (_sockets)
                    _sockets.Add(socket);
                Send(socket, new JObject { ["event"] = "pusher:connection_established", ["data"] = new JObject { ["socket_id"] = socket.Id, ["activity_timeout"] = 120 }.ToString(Newtonsoft.Json.Formatting.None) });

                while (true)
                {
                    var msg = ReadFrame(stream, out var opcode);
                    if (msg == null || opcode == 8)
                    {
                        SendClose(socket);
                        break;
                    }
                    if (opcode == 9)
                    {
                        SendFrame(socket, 10, msg);
                        continue;
                    }
                    if (opcode == 1)
                        OnMessage(socket, Encoding.UTF8.GetString(msg));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (socket != null)
                    lock (_sockets)
                        _sockets.Remove(socket);
                client.Close();
            }
        }

        private void OnMessage(Socket socket, string text)
        {
            var msg = JObject.Parse(text);
            var name = (string)msg["event"];
            var data = msg["data"];
            if (data != null && data.Type == JTokenType.String)
                data = JToken.Parse((string)data);
            switch (name)
            {
                case "pusher:ping":
                    Send(socket, new JObject { ["event"] = "pusher:pong", ["data"] = "{}" });
                    break;
                case "pusher:subscribe":
                    var channel = (string)data?["channel"];
                    var auth = (string)data?["auth"];
                    if (string.IsNullOrEmpty(channel) || (channel.StartsWith("private-") && auth != Sign(socket.Id, channel)))
                    {
                        Send(socket, new JObject
                        {
                            ["event"] = "pusher:error",
                            ["channel"] = channel,
                            ["data"] = new JObject { ["code"] = 4009, ["message"] = "Invalid signature for channel " + channel }.ToString(Newtonsoft.Json.Formatting.None)
                        });
                        break;
                    }
                    lock (_sockets)
                        socket.Channels.Add(channel);
                    Send(socket, new JObject { ["event"] = "pusher_internal:subscription_succeeded", ["channel"] = channel, ["data"] = "{}" });
                    break;
                case "pusher:unsubscribe":
                    lock (_sockets)
                        socket.Channels.Remove((string)data?["channel"]);
                    break;
            }
        }

        private static byte[] ReadFrame(Stream s, out int opcode)
        {
            var message = new MemoryStream();
            opcode = 0;
            while (true)
            {
                var h = ReadExactly(s, 2);
                if (h == null) return null;
                var fin = (h[0] & 0x80) != 0;
                var op = h[0] & 0x0F;
                if (op != 0) opcode = op;
                long len = h[1] & 0x7F;
                if (len == 126) { var e = ReadExactly(s, 2); if (e == null) return null; len = (e[0] << 8) | e[1]; }
                else if (len == 127) { var e = ReadExactly(s, 8); if (e == null) return null; len = 0; for (int i = 0; i < 8; i++) len = (len << 8) | e[i]; }
                byte[] mask = (h[1] & 0x80) != 0 ? ReadExactly(s, 4) : null;
                var payload = ReadExactly(s, (int)len);
                if (payload == null) return null;
                if (mask != null)
                    for (int i = 0; i < payload.Length; i++)
                        payload[i] ^= mask[i % 4];
                message.Write(payload, 0, payload.Length);
                if (fin) return message.ToArray();
            }
        }

        private static byte[] ReadExactly(Stream s, int count)
        {
            var buf = new byte[count];
            int read = 0;
            while (read < count)
            {
                var n = s.Read(buf, read, count - read);
                if (n <= 0) return null;
                read += n;
            }
            return buf;
        }

        private void Send(Socket socket, JObject frame)
        {
            SendFrame(socket, 1, Encoding.UTF8.GetBytes(frame.ToString(Newtonsoft.Json.Formatting.None)));
        }

        private void SendClose(Socket socket)
        {
            SendFrame(socket, 8, new byte[0]);
        }

        private void SendFrame(Socket socket, int opcode, byte[] payload)
        {
            var head = new List<byte> { (byte)(0x80 | opcode) };
            if (payload.Length < 126)
                head.Add((byte)payload.Length);
            else if (payload.Length <= ushort.MaxValue)
                head.AddRange(new[] { (byte)126, (byte)(payload.Length >> 8), (byte)payload.Length });
            else
            {
                head.Add(127);
                for (int i = 7; i >= 0; i--)
                    head.Add((byte)((long)payload.Length >> (8 * i)));
            }
            try
            {
                lock (socket.WriteLock)
                {
                    socket.Stream.Write(head.ToArray(), 0, head.Count);
                    socket.Stream.Write(payload, 0, payload.Length);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

// Stand-in for NamedPipeWrapper's NamedPipeConnection<TRead, TWrite>: one open pipe end that reads
// and writes whole messages (a 4-byte length, then the message in the .NET binary format).
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace NamedPipeWrapper
{
    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message)
        where TRead : class where TWrite : class;

    public class NamedPipeConnection<TRead, TWrite> where TRead : class where TWrite : class
    {
        private static int _lastId;
        private readonly PipeStream _stream;
        private readonly object _writeLock = new object();
        private readonly BinaryFormatter _formatter = new BinaryFormatter();
        private int _closed;

        public int Id { get; }
        public bool IsConnected => _closed == 0 && _stream.IsConnected;

        internal event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;
        internal event Action<NamedPipeConnection<TRead, TWrite>> Disconnected;

        internal NamedPipeConnection(PipeStream stream)
        {
            Id = Interlocked.Increment(ref _lastId);
            _stream = stream;
        }

        /// <summary>Reads messages on a background thread until the other end goes or Close is called.</summary>
        internal void Open()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "NamedPipeConnection " + Id }.Start();
        }

        private void ReadLoop()
        {
            try
            {
                while (_closed == 0)
                {
                    var header = ReadExactly(4);
                    if (header == null)
                        break;
                    var body = ReadExactly(BitConverter.ToInt32(header, 0));
                    if (body == null)
                        break;
                    TRead message;
                    using (var ms = new MemoryStream(body))
                        message = (TRead)_formatter.Deserialize(ms);
                    ReceiveMessage?.Invoke(this, message);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            Close();
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        /// <summary>Writes the message at once; throws when the pipe is closed.</summary>
        public void PushMessage(TWrite message)
        {
            byte[] body;
            using (var ms = new MemoryStream())
            {
                _formatter.Serialize(ms, message);
                body = ms.ToArray();
            }
            lock (_writeLock)
            {
                _stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
                _stream.Write(body, 0, body.Length);
                _stream.Flush();
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;
            try { _stream.Dispose(); } catch (IOException) { }
            Disconnected?.Invoke(this);
        }
    }
}

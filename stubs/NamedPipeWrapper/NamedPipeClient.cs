// Stand-in for NamedPipeWrapper's NamedPipeClient<T>: connects to a NamedPipeServer by pipe name
// and sends it messages.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace NamedPipeWrapper
{
    public class NamedPipeClient<T> where T : class
    {
        private readonly string _pipeName;
        private readonly ManualResetEvent _connected = new ManualResetEvent(false);
        private readonly ManualResetEvent _disconnected = new ManualResetEvent(true);
        private NamedPipeConnection<T, T> _connection;
        private volatile bool _running;

        public NamedPipeClient(string pipeName)
        {
            _pipeName = pipeName;
        }

        /// <summary>Connects on a background thread, retrying until a server answers or Stop is called.</summary>
        public void Start()
        {
            _running = true;
            _connected.Reset();
            _disconnected.Reset();
            new Thread(Connect) { IsBackground = true, Name = "NamedPipeClient " + _pipeName }.Start();
        }

        private void Connect()
        {
            while (_running)
            {
                var stream = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    stream.Connect(250);
                }
                catch (Exception ex) when (ex is TimeoutException || ex is IOException)
                {
                    stream.Dispose();
                    Thread.Sleep(50);
                    continue;
                }
                var connection = new NamedPipeConnection<T, T>(stream);
                connection.Disconnected += c => { _connection = null; _connected.Reset(); _disconnected.Set(); };
                _connection = connection;
                if (!_running)
                {
                    connection.Close();
                    return;
                }
                _connected.Set();
                connection.Open();
                return;
            }
            _disconnected.Set();
        }

        public bool WaitForConnection(int millisecondsTimeout)
        {
            return _connected.WaitOne(millisecondsTimeout);
        }

        /// <summary>Sends the message to the server; dropped when no connection is open.</summary>
        public void PushMessage(T message)
        {
            _connection?.PushMessage(message);
        }

        public void Stop()
        {
            _running = false;
            var connection = _connection;
            if (connection != null)
                connection.Close();
        }

        public bool WaitForDisconnection(int millisecondsTimeout)
        {
            return _disconnected.WaitOne(millisecondsTimeout);
        }
    }
}

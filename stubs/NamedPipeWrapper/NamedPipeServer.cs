// Stand-in for NamedPipeWrapper's NamedPipeServer<T>: listens on a named pipe, accepts any number of
// clients and raises ClientMessage for every message one of them sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace NamedPipeWrapper
{
    public class NamedPipeServer<T> where T : class
    {
        private readonly string _pipeName;
        private readonly List<NamedPipeConnection<T, T>> _connections = new List<NamedPipeConnection<T, T>>();
        private CancellationTokenSource _stop;
        private NamedPipeServerStream _listening;

        public event ConnectionMessageEventHandler<T, T> ClientMessage;

        public NamedPipeServer(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            _stop = new CancellationTokenSource();
            new Thread(ListenLoop) { IsBackground = true, Name = "NamedPipeServer " + _pipeName }.Start();
        }

        private void ListenLoop()
        {
            var stop = _stop.Token;
            while (!stop.IsCancellationRequested)
            {
                NamedPipeServerStream stream = null;
                try
                {
                    stream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    lock (_connections)
                        _listening = stream;
                    stop.ThrowIfCancellationRequested();
                    stream.WaitForConnectionAsync(stop).GetAwaiter().GetResult();
                }
                catch (Exception ex) when (ex is IOException || ex is OperationCanceledException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    stream?.Dispose();
                    if (stop.IsCancellationRequested)
                        return;
                    Thread.Sleep(100);
                    continue;
                }
                var connection = new NamedPipeConnection<T, T>(stream);
                connection.ReceiveMessage += (c, m) => ClientMessage?.Invoke(c, m);
                connection.Disconnected += c => { lock (_connections) _connections.Remove(c); };
                lock (_connections)
                {
                    _listening = null;
                    if (stop.IsCancellationRequested)
                    {
                        connection.Close();
                        return;
                    }
                    _connections.Add(connection);
                }
                connection.Open();
            }
        }

        /// <summary>Stops listening and closes every client connection.</summary>
        public void Stop()
        {
            NamedPipeConnection<T, T>[] open;
            lock (_connections)
            {
                _stop?.Cancel();
                _listening?.Dispose();
                _listening = null;
                open = _connections.ToArray();
            }
            foreach (var c in open)
                c.Close();
        }
    }
}

using System;
using System.Diagnostics;
using System.Threading;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Captures frames from the image provider at the frame rate on its own thread and writes
    /// them. Stop pauses the capture (Start resumes it); Dispose ends it and closes the writer
    /// and the provider. A failure stops the capture and is raised through ErrorOccured.
    /// </summary>
    class Recorder : IRecorder
    {
        private readonly IVideoFileWriter _videoWriter;
        private readonly IImageProvider _imageProvider;
        private readonly int _frameInterval;
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim(false);
        private readonly Thread _thread;
        private volatile bool _disposed;

        public event Action<Exception> ErrorOccured;

        public Recorder(IVideoFileWriter videoWriter, IImageProvider imageProvider, int frameRate)
        {
            _videoWriter = videoWriter;
            _imageProvider = imageProvider;
            _frameInterval = 1000 / Math.Max(frameRate, 1);
            _thread = new Thread(Loop) { IsBackground = true, Name = "Recorder" };
            _thread.Start();
        }

        public void Start() => _running.Set();

        public void Stop() => _running.Reset();

        private void Loop()
        {
            var watch = new Stopwatch();
            try
            {
                while (true)
                {
                    // Polls, so a Stop that races with Dispose cannot leave the thread waiting.
                    while (!_running.Wait(100))
                    {
                        if (_disposed)
                            return;
                    }
                    if (_disposed)
                        return;

                    watch.Restart();
                    using (var frame = _imageProvider.Capture())
                        _videoWriter.WriteFrame(frame);

                    var wait = _frameInterval - (int)watch.ElapsedMilliseconds;
                    if (wait > 0)
                        Thread.Sleep(wait);
                }
            }
            catch (Exception e)
            {
                _running.Reset();
                ErrorOccured?.Invoke(e);
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _running.Set();
            _thread.Join();
            _videoWriter.Dispose();
            _imageProvider.Dispose();
        }
    }
}

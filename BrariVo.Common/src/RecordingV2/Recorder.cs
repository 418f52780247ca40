using System;
using System.Diagnostics;
using System.Threading;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Captures frames from the image provider at the frame rate on its own thread and writes
    /// them. Stop pauses the capture (Start resumes it); Dispose ends it and closes the writer
    /// and the provider. A failure stops the capture and is raised through ErrorOccured.
    /// The writer gets as many frames as the time recorded (pauses not counted) at the frame
    /// rate: a capture slower than the frame interval is written again for the frames it missed.
    /// </summary>
    class Recorder : IRecorder
    {
        private readonly IVideoFileWriter _videoWriter;
        private readonly IImageProvider _imageProvider;
        private readonly int _frameRate;
        private readonly int _frameInterval;
        // Time recorded, pauses not counted; locked, as Start/Stop and the capture thread use it.
        private readonly Stopwatch _recorded = new Stopwatch();
        private long _frames;
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim(false);
        private readonly Thread _thread;
        private volatile bool _disposed;

        public event Action<Exception> ErrorOccured;

        public Recorder(IVideoFileWriter videoWriter, IImageProvider imageProvider, int frameRate)
        {
            _videoWriter = videoWriter;
            _imageProvider = imageProvider;
            _frameRate = Math.Max(frameRate, 1);
            _frameInterval = 1000 / _frameRate;
            _thread = new Thread(Loop) { IsBackground = true, Name = "Recorder" };
            _thread.Start();
        }

        public void Start()
        {
            lock (_recorded)
                _recorded.Start();
            _running.Set();
        }

        public void Stop()
        {
            _running.Reset();
            lock (_recorded)
                _recorded.Stop();
        }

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
                    {
                        // Frame n covers the recorded time from n / frame rate on, so this capture
                        // fills every frame up to the current one; it is dropped if none is due.
                        long due;
                        lock (_recorded)
                            due = _recorded.ElapsedMilliseconds * _frameRate / 1000 + 1;
                        for (; _frames < due; _frames++)
                            _videoWriter.WriteFrame(frame);
                    }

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

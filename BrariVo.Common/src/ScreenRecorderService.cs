/*
 * Records a rectangular screen region by repeatedly capturing frames on a background loop and
 * passing each one to a video encoder fetched from the service locator. Start stores the settings,
 * resets the frame count, progress and stopwatch, then launches the loop. Pause and Resume flip a
 * flag that the loop checks on every pass; the stopwatch stops while paused, so elapsed time
 * leaves out paused spans. Finish cancels the loop, waits for it to end, then awaits the encoder
 * for the recorded file, so Start must run before Finish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommonServiceLocator;
using System.Drawing;
using BrariVo.Common.Data;

namespace BrariVo.Common
{
    public class ScreenRecorderService : IScreenRecorderService, IDisposable
    {
        IVideoEncoder _encoder;
        IStorageManager _storageManager;
        IScreenReader _screenReader;
        private CancellationTokenSource _cancelSource;
        System.Diagnostics.Stopwatch _stopWatch;
        Rect _area;
        double _dpiX;
        double _dpiY;
        VideoQuality _quality;
        /// <summary>
        /// Replaced on every Start, so anyone listening must read Progress again after each Start;
        /// it reports the stopwatch time after each saved frame.
        /// </summary>
        Progress<TimeSpan> _progress;
        /// <summary>
        /// Kept as a plain field so the loop can increment it atomically with Interlocked.Increment
        /// by reference.
        /// </summary>
        long _frameCount;
        Task _recordingTask;

        public ScreenRecorderService(IScreenReader screenReader, IStorageManager storageManager)
        {
            _screenReader = screenReader;
            _storageManager = storageManager;
        }

        public Progress<TimeSpan> Progress
        {
            get { return _progress; }
        }

        public long FrameCount 
        {
            get { return _frameCount; }
            private set { _frameCount = value; }
        }

        public TimeSpan TimeElapsed
        {
            get { return _stopWatch.Elapsed; }
        }

        public int FramesPerSecond
        {
            get
            {
                // Frames divided by unpaused elapsed seconds, then truncated: 95 frames over 3.2 s
                // gives 29.68, returned as 29.
                return (int)Math.Abs(this.FrameCount / this.TimeElapsed.TotalSeconds);
            }
        }

        public void Start(Rect area, VideoQuality quality, double dpiX, double dpiY)
        {
            _area = area;
            _quality = quality;
            _dpiX = dpiX;
            _dpiY = dpiY;

            this.FrameCount = 0;
            _progress = new Progress<TimeSpan>();
            _cancelSource = new CancellationTokenSource();
            _stopWatch = new System.Diagnostics.Stopwatch();

            _encoder = ServiceLocator.Current.GetInstance<IVideoEncoder>();

            // StartNew with an async lambda yields a Task of Task; Unwrap returns the inner task,
            // so waiting on it waits for the whole loop and not just its first await.
            _recordingTask = Task.Factory.StartNew(async () =>
            {
                _stopWatch.Start();

                while (!_cancelSource.IsCancellationRequested)
                {
                    if (IsPaused)
                    {
                        _stopWatch.Stop();
                        // While paused, nothing is captured and the loop checks the flag again
                        // every 16 ms.
                        await Task.Delay(16);
                        continue;
                    }

                    if (!_stopWatch.IsRunning)
                    {
                        _stopWatch.Start();
                    }

                    // Reads the area captured from Start's parameter, not the _area field.
                    double x = area.X;
                    double y = area.Y;
                    double width = area.Width;
                    double height = area.Height;

                    var image = await _screenReader.CopyFromScreenAsync(x, y, width, height, includeCursor: true);
                    if (image != null)
                    {
                        // The encoder is given each frame's size right before that frame is saved.
                        _encoder.Initialize(image.Size);
                        _encoder.Save(image);
                        Interlocked.Increment(ref _frameCount);
                        ((IProgress<TimeSpan>)_progress).Report(_stopWatch.Elapsed);
                        // The 16 ms pause comes on top of the capture and encode time, so frames
                        // arrive at most about 60 per second.
                        await Task.Delay(16);
                    }
                }

                _stopWatch.Stop();
            }, _cancelSource.Token).Unwrap();
        }

        /// <summary>
        /// Blocks the caller until the loop exits. Calling it again only repeats the null checks,
        /// because the token is cancelled once and the task reference is cleared.
        /// </summary>
        public void Cancel()
        {
            if (_cancelSource != null && !_cancelSource.IsCancellationRequested)
            {
                _cancelSource.Cancel();
            }
            
            if (_recordingTask != null)
            {
                _recordingTask.Wait();
                _recordingTask.Dispose();
                _recordingTask = null;
            }
        }

        public bool IsPaused { get; private set; }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            IsPaused = false;
        }

        /// <summary>
        /// The encoder is only assigned in Start, so this needs a prior Start.
        /// </summary>
        public async Task<string> Finish()
        {
            Cancel();

            var recordedVideoFile = await _encoder.WaitToEndAsync();

            return recordedVideoFile;
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Managed cleanup runs only when disposing is true; the finalizer passes false, so that
        /// path only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.Cancel();
                    if (_stopWatch != null)
                    {
                        if (_stopWatch.IsRunning)
                        {
                            _stopWatch.Stop();
                        }

                        _stopWatch = null;
                    }

                    if(_progress != null)
                    {
                        _progress = null;
                    }

                    if(_cancelSource != null)
                    {
                        _cancelSource.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        ~ScreenRecorderService() {
           // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
           Dispose(false);
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

/*
 * Shows a live webcam preview for the device named by WebCamMoniker. Setting the moniker stops any
 * running capture and waits 250 ms; unless another moniker arrives during the wait, it then opens
 * the device, picks a resolution and starts capture if IsShowing is true. IsShowing starts or
 * stops capture for the current device. Frames arrive on the capture's own event, are copied into
 * a frozen BitmapImage and published through WebCamImage. The size, radius, thumbnail, position,
 * rotation and maximized properties are held for binding and are not used by the capture logic.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using GalaSoft.MvvmLight;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace BrariVo.UI.ViewModels
{
    public class WebcamViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Holds the current capture device, which is replaced on each accepted moniker change and
        /// is null until the first one.
        /// </summary>
        private VideoCaptureDevice videoSource;

        /// <summary>
        /// Incremented on every non-empty moniker change. A pending change compares its own copy
        /// against this value after the delay to tell whether it is still the latest.
        /// </summary>
        private int monikerChangeVersion;

        public ImageSource WebCamImage
        {
            get { return _WebCamImage; }
            set
            {
                Set(WebCamImage_Property, ref _WebCamImage, value);
            }
        }

        private const string WebCamImage_Property = "WebCamImage";
        private ImageSource _WebCamImage;

        public string WebCamMoniker
        {
            get { return _WebCamMoniker; }
            set
            {
                Set(WebCamMoniker_Property, ref _WebCamMoniker, value);
                // This runs even when Set finds the value unchanged, so reassigning the same
                // moniker restarts the device.
                OnWebCamMonikerChanged();
            }
        }

        private const string WebCamMoniker_Property = "WebCamMoniker";
        private string _WebCamMoniker;

        public bool IsShowing
        {
            get { return _IsShowing; }
            set { Set(IsShowing_Property, ref _IsShowing, value);
                // Likewise runs on every assignment, including the false value set in the
                // constructor, which does nothing because no moniker is set yet.
                OnIsShowingChanged();
            }
        }

        private const string IsShowing_Property = "IsShowing";
        private bool _IsShowing;

        public bool IsMaximized
        {
            get { return _IsMaximized; }
            set { Set(IsMaximized_Property, ref _IsMaximized, value); }
        }

        private const string IsMaximized_Property = "IsMaximized";
        private bool _IsMaximized;

        public bool RotateImage
        {
            get { return _RotateImage; }
            set { Set(RotateImage_Property, ref _RotateImage, value); }
        }

        private const string RotateImage_Property = "RotateImage";
        private bool _RotateImage;

        public double WebCamWidth
        {
            get { return _WebCamWidth; }
            set { Set(WebCamWidth_Property, ref _WebCamWidth, value); }
        }

        private const string WebCamWidth_Property = "WebCamWidth";
        private double _WebCamWidth;

        public double WebCamHeight
        {
            get { return _WebCamHeight; }
            set { Set(WebCamHeight_Property, ref _WebCamHeight, value); }
        }

        private const string WebCamHeight_Property = "WebCamHeight";
        private double _WebCamHeight;

        public double WebCamRadius
        {
            get { return _WebCamRadius; }
            set { Set(WebCamRadius_Property, ref _WebCamRadius, value); }
        }

        private const string WebCamRadius_Property = "WebCamRadius";
        private double _WebCamRadius;

        public double WebCamThumbnailSize
        {
            get { return _WebCamThumbnailSize; }
            set { Set(WebCamThumbnailSize_Property, ref _WebCamThumbnailSize, value); }
        }

        private const string WebCamThumbnailSize_Property = "WebCamThumbnailSize";
        private double _WebCamThumbnailSize;

        public Position Position
        {
            get { return _Position; }
            set { Set(Position_Property, ref _Position, value); }
        }

        private const string Position_Property = "Position";
        private Position _Position;

        #endregion Properties

        #region Constructors
        public WebcamViewModel()
        {
            IsShowing = false;
            IsMaximized = false;
            RotateImage = false;

            WebCamWidth = 150;
            WebCamHeight = 150;
            WebCamRadius = 150;
            WebCamThumbnailSize = 150;

            Position = Position.TopLeft;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Started from the property setter as async void. An empty or null moniker leaves the
        /// current capture untouched.
        /// </summary>
        private async void OnWebCamMonikerChanged()
        {
            if (!string.IsNullOrEmpty(WebCamMoniker))
            {
                StopVideo();
                var version = ++monikerChangeVersion;

                // Example: monikers A and then B set 100 ms apart get versions 1 and 2; when A's
                // delay ends, 1 != 2, so only B opens a device.
                await PutTaskDelay(250);

                if (version != monikerChangeVersion)
                    return;

                videoSource = new VideoCaptureDevice(WebCamMoniker);

                var videoCapabilities = videoSource.VideoCapabilities;
                // Devices that report no capabilities are started with their default resolution.
                if (videoCapabilities.Count() > 0)
                {
                    videoSource.VideoResolution = GetVideoResolution(videoCapabilities);

                    // Capture starts only if a resolution was chosen and the view is showing;
                    // otherwise it waits for IsShowing to become true.
                    if (videoSource.VideoResolution != null)
                    {
                        Trace.WriteLine("[Webcam] Selected Resolution = " + videoSource.VideoResolution.FrameSize);
                        if (IsShowing)
                        {
                            StartVideo();
                        }
                    }
                }
                else
                {
                    if (IsShowing)
                    {
                        StartVideo();
                    }
                    Trace.WriteLine("[Webcam] No resolutions retrieved. Starting directly");
                }
            }
        }

        /// <summary>
        /// Sorts capabilities by frame height in ascending order and returns the first one at least
        /// 480 high, or the tallest when none reaches 480; it returns null only for an empty array.
        /// Example: heights 240, 360 and 720 give 720, while heights 240 and 360 give 360.
        /// </summary>
        private VideoCapabilities GetVideoResolution(VideoCapabilities[] capabilities)
        {
            var orderedCapabilities = capabilities.OrderBy(cap => cap.FrameSize.Height);

            if (orderedCapabilities.Count() == 0)
                return null;

            var resolution = orderedCapabilities.First();

            foreach (var cap in orderedCapabilities)
            {
                Trace.WriteLine("[Webcam] Resolution: " + cap.FrameSize);
                resolution = cap;
                if (cap.FrameSize.Height >= 480)
                    break;
            }

            return resolution;
        }

        private void OnIsShowingChanged()
        {
            if (!string.IsNullOrEmpty(WebCamMoniker))
            {
                if (IsShowing)
                {
                    StartVideo();
                }
                else
                {
                    StopVideo();
                }
            }
        }

        /// <summary>
        /// Subscribes the frame handler and starts capture, and does nothing before a device
        /// exists.
        /// </summary>
        private void StartVideo()
        {
            if (videoSource != null)
            {
                videoSource.NewFrame += video_NewFrame;
                videoSource.Start();
            }
        }

        private void StopVideo()
        {
            if (videoSource != null)
            {
                // SignalToStop asks the device to stop without waiting for it to finish.
                videoSource.SignalToStop();
                videoSource.NewFrame -= video_NewFrame;
            }
        }

        /// <summary>
        /// Runs for each captured frame. The frame is cloned, written as BMP into a memory stream
        /// and decoded into a BitmapImage. OnLoad reads the whole stream during EndInit, and Freeze
        /// makes the image usable from threads other than the one that built it. Any exception
        /// drops that frame silently.
        /// </summary>
        private void video_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            try
            {
                var frame = (System.Drawing.Bitmap)eventArgs.Frame.Clone();

                var stream = new MemoryStream();

                frame.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);

                var img = new BitmapImage();

                img.CacheOption = BitmapCacheOption.OnLoad;
                img.CreateOptions = BitmapCreateOptions.PreservePixelFormat;

                img.BeginInit();
                stream.Seek(0, SeekOrigin.Begin);
                img.StreamSource = stream;
                img.EndInit();
                img.Freeze();

                // Runs synchronously at Render priority on the dispatcher of the calling thread,
                // before the cloned bitmap is disposed.
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Render, new ThreadStart(delegate
                {
                    this.WebCamImage = img;
                }));

                frame.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Detaches the frame handler before signalling stop, so frames delivered during shutdown
        /// are not processed, then runs the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            if (videoSource != null) {
                videoSource.NewFrame -= video_NewFrame;
                videoSource.SignalToStop();
            }

            base.Cleanup();
        }

        private async Task PutTaskDelay(int waitTime)
        {
            await Task.Delay(waitTime);
        }
        #endregion Methods
    }
}

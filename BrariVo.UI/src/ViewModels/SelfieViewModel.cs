/*
 * Drives a webcam capture window in which a recorder is fetched from the service locator once the
 * view reports it is ready. Each frame the recorder raises is copied into a WriteableBitmap that
 * is exposed as ImageSource for live preview. Toolbar events and bound commands both route into
 * the same start, pause, stop and cancel handlers. In screenshot mode, start runs a three-step
 * countdown whose completion JPEG-encodes the current preview and uploads it. In video or GIF
 * mode, stopping or passing the length limit turns the recorder's temp file into an MP4 or GIF
 * through MovieBuilder and uploads it, and every close path frees the recorder and timer via
 * ReleaseResources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Practices.ServiceLocation;


using GalaSoft.MvvmLight.CommandWpf;
using BrariVo.Common;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.GlobalHotKeys;
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;
using BrariVo.Data.Model;

using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.Data;

using Size = System.Drawing.Size;

namespace BrariVo.UI.ViewModels {
	/// <summary>
	/// Relies on RecordingWindowBase for _logger, _settings, _syncContext, GetVideoLengthLimit and
	/// the OnCancel and OnComplete closing steps.
	/// </summary>
	public class SelfieViewModel : RecordingWindowBase, IDisposable {
#pragma warning disable 0169,0067,0414

		#region Private Fields

		/// <summary>
		/// Uploads the screenshot image and the converted recording file.
		/// </summary>
		IDropCreator _creator = null;
		CountdownTimerService _screenshotTimer;
		/// <summary>
		/// Static, so frame writes from every instance of this view model are serialized against
		/// each other, not just within one window.
		/// </summary>
		private static System.Object frameLock = new System.Object();
		/// <summary>
		/// Created in InitializeCamera at the recorder's output size and set to null by
		/// StopGrabbing, after which incoming frames are ignored.
		/// </summary>
		WriteableBitmap writeableBitmap;
		IStorageManager _storageManager;
		IDataSource _dataSource;
		ITrackingService _trackingService;
		/// <summary>
		/// Creates the placeholder item shown while a recording is converted.
		/// </summary>
		IDropCreator _dropCreator;

		#endregion

		/// <summary>
		/// Only wires the toolbar and commands; the camera is not opened until the view runs
		/// ViewIsReady. The recording mode is restored from the last one saved in settings.
		/// </summary>
		public SelfieViewModel(ILogger logger, IDropCreator creator, IAudioRecorderService audioRecorder, ISettingsProvider settingsProvider, ISessionManager sessionManager, IStorageManager storageManager, IDataSource dataSource, IDropCreator dropCreator, ITrackingService trackingService ) : base(logger, settingsProvider, sessionManager) {
			
			
			this._creator = creator;
			this._storageManager = storageManager;
			this._dataSource = dataSource;
			this._trackingService = trackingService;
			this._dropCreator = dropCreator;

			this._Toolbar = ServiceLocator.Current.GetInstance<RecordingToolbarViewModel>();
			this.Toolbar.RecordingMode = (RecordingMode)_settings.LastSelectedRecordingMode;
			this.Toolbar.StartExecuted += new EventHandler<EventArgs<ScreenInfo>>(_Toolbar_StartExecuted);
			this.Toolbar.PauseExecuted += new EventHandler<EventArgs>(_Toolbar_PauseExecuted);
			this.Toolbar.CancelExecuted += new EventHandler<EventArgs>(_Toolbar_CancelExecuted);
			this.Toolbar.FinishExecuted += new EventHandler<EventArgs<ScreenInfo>>(_Toolbar_FinishExecuted);
			this.Toolbar.IsFullScreenVisibible = false;
			
			
			CreateCommands();

		}

		/// <summary>
		/// Handles the recorder's progress reports, mirroring elapsed time onto the toolbar and
		/// finishing the recording once it runs past the mode's limit.
		/// </summary>
		void TimeElapsed(object sender, TimeSpan e) {
			this.Toolbar.Time = e;

			// GetVideoLengthLimit can return null (CreateCommands tests for it); a lifted
			// comparison against null is false, so modes without a limit never finish here.
			if (Toolbar.Time > base.GetVideoLengthLimit(Toolbar.RecordingMode)) {
				_trackingService.WebcamRecordingFinished(CampaignMedium.RecordingTimeLimit, Toolbar.IsAudioChecked, Toolbar.VideoQuality, Toolbar.Time);
				// The posted lambda is async void, so its errors are caught inside it, logged, and
				// IsProcessing is reset rather than left stuck on.
				_syncContext.Post(async (state) => {
					try {
						await FinishAndUpload();
					}
					catch (Exception ex) {
						_logger.Error(ex);
						this.IsProcessing = false;
					}
				}, Guid.NewGuid());

			}

		}

		#region Properties

		/// <summary>
		/// Defines the Toolbar property
		/// </summary>
		const string Toolbar_Property = "Toolbar";

		/// <summary>   
		/// Defines the Toolbar property   
		/// </summary>   
		RecordingToolbarViewModel _Toolbar = null;
		public RecordingToolbarViewModel Toolbar {
			get { return this._Toolbar; }
			set { this.Set<RecordingToolbarViewModel>(Toolbar_Property, ref this._Toolbar, value); }
		}

		/// <summary>
		/// Defines the IsFailed property
		/// </summary>
		const string IsFailed_Property = "IsFailed";

		/// <summary>   
		/// Defines the IsFailed property   
		/// </summary>   
		bool _IsFailed = false;
		public bool IsFailed {
			get { return this._IsFailed; }
			set { this.Set(IsFailed_Property, ref this._IsFailed, value); }
		}

		/// <summary>
		/// Defines the IsProcessing property
		/// </summary>
		const string IsProcessing_Property = "IsProcessing";

		/// <summary>   
		/// Defines the IsProcessing property   
		/// </summary>   
		bool _IsProcessing = false;
		/// <summary>
		/// True while FinishAndUpload converts and uploads the recording.
		/// </summary>
		public bool IsProcessing {
			get { return this._IsProcessing; }
			set { this.Set(IsProcessing_Property, ref this._IsProcessing, value); }
		}




		/// <summary>
		/// Defines the IsTakingScreenshot property
		/// </summary>
		const string IsTakingScreenshot_Property = "IsTakingScreenshot";

		/// <summary>   
		/// Defines the IsTakingScreenshot property   
		/// </summary>   
		bool _IsTakingScreenshot = false;
		public bool IsTakingScreenshot {
			get { return this._IsTakingScreenshot; }
			set { this.Set(IsTakingScreenshot_Property, ref this._IsTakingScreenshot, value); }
		}



		/// <summary>
		/// Defines the ImageSource property
		/// </summary>
		const string ImageSource_Property = "ImageSource";

		/// <summary>   
		/// Defines the ImageSource property   
		/// </summary>   
		BitmapSource _ImageSource = null;
		/// <summary>
		/// Holds the preview bitmap, so it is both the live display and the source read when a
		/// screenshot is taken.
		/// </summary>
		public BitmapSource ImageSource {
			get { return this._ImageSource; }
			set { this.Set<BitmapSource>(ImageSource_Property, ref this._ImageSource, value); }
		}


		/// <summary>
		/// Defines the StartCommand property
		/// </summary>
		const string StartCommand_Property = "StartCommand";

		/// <summary>   
		/// Defines the StartCommand property   
		/// </summary>   
		ICommand _StartCommand = null;
		public ICommand StartCommand {
			get { return this._StartCommand; }
			set { this.Set(StartCommand_Property, ref this._StartCommand, value); }
		}

		/// <summary>
		/// Defines the TryToReconnectCommand property
		/// </summary>
		const string TryToReconnectCommand_Property = "TryToReconnectCommand";

		/// <summary>   
		/// Defines the TryToReconnectCommand property   
		/// </summary>   
		ICommand _TryToReconnectCommand = null;
		public ICommand TryToReconnectCommand {
			get { return this._TryToReconnectCommand; }
			set { this.Set(TryToReconnectCommand_Property, ref this._TryToReconnectCommand, value); }
		}

		/// <summary>
		/// Defines the StopCommand property
		/// </summary>
		const string StopCommand_Property = "StopCommand";

		/// <summary>   
		/// Defines the StopCommand property   
		/// </summary>   
		ICommand _StopCommand = null;
		public ICommand StopCommand {
			get { return this._StopCommand; }
			set { this.Set(StopCommand_Property, ref this._StopCommand, value); }
		}

		/// <summary>
		/// Defines the CancelCommand property
		/// </summary>
		const string CancelCommand_Property = "CancelCommand";

		/// <summary>   
		/// Defines the CancelCommand property   
		/// </summary>   
		ICommand _CancelCommand = null;
		public ICommand CancelCommand {
			get { return this._CancelCommand; }
			set { this.Set(CancelCommand_Property, ref this._CancelCommand, value); }
		}

		/// <summary>
		/// Defines the ViewIsReady property
		/// </summary>
		const string ViewIsReady_Property = "ViewIsReady";

		/// <summary>   
		/// Defines the ViewIsReady property   
		/// </summary>   
		ICommand _ViewIsReady = null;
		public ICommand ViewIsReady {
			get { return this._ViewIsReady; }
			set { this.Set(ViewIsReady_Property, ref this._ViewIsReady, value); }
		}

		/// <summary>
		/// Defines the CaptureWidth property
		/// </summary>
		const string CaptureWidth_Property = "CaptureWidth";

		/// <summary>   
		/// Defines the CaptureWidth property   
		/// </summary>   
		double _CaptureWidth = 0.0;
		/// <summary>
		/// Set by CalculateCaptureBox to the camera output fitted inside 800 by 600.
		/// </summary>
		public double CaptureWidth {
			get { return this._CaptureWidth; }
			set { this.Set(CaptureWidth_Property, ref this._CaptureWidth, value); }
		}

		/// <summary>
		/// Defines the CaptureHeight property
		/// </summary>
		const string CaptureHeight_Property = "CaptureHeight";

		/// <summary>   
		/// Defines the CaptureHeight property   
		/// </summary>   
		double _CaptureHeight = 0.0;
		public double CaptureHeight {
			get { return this._CaptureHeight; }
			set { this.Set(CaptureHeight_Property, ref this._CaptureHeight, value); }
		}

		/// <summary>
		/// Defines the CountdownCaption property
		/// </summary>
		const string CountdownCaption_Property = "CountdownCaption";

		/// <summary>   
		/// Defines the CountdownCaption property   
		/// </summary>   
		string _CountdownCaption = null;
		public string CountdownCaption {
			get { return this._CountdownCaption; }
			set { this.Set(CountdownCaption_Property, ref this._CountdownCaption, value); }
		}


		/// <summary>
		/// The "need more time" toolbar option is shown only when the current mode has a length
		/// limit.
		/// </summary>
		void CreateCommands() {
			this.StartCommand = new RelayCommand(DoStartCommand);
			this.StopCommand = new RelayCommand(DoStopCommand);
			this.CancelCommand = new RelayCommand(DoCancelCommand);
			this.ViewIsReady = new RelayCommand(DoViewIsReady);
			this.TryToReconnectCommand = new RelayCommand(DoTryToReconnect);

			this.Toolbar.IsNeedMoreTimeVisible = base.GetVideoLengthLimit(Toolbar.RecordingMode) != null;
		}

		/// <summary>
		/// Runs the full camera setup again, fetching a new recorder from the service locator.
		/// </summary>
		void DoTryToReconnect() {
			InitializeCamera();
		}
		/// <summary>
		/// The four toolbar handlers forward to the same methods the bound commands use, so both
		/// entry points behave the same.
		/// </summary>
		void _Toolbar_FinishExecuted(object sender, EventArgs<ScreenInfo> e) {
			DoStopCommand();
		}

		void _Toolbar_CancelExecuted(object sender, EventArgs e) {
			DoCancelCommand();
		}

		void _Toolbar_StartExecuted(object sender, EventArgs<ScreenInfo> e) {
			DoStartCommand();
		}


		void _Toolbar_PauseExecuted(object sender, EventArgs e) {
			DoPauseCommand();
		}

		#endregion


		/// <summary>
		/// Null until InitializeCamera succeeds and reset to null if setup fails; StopGrabbing
		/// disposes it but leaves the reference set.
		/// </summary>
		WebCamRecorder _recorder;

		#region Methods




		/// <summary>
		/// Subscribes to frames and progress before Preview so that no early events are missed. It
		/// then reads audio availability and camera presence from the recorder and sizes the
		/// preview box and bitmap from the recorder's output size.
		/// </summary>
		void InitializeCamera() {
			try {
				_recorder = ServiceLocator.Current.GetInstance<WebCamRecorder>();
				_recorder.FrameReady += ProcessFrame;
				_recorder.Progress.ProgressChanged += TimeElapsed;

				_recorder.Preview();
				_Toolbar.IsAudioEnabled = _recorder.IsAudioAvailable;

				this.IsFailed = _recorder.CameraNotFound;

				CalculateCaptureBox();

				// Frames are written as whole Bgra32 rectangles at 96 dpi, so the bitmap must
				// match the recorder's output width and height.
				this.writeableBitmap = new WriteableBitmap(_recorder.OutputSize.Width, _recorder.OutputSize.Height, 96, 96, PixelFormats.Bgra32, null);
				this.ImageSource = this.writeableBitmap;

			}
			catch (Exception e) {
				// Unhooks and disposes a half-initialized recorder so it raises no further events,
				// and a retry through TryToReconnectCommand starts from scratch.
				if (_recorder != null) {
					_recorder.FrameReady -= ProcessFrame;
					_recorder.Progress.ProgressChanged -= TimeElapsed;
					_recorder.Dispose();
					_recorder = null;
				}
				this.IsFailed = true;
				_logger.Error(e);
			}


		}




		/// <summary>
		/// Scales the input to fit inside the destination while keeping its aspect ratio, using the
		/// smaller of the two ratios. An empty destination returns the input unchanged. Example:
		/// 1280x720 into 432x240 gives ratios 0.3375 and 0.3333, so the scale is 0.3333 and the
		/// result is 427x240.
		/// </summary>
		Size CalculateOutputSize(Size inputSize, Size desination) {
			if (desination.IsEmpty) {
				return inputSize;
			}
			var inputWidth = inputSize.Width;
			var inputHeight = inputSize.Height;

			double ratioWidth = (double)desination.Width / (double)inputWidth;
			double ratioHeight = (double)desination.Height / (double)inputHeight;
			double outputScale = Math.Min(ratioWidth, ratioHeight);

			// Convert.ToInt32 rounds to the nearest integer instead of truncating, so 426.67
			// becomes 427.
			var scaledImageWidth = Convert.ToInt32(inputWidth * outputScale);
			var scaledImageHeight = Convert.ToInt32(inputHeight * outputScale);
			return new Size(scaledImageWidth, scaledImageHeight);

		}



		/// <summary>
		/// Copies one frame into the preview bitmap from the origin using the frame's own width,
		/// height and stride. A null bitmap means grabbing has stopped, and the frame is dropped.
		/// </summary>
		void WriteToPreviewWindow(byte[] bytes, BitmapData data) {
			if (this.writeableBitmap == null) {
				return;
			}
			this.writeableBitmap.Lock();
			this.writeableBitmap.WritePixels(
				   new System.Windows.Int32Rect(0, 0, data.Width, data.Height),
				   bytes,
				   data.Stride,
				   0);
			this.writeableBitmap.Unlock();
		}

		/// <summary>
		/// The lock keeps frame writes from overlapping, and frames without pixel data are skipped.
		/// Any exception is caught here, so it does not propagate back into the recorder's
		/// FrameReady event.
		/// </summary>
		void ProcessFrame(object sender, EventArgs<CameraFrame2> e) {
			try {
				lock (frameLock) {
					if (e.Data == null || e.Data.Bytes == null) {
						return;
					}
					var frame = e.Data;
					WriteToPreviewWindow(frame.Bytes, frame.Data);

				}
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Invoked from the view's Loaded handler, which makes this the point where the camera is
		/// first opened.
		/// </summary>
		void DoViewIsReady() {
			InitializeCamera();
		}





		/// <summary>
		/// Applies the same aspect-preserving fit as CalculateOutputSize, with a fixed 800x600 box,
		/// and falls back to 800x600 when there is no recorder or no output size. Example: 1280x720
		/// gives ratios 0.625 and 0.833, so the scale is 0.625 and the box is 800x450.
		/// </summary>
		void CalculateCaptureBox() {
			if (_recorder == null || _recorder.OutputSize.Equals(Size.Empty)) {
				CaptureWidth = 800;
				CaptureHeight = 600;
				return;
			}

			int inputWidth = _recorder.OutputSize.Width;
			int inputHeight = _recorder.OutputSize.Height;

			double ratioWidth = (double)800 / (double)inputWidth;
			double ratioHeight = (double)600 / (double)inputHeight;
			double outputScale = Math.Min(ratioWidth, ratioHeight);

			var scaledImageWidth = Convert.ToInt32(inputWidth * outputScale);
			var scaledImageHeight = Convert.ToInt32(inputHeight * outputScale);


			this.CaptureWidth = scaledImageWidth;
			this.CaptureHeight = scaledImageHeight;

		}













		#endregion

		#region IModalWindow Members

		/// <summary>
		/// Frees the camera and the countdown timer before the base class closes the window.
		/// </summary>
		public override void OnCancel() {
			ReleaseResources();
			base.OnCancel();
		}

		protected override void OnComplete() {
			ReleaseResources();
			base.OnComplete();
			
			


		}




		#endregion

		/// <summary>
		/// The recorder is cancelled only if camera setup produced one; tracking and closing happen
		/// either way.
		/// </summary>
		void DoCancelCommand() {
			if (_recorder != null) {
				_recorder.Cancel();
			}

			_trackingService.WebcamRecordingCanceled(CampaignMedium.RecordingWindow_WebCam);
			OnCancel();
		}



		/// <summary>
		/// Shows each remaining countdown value with an ellipsis, for example "2...".
		/// </summary>
		void ScreenshotTimer_CountdownElapsed(object sender, int countdown) {
			this.CountdownCaption = String.Format("{0}...", countdown);
		}

		/// <summary>
		/// Send runs synchronously on the UI context, so the preview is captured and the upload
		/// started before grabbing stops. Closing is only posted and therefore runs afterwards. If
		/// encoding fails, the image is null and nothing is uploaded.
		/// </summary>
		void ScreenshotTimer_CountdownComplete(object sender, EventArgs e) {

			_syncContext.Send((p) => {

				var image = BitmapFromSource(ImageSource);
				if (image != null) {
					_creator.UploadImage(image, UploadSource.ScreenHotkeyImage);
				}
				StopGrabbing();

			}, Guid.NewGuid());

			_syncContext.Post((state) => {
				OnComplete();
			}, Guid.NewGuid());

			StopScreenShotTimer();
		}


		/// <summary>
		/// Tears down any running countdown first, so repeated starts do not stack handlers, and
		/// then counts down from 3.
		/// </summary>
		void InitializeScreenshotTimer() {
			StopScreenShotTimer();

			_screenshotTimer = new CountdownTimerService();
			this._screenshotTimer.CountdownComplete += ScreenshotTimer_CountdownComplete;
			this._screenshotTimer.CountdownElapsed += ScreenshotTimer_CountdownElapsed;
			this._screenshotTimer.Start(3);
		}



		/// <summary>
		/// Guards teardown of _screenshotTimer, which can be reached from countdown completion as
		/// well as from stop, cancel and dispose.
		/// </summary>
		object _timerLock = new object();

		void StopScreenShotTimer() {
			lock (_timerLock) {
				if (_screenshotTimer != null) {
					this._screenshotTimer.CountdownComplete -= ScreenshotTimer_CountdownComplete;
					this._screenshotTimer.CountdownElapsed -= ScreenshotTimer_CountdownElapsed;
					this._screenshotTimer.Stop();
					this._screenshotTimer.Dispose();
					this._screenshotTimer = null;
				}
			}
		}

		/// <summary>
		/// In screenshot mode, start only begins the countdown. Otherwise a paused recording is
		/// resumed, or a new one is started after the mode is saved. This is async void, so any
		/// failure, including a recorder that never initialized, is logged here.
		/// </summary>
		async void DoStartCommand() {

			try {
				if (Toolbar.RecordingMode == RecordingMode.Screenshot) {
					this.IsTakingScreenshot = true;
					InitializeScreenshotTimer();
					return;
				}
				if (_recorder.IsPaused) {
					_recorder.Resume();
					return;
				}

				await SaveRecordingMode(Toolbar.RecordingMode);

				_recorder.Start(Toolbar.IsAudioChecked);

				await _trackingService.WebcamRecordingStarted(CampaignMedium.RecordingWindow_WebCam, Toolbar.IsAudioChecked, Toolbar.VideoQuality, Toolbar.IsFullScreenChecked).ConfigureAwait(false);

			}
			catch (Exception e) {
				_logger.Error(e);
			}






		}

		void DoPauseCommand() {
			_recorder.Pause();
			

			_trackingService.WebcamRecordingPaused(CampaignMedium.RecordingWindow_WebCam);
		}

		/// <summary>
		/// Only GIF output is resized; Size.Empty tells CalculateOutputSize to keep the camera's
		/// size.
		/// </summary>
		private Size GetDestinationSize() {
			if (Toolbar.RecordingMode != RecordingMode.Gif) {
				return Size.Empty;
			}
			switch (_settings.WebCam.ResizeType)
			{
				case ResizeType.None: 
					return Size.Empty;
				case ResizeType.Small:
					return new Size(1280, 786);
				case ResizeType.Medium:
					return new Size(640, 360);
				case ResizeType.Large:
					return new Size(432, 240);
				default:
					return Size.Empty;
			}

		}

		/// <summary>
		/// In screenshot mode, stop closes the window only while a countdown is running and does
		/// nothing otherwise. For recordings, the code after ConfigureAwait(false) may resume off
		/// the UI thread, so FinishAndUpload is posted back through _syncContext.
		/// </summary>
		async void DoStopCommand() {

			if (Toolbar.RecordingMode == RecordingMode.Screenshot) {
				if (_screenshotTimer != null) {
					StopScreenShotTimer();
					OnComplete();
					return;
				}
				return;
			}
			else {
				await _trackingService.WebcamRecordingFinished(CampaignMedium.RecordingWindow_WebCam, Toolbar.IsAudioChecked, Toolbar.VideoQuality, Toolbar.Time).ConfigureAwait(false);
			}

			_syncContext.Post(async (sendState) => {
				try {
					await FinishAndUpload();
				}
				catch (Exception ex) {
					_logger.Error(ex);
					this.IsProcessing = false;
				}
			}, Guid.NewGuid());



		}

		/// <summary>
		/// OnComplete is only posted, so it runs after this method reaches its first await. By then
		/// the size has been read, Finish has produced the temp file, and grabbing has stopped.
		/// Always returns true unless an exception escapes.
		/// </summary>
		async Task<bool> FinishAndUpload() {

			_syncContext.Post((state) => {
				OnComplete();
			}, Guid.NewGuid());

			// Read before Finish and StopGrabbing, because StopGrabbing disposes the recorder.
			var inputSize = _recorder.OutputSize;
			var tempFile = _recorder.Finish();

			StopGrabbing();

			var builder = ServiceLocator.Current.GetInstance<MovieBuilder>();

			// The placeholder item appears in the data source during conversion, and its
			// CancelToken is handed to the builder so the conversion can be cancelled from that
			// item.
			var tempItem = await _dropCreator.ProcessFile("Processing webcam recording");
			_dataSource.AddItem(tempItem);


			
			this.IsProcessing = true;

			var output = String.Empty;
			// Only GIF and Video produce output; any other mode leaves output empty, so
			// File.Exists is false and the placeholder is removed.
			if (Toolbar.RecordingMode == RecordingMode.Gif) {
				var size = CalculateOutputSize(inputSize, GetDestinationSize());
				output = await builder.ToGif(tempFile, "Webcam recording", 10, inputSize.Width, inputSize.Height, tempItem.CancelToken, size.Width, size.Height);
			}
			else if (Toolbar.RecordingMode == RecordingMode.Video) {
				output = await builder.ToMp4(tempFile, "Webcam recording", 10, inputSize.Width, inputSize.Height, tempItem.CancelToken);
			}

			// The raw temp file is deleted once conversion has run, whether or not output was
			// produced.
			_storageManager.DeleteFile(tempFile);
			if (File.Exists(output)) {
				// Upload item

				var item = await _creator.UploadFile(tempItem.Data.Href, output, null, UploadSource.VideoRecordFile);
				// A non-null upload result leads to the converted file being moved to the
				// configured save path when that option is checked, or deleted otherwise.
				if (item != null) {

					if (_settings.SaveVideoRecordingPath.IsChecked) {
						_storageManager.MoveFile(output, _settings.SaveVideoRecordingPath.Data);
					}
					else {
						_storageManager.DeleteFile(output);
					}

				}

			}
			else {
				_dataSource.Remove((DropItem)tempItem);

			}

			this.IsProcessing = false;

			return await Task.FromResult(true);

		}




		#region Memory Management

		/// <summary>
		/// Nulling the bitmap makes WriteToPreviewWindow drop late frames, and unhooking before
		/// Dispose stops further frame and progress callbacks.
		/// </summary>
		void StopGrabbing() {
			if (this.writeableBitmap != null) {
				this.writeableBitmap = null;
			}

			if (this._recorder != null) {
				_recorder.FrameReady -= ProcessFrame;
				_recorder.Progress.ProgressChanged -= TimeElapsed;
				_recorder.Dispose();
			}
		}



		void ReleaseResources() {
			StopGrabbing();
			StopScreenShotTimer();
		}

		/// <summary>
		/// Encodes the preview as JPEG into memory and loads it as a System.Drawing image,
		/// returning null on failure. The stream stays open because Image.FromStream needs it for
		/// the image's lifetime.
		/// </summary>
		private System.Drawing.Image BitmapFromSource(BitmapSource bitmapsource) {
			try {

				MemoryStream ms = new MemoryStream();
				JpegBitmapEncoder encoder = new JpegBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bitmapsource));
				encoder.Save(ms);
				return System.Drawing.Image.FromStream(ms);
			}
			catch (Exception e) {
				_logger.Error(e);
			}
			return null;
		}

		#endregion

		#region IDisposable Support

		private bool disposedValue = false; // To detect redundant calls

		/// <summary>
		/// Resources are released only on an explicit Dispose; the finalizer path just marks the
		/// object as disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!disposedValue) {
				if (disposing) {
					ReleaseResources();
				}

				disposedValue = true;
			}
		}

		~SelfieViewModel() {
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			this.Dispose(false);
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose() {
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

	}

}

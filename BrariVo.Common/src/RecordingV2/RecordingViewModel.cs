/*
 * Runs one screen recording session. Init sets up the output folder, the audio output path and a
 * 250 ms progress timer, so it must run before Start. Start builds an image provider (with
 * optional mouse and keystroke overlays), a video writer and a recorder, optionally starts audio
 * capture, and then starts timing. Pause, Resume and StopRecording act on the recorder, the audio
 * capture and the timer together. Errors from the recorder and the audio capture are posted to the
 * captured synchronization context and go through OnErrorOccurred. A power suspend pauses a
 * running recording.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.RecordingCommon;

using Microsoft.Win32;

namespace BrariVo.Common.RecordingV2
{
	public class RecordingViewModel : RecordingViewModelBase, IDisposable, BrariVo.Common.RecordingCommon.IRecorder
	{
		// keystrokes and mouse click settings placeholders. These values are not adjustable by user and are set on the Init method.
		private int KeystrokesHistoryCount = 2;
		private int KeystrokesMaxLenght = 20;
		private int KeystrokesDuration = 2;
		private int KeystrokesXAlignment = 3;
		private int KeystrokesYAligment = 3;
		private float KeystrokesBorder = 3;
		private int KeystrokesFontSize = 25;
		private int KeystrokesCornerRadius = 5;
		private float MouseClickRadius = 46f;
		private float MouseClickBorder = 4f;

		private readonly Timing _timing = new Timing();
		/// <summary>
		/// Captured on the constructing thread, so error callbacks raised on recorder or audio
		/// threads are posted back to it before OnErrorOccurred runs.
		/// </summary>
		private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

		private TimeSpan _ts;
		private System.Timers.Timer _timer;
		private IRecorderOwner _owner;
		private VideoViewModel _videoViewModel;
		private IAudioRecorder _audioRecorder;
		private IRecorder _recorder;
		private IImageProvider _imgProvider;
		private IVideoFileWriter _videoEncoder;

		public ISettingsProvider Settings;

		/// <summary>
		/// Evaluated once per instance; mouse and keystroke overlays are only built when this
		/// assembly file exists.
		/// </summary>
		private bool MouseKeyHookAvailable { get; } = ServiceProvider.FileExists("Gma.System.MouseKeyHook.dll");

		/// <summary>
		/// Latch that makes OnErrorOccurred act only on the first error it receives.
		/// </summary>
		bool _errorOcurred;

		public event EventHandler<EventArgs<TimeSpan>> ProgressChanged;

		public string OutputPath { get; set; }

		public string FileName { get; set; }

		public string VideoExtension { get; set; }

		public string AudioExtension { get; set; }

		public Rectangle SelectedRegion { get; set; }

		public bool Fullscreen { get; set; }

		public bool IsGif { get; set; }

		public bool IncludeAudio { get; set; }

		public AudioSource AudioSource { get; set; }

		public bool CaptureMouse { get; set; }

		public bool UseHardwareAcceleration { get; set; }

		public bool EnableLog { get; set; }

		public string LogFile { get; set; }

		public TimeSpan TimeSpan
		{
			get { return _ts; }
			set
			{
				if (_ts == value)
					return;

				_ts = value;
			}
		}

		public RecordingStatus Status { get; set; }

		public string ScreenName { get; set; } = string.Empty;

		public uint FPS { get; set; } = 10;

		public uint Quality { get; set; } = 70;

		public RecordingViewModel(IRecorderOwner owner, ISettingsProvider settings)
		{
			_owner = owner;
			Settings = settings;

			// Audio goes through NAudioRecorder, even though a CSCore-based recorder exists
			// alongside this class.
			_audioRecorder = new NAudioRecorder();
			_videoViewModel = new VideoViewModel();

			// The subscription is to a static event and would keep this instance reachable, so
			// Dispose removes it.
			SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
		}

		public void Init()
		{
			// With a 250 ms tick, the whole-second progress value shown to subscribers lags by at
			// most a quarter second.
			_timer = new System.Timers.Timer(250);
			_timer.Elapsed += TimerOnElapsed;

			if (string.IsNullOrWhiteSpace(OutputPath))
				OutputPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "BrariVo\\");

			if (!Directory.Exists(OutputPath))
				Directory.CreateDirectory(OutputPath);

			// Uses the bare FileName, before Start replaces FileName with the path joined to
			// OutputPath.
			_audioRecorder.OutputFile = Path.Combine(OutputPath, FileName + AudioExtension);

			_videoViewModel.Init();
		}

		//refreshes TimeSpan property and calls ProgressChanged event subscribers
		private void TimerOnElapsed(object Sender, ElapsedEventArgs Args)
		{
			// The value is truncated to whole seconds; for example, 12.8 s elapsed is reported as
			// 00:00:12.
			TimeSpan = TimeSpan.FromSeconds((int)_timing.Elapsed.TotalSeconds);
			ProgressChanged?.Invoke(this, new EventArgs<TimeSpan>(TimeSpan));
		}

		public void Start()
		{
			try
			{
				_imgProvider = GetImageProvider();

				FileName = Path.Combine(OutputPath, FileName);

				_timer?.Stop();
				TimeSpan = TimeSpan.Zero;
				// GIF quality is raised to at least 50, and any quality is capped at 100. For
				// example, a GIF at 30 becomes 50, a non-GIF at 30 stays 30, and 120 becomes 100.
				int quality = IsGif && Convert.ToInt32(Quality) < 50 ? 50 : Convert.ToInt32(Quality) > 100 ? 100 : Convert.ToInt32(Quality);

				_videoEncoder = _videoViewModel.SelectedVideoWriter.GetVideoFileWriter(FileName + VideoExtension, Convert.ToInt32(FPS), quality, _imgProvider);

				// The recorder is created when none is active; StopRecording clears it, so the next
				// Start creates one with the new writer and provider.
				if (_recorder == null)
				{
					_recorder = new Recorder(_videoEncoder, _imgProvider, Convert.ToInt32(FPS));
					_recorder.ErrorOccured += (E) => { _syncContext.Post(d => OnErrorOccurred(E), null); };
				}

				if (IncludeAudio)
				{
					_audioRecorder.ErrorOccured += (E) => 
					{
						_syncContext.Post(d => OnErrorOccurred(E), null);
					};

					// The audio source is initialized and the recording flag is set right away,
					// before the video recorder starts.
					_audioRecorder.InitializeAudioSource(AudioSource);
					_audioRecorder.Start();
				}

				_recorder.Start();
				_timing?.Start();
				_timer?.Start();
				Status = RecordingStatus.Recording;
			}
			catch (Exception Ex)
			{
				throw Ex;
			}
		}


		private IImageProvider GetImageProvider()
		{
			// The identity transform is the default; GetImageProvider on the video source replaces
			// it through the out parameter.
			Func<Point, Point> transformPoint = point => point;
			IImageProvider imgProvider;

			try
			{				
				if (Fullscreen)
					_videoViewModel.SelectedVideoSource = new FullScreenItem() { UseHardwareAcceleration = UseHardwareAcceleration, ScreenName = ScreenName, SelectedScreenArea = SelectedRegion };
				else
					_videoViewModel.SelectedVideoSource = new RegionItem() { Selection = SelectedRegion };

				imgProvider = _videoViewModel.SelectedVideoSource?.GetImageProvider(CaptureMouse, out transformPoint);
			}
			//retry with fullscreen and disable hardware acceleration if not supported
			catch (NotSupportedException) when (UseHardwareAcceleration)
			{
				//disable hardware acceleration for future use
				Settings.EnableHardwareAcceleration = false;

				// This fallback only runs when hardware acceleration was requested. It always
				// records full screen, even if a region was chosen, and it also turns the setting
				// off for later sessions.
				_videoViewModel.SelectedVideoSource = new FullScreenItem() { UseHardwareAcceleration = false, ScreenName = ScreenName, SelectedScreenArea = SelectedRegion };
				imgProvider = _videoViewModel.SelectedVideoSource?.GetImageProvider(CaptureMouse, out transformPoint);
			}

			// If no provider is returned, no overlays or hooks are created and the caller receives
			// null.
			if (imgProvider == null)
				return null;

			var imgOverlays = new List<IOverlay>();

			if (MouseKeyHookAvailable)
			{
				if (Settings.RecordMouseClicks || Settings.RecordKeyboardStrokes)
				{
					var mhook = new MouseKeyHook();

					mhook.KeystrokesHistoryCount = KeystrokesHistoryCount;
					mhook.KeystokesMaxLenght = KeystrokesMaxLenght;
					mhook.KeystrokesDuration = KeystrokesDuration;

					// Alignment codes 1, 2 and 3 map to Start, Center and End; any other value
					// leaves the hook's default alignment. With the fixed values, keystrokes align
					// to the end on both axes.
					switch (KeystrokesXAlignment)
					{
						case 1:
							mhook.KeystrokesHorizontalAlignment = Alignment.Start;
							break;
						case 2:
							mhook.KeystrokesHorizontalAlignment = Alignment.Center;
							break;
						case 3:
							mhook.KeystrokesHorizontalAlignment = Alignment.End;
							break;
					}
					switch (KeystrokesYAligment)
					{
						case 1:
							mhook.KeystrokesVerticalAlignment = Alignment.Start;
							break;
						case 2:
							mhook.KeystrokesVerticalAlignment = Alignment.Center;
							break;
						case 3:
							mhook.KeystrokesVerticalAlignment = Alignment.End;
							break;
					}

					mhook.KeystrokesBorder = KeystrokesBorder;
					mhook.KeystrokesFontSize = KeystrokesFontSize;
					mhook.KeystrokesCornerRadius = KeystrokesCornerRadius;

					mhook.MouseClickRadius = MouseClickRadius;
					mhook.MouseClickBorder = MouseClickBorder;

					mhook.SetHooks(Settings.RecordMouseClicks, Settings.RecordKeyboardStrokes);

					imgOverlays.Add(mhook);
				}
			}

			// The transform is passed along so overlays such as click markers can map screen
			// points into the captured image.
			return new OverlayedImageProvider(imgProvider, transformPoint, imgOverlays.ToArray());
		}

		public void Pause()
		{
			try
			{
				if (IncludeAudio)
				{
					_audioRecorder.Pause();
				}

				// Pausing stops the same recorder instance, and Resume starts it again, so the
				// output continues in the same file.
				_recorder.Stop();
				_timer?.Stop();
				_timing?.Pause();
				Status = RecordingStatus.Paused;
			}
			catch (Exception E)
			{
				OnErrorOccurred(E);
			}
		}

		public void Resume()
		{
			try
			{
				if (IncludeAudio)
				{
					_audioRecorder.Resume();
				}

				_recorder.Start();
				_timing?.Start();
				_timer?.Start();
				Status = RecordingStatus.Recording;
			}
			catch (Exception E)
			{
				OnErrorOccurred(E);
			}
		}

		// this can throw an exception if the computer is hibernating, usually while it resumes; 
		// not catched options in the Save Recording method
		public async Task StopRecording()
		{
			// Set first, so a power-suspend event arriving during shutdown no longer sees
			// Recording and does not call Pause.
			Status = RecordingStatus.Stopped;

			if (IncludeAudio)
			{
				_audioRecorder.Stop();
			}

			// The local copy lets the background task dispose this recorder even though the field
			// is cleared afterwards.
			IRecorder recorder = _recorder;

			try
			{
				_recorder.Stop();
				// Disposal runs on a thread-pool task and is awaited, so the caller's thread is
				// not blocked while the recorder finishes.
				Task t = Task.Run(() =>
				{
					recorder.Dispose();
				});
				await t;
				_recorder = null;
				_timer.Elapsed -= TimerOnElapsed;
				_timer?.Stop();
				_timing.Stop();
			}
			catch (Exception E)
			{
				OnErrorOccurred(E);
			}
		}

		private void OnErrorOccurred(Exception e)
		{
			if (!_errorOcurred)
			{
				//stop audio capturing recording stop for background to be released
				if (IncludeAudio)
				{
					if (_audioRecorder != null)
						_audioRecorder.Stop();
				}

				_timer.Elapsed -= TimerOnElapsed;
				_timer?.Stop();
				_timing.Stop();
				Status = RecordingStatus.ErrorOcurred;
				// The owner receives the exception tagged as coming from inside the recording.
				_owner.NotifyAndHandleException(e, ErrorOrigin.InnerRecording);
				_errorOcurred = true;
			}
		}

		#region IDisposable

		public void Dispose()
		{
			SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;

			if (_timer != null)
			{
				_timer.Stop();
				_timer.Dispose();
			}

			if (_recorder != null)
			{
				_recorder.Stop();
				_recorder.Dispose();
			}

			if (_audioRecorder != null)
			{
				_audioRecorder.Stop();
				_audioRecorder.Dispose();
			}
		}

		#endregion

		private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			// Only an active recording is paused; sessions that are paused, stopped or in error
			// are left unchanged.
			if (e.Mode == PowerModes.Suspend && Status == RecordingStatus.Recording)
				Pause();
		}
	}
}

namespace BrariVo.UI.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Input;
	using AForge.Video.DirectShow;
	using BrariVo.Common;
	using BrariVo.Common.Configuration;
	using BrariVo.Common.Data;
	using BrariVo.Common.UserInterface.Tracking;
	using BrariVo.Common.WebCam;
	using BrariVo.UI.Controls;
	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.CommandWpf;

	/// <summary>
	/// State and commands of the recording toolbar. The toolbar only reports what the user does
	/// through its events; ScreenRecordingViewModel runs the recording and sets the state back.
	/// </summary>
	public class RecordingToolbarViewModel : ViewModelBase
	{
		private readonly ISettingsProvider _settings;

		public RecordingToolbarViewModel(ISettingsProvider settings)
		{
			_settings = settings;
			StartCommand = new RelayCommand<StartRecordingEventArgs>(e =>
			{
				IsPaused = false;
				StartExecuted?.Invoke(this, e);
			});
			PauseCommand = new RelayCommand<object>(m =>
			{
				IsPaused = true;
				PauseExecuted?.Invoke(this, new EventArgs<CampaignMedium>(m is CampaignMedium medium ? medium : CampaignMedium.Toolbar));
			});
			FinishCommand = new RelayCommand<object>(m =>
				FinishExecuted?.Invoke(this, new EventArgs<CampaignMedium>(m is CampaignMedium medium ? medium : CampaignMedium.Toolbar)));
			CancelCommand = new RelayCommand<object>(m => CancelExecuted?.Invoke(this, EventArgs.Empty));
			FullScreenCommand = new RelayCommand(() => IsFullScreenChecked = !IsFullScreenChecked);
			SelectAudioSourceCommand = new RelayCommand<AudioSource>(SelectAudioSource);
			SelectWebcamSourceCommand = new RelayCommand<ContextMenuItem>(w => WebcamSourceChanged?.Invoke(this, new EventArgs<ContextMenuItem>(w)));
		}

		#region Events

		public event EventHandler<StartRecordingEventArgs> StartExecuted;
		public event EventHandler<EventArgs<CampaignMedium>> PauseExecuted;
		public event EventHandler<EventArgs<CampaignMedium>> FinishExecuted;
		public event EventHandler<EventArgs> CancelExecuted;
		public event EventHandler<EventArgs> FullScreenModeChanged;
		public event EventHandler<EventArgs<AudioSource>> AudioSourceChanged;
		public event EventHandler<EventArgs<ContextMenuItem>> WebcamSourceChanged;
		public event EventHandler<EventArgs<bool>> WebcamOrientationChanged;
		public event EventHandler<EventArgs<int>> WebcamThumbSizeChanged;
		public event EventHandler<EventArgs<bool>> ShowWebCamChanged;
		public event EventHandler<EventArgs<bool>> ShowScreenChanged;

		#endregion

		#region Commands

		public ICommand StartCommand { get; }
		public ICommand PauseCommand { get; }
		public ICommand FinishCommand { get; }
		public ICommand CancelCommand { get; }
		public ICommand FullScreenCommand { get; }

		/// <summary>
		/// Run by the items of the audio and webcam source menus, with the source as parameter.
		/// </summary>
		public ICommand SelectAudioSourceCommand { get; }
		public ICommand SelectWebcamSourceCommand { get; }

		#endregion

		#region Properties

		private bool _isFullScreenChecked;
		public bool IsFullScreenChecked
		{
			get => _isFullScreenChecked;
			set
			{
				if (Set(ref _isFullScreenChecked, value))
				{
					RaisePropertyChanged(nameof(Mode));
					FullScreenModeChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public RecordingAreaMode Mode => IsFullScreenChecked ? RecordingAreaMode.Fullscreen : RecordingAreaMode.Area;

		private bool _isShowingWebcamChecked;
		public bool IsShowingWebcamChecked
		{
			get => _isShowingWebcamChecked;
			set
			{
				if (Set(ref _isShowingWebcamChecked, value))
					ShowWebCamChanged?.Invoke(this, new EventArgs<bool>(value));
			}
		}

		private bool _isShowingScreenChecked;
		public bool IsShowingScreenChecked
		{
			get => _isShowingScreenChecked;
			set
			{
				if (Set(ref _isShowingScreenChecked, value))
					ShowScreenChanged?.Invoke(this, new EventArgs<bool>(value));
			}
		}

		private RecordingMode _recordingMode;
		/// <summary>
		/// The settings' default VideoHd is taken as Video, the video mode a finished recording is
		/// processed in.
		/// </summary>
		public RecordingMode RecordingMode
		{
			get => _recordingMode;
			set
			{
				if (Set(ref _recordingMode, value == RecordingMode.VideoHd ? RecordingMode.Video : value))
				{
					RaisePropertyChanged(nameof(VideoQuality));
					RaisePropertyChanged(nameof(IsHdChecked));
					RaisePropertyChanged(nameof(IsGifChecked));
					RaisePropertyChanged(nameof(IsScreenshotChecked));
				}
			}
		}

		// The toolbar's format boxes: checking one picks its mode; unchecking keeps the mode.
		public bool IsHdChecked { get => RecordingMode == RecordingMode.Video; set { if (value) RecordingMode = RecordingMode.Video; } }
		public bool IsGifChecked { get => RecordingMode == RecordingMode.Gif; set { if (value) RecordingMode = RecordingMode.Gif; } }
		public bool IsScreenshotChecked { get => RecordingMode == RecordingMode.Screenshot; set { if (value) RecordingMode = RecordingMode.Screenshot; } }

		public VideoQuality VideoQuality => RecordingMode == RecordingMode.Gif ? VideoQuality.medium : VideoQuality.high;

		/// <summary>
		/// Read from the settings each time, so a change in the settings window applies to the
		/// next recording.
		/// </summary>
		public bool MinimizeSystembarRecordingFullScreen => _settings.MinimizeToTaskbarRecordingFullScreen;

		private bool _isRecording;
		public bool IsRecording { get => _isRecording; set => Set(ref _isRecording, value); }

		private bool _isPaused;
		public bool IsPaused { get => _isPaused; set => Set(ref _isPaused, value); }

		private bool _disablePauseForTimer;
		public bool DisablePauseForTimer { get => _disablePauseForTimer; set => Set(ref _disablePauseForTimer, value); }

		private bool _isStartVisible;
		public bool IsStartVisible { get => _isStartVisible; set => Set(ref _isStartVisible, value); }

		private bool _isFinishVisible;
		public bool IsFinishVisible { get => _isFinishVisible; set => Set(ref _isFinishVisible, value); }

		private bool _isAudioChecked;
		public bool IsAudioChecked { get => _isAudioChecked; set => Set(ref _isAudioChecked, value); }

		private bool _isAudioEnabled;
		public bool IsAudioEnabled { get => _isAudioEnabled; set => Set(ref _isAudioEnabled, value); }

		private bool _isAudioReady;
		public bool IsAudioReady { get => _isAudioReady; set => Set(ref _isAudioReady, value); }

		private int _audioVolume;
		public int AudioVolume { get => _audioVolume; set => Set(ref _audioVolume, value); }

		private bool _isOverlayIconVisible;
		public bool IsOverlayIconVisible { get => _isOverlayIconVisible; set => Set(ref _isOverlayIconVisible, value); }

		private bool _isMultiMunitorSystem;
		public bool IsMultiMunitorSystem { get => _isMultiMunitorSystem; set => Set(ref _isMultiMunitorSystem, value); }

		private bool _isWebCamSelectionVisible;
		public bool IsWebCamSelectionVisible { get => _isWebCamSelectionVisible; set => Set(ref _isWebCamSelectionVisible, value); }

		private bool _isPictureInPictureOnByDefault;
		public bool IsPictureInPictureOnByDefault { get => _isPictureInPictureOnByDefault; set => Set(ref _isPictureInPictureOnByDefault, value); }

		private TimeSpan _time;
		public TimeSpan Time { get => _time; set => Set(ref _time, value); }

		public TimeSpan GifRecordingLimit { get; set; }

		public TimeSpan HDRecordingLimit { get; set; }

		private string _defaultAudioSource;
		public string DefaultAudioSource { get => _defaultAudioSource; set => Set(ref _defaultAudioSource, value); }

		public List<AudioSource> AudioSources { get; private set; } = new List<AudioSource>();

		public List<ContextMenuItem> WebcamSources { get; private set; } = new List<ContextMenuItem>();

		#endregion

		#region Methods

		/// <summary>
		/// Takes the saved source when it is still present, else the first one, and reports it.
		/// </summary>
		public void SetAudioSources(List<AudioSource> sources, string defaultSource)
		{
			AudioSources = sources ?? new List<AudioSource>();
			var source = AudioSources.FirstOrDefault(s => s.DeviceName == defaultSource) ?? AudioSources.FirstOrDefault();
			if (source != null)
				SelectAudioSource(source);
		}

		private void SelectAudioSource(AudioSource source)
		{
			DefaultAudioSource = source.DeviceName;
			AudioSourceChanged?.Invoke(this, new EventArgs<AudioSource>(source));
		}

		/// <summary>
		/// Lists the webcams, reports the first one and turns the webcam on when picture in
		/// picture is on by default.
		/// </summary>
		public void SetWebcamSources()
		{
			WebcamSources = new FilterInfoCollection(FilterCategory.VideoInputDevice)
				.Select(d => new ContextMenuItem { ItemContent = d.Name, MonikerString = d.MonikerString })
				.ToList();
			IsWebCamSelectionVisible = WebcamSources.Count > 0;
			if (WebcamSources.Count > 0)
			{
				WebcamSourceChanged?.Invoke(this, new EventArgs<ContextMenuItem>(WebcamSources[0]));
				if (IsPictureInPictureOnByDefault)
					IsShowingWebcamChecked = true;
			}
		}

		#endregion
	}
}

/*
 * Runs one screen recording session, from choosing an area to uploading the result. The
 * constructor builds an area selector, an audio level monitor and a recording toolbar, and wires
 * their events to the handlers here. The selector reports a rectangle that becomes SelectedArea.
 * Start runs an optional countdown and then either configures a V2 or V3 recorder or captures a
 * single screenshot. Finish stops the recorder, builds an MP4 or GIF through MovieBuilder, uploads
 * it and cleans up the stream files. Recorder progress drives the toolbar clock and can end the
 * recording at a mode-dependent length limit, and timer and progress callbacks are marshalled onto
 * the SynchronizationContext captured at construction. The finish, cancel and error paths end in
 * OnComplete or OnCancel, both of which dispose the instance.
 */
namespace BrariVo.UI.ViewModels
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using BrariVo.Common;
    using BrariVo.Common.Communication;
    using BrariVo.Common.Configuration;
    using BrariVo.Common.Data;
    using BrariVo.Common.Environment;
    using BrariVo.Common.Model;
    using BrariVo.Common.RecordingCommon;
    using BrariVo.Common.RecordingV2;
    using BrariVo.Common.ViewModel;
    using BrariVo.Common.WebCam;
    using BrariVo.Data.Model;
    using BrariVo.UI.Controls;
    using ZalbeVo;
    using CommonServiceLocator;
    using GalaSoft.MvvmLight.CommandWpf;
    using Rectangle = System.Drawing.Rectangle;
    using BrariVo.Common.UserInterface;
    using BrariVo.Common.UserInterface.Tracking;

    #endregion

    /// <summary>
    /// Implements IRecorderOwner because the instance passes itself to AudioLevelViewModel and to
    /// the V2 recorder. IDisposable tears down the toolbar, recorder, keyboard hook and selector.
    /// </summary>
    public class ScreenRecordingViewModel : RecordingWindowBase, IRecorderOwner, IDisposable
    {

        #region atributos privados
        private IDropCreator _creator;
        private INotificationService _notify;
        private IScreenReader _screen;
        private IStorageManager _storageManager;
        private IDataSource _dataSource;
        private IWindowManager _windowManager;
        private IGlobalKeyboardListener _keyboard;
        /// <summary>
        /// Owns the selection overlay and the countdown display. It is created in
        /// InitializeSelector and released, then set to null, in CloseSelector.
        /// </summary>
        private AreaSelectorSwitcher _selector;
        private ITrackingService _tracking;
        /// <summary>
        /// Supplies the available audio sources and availability to the toolbar, and reports levels
        /// back through the AudioVolume property.
        /// </summary>
        private AudioLevelViewModel _audioMonitor;
        /// <summary>
        /// Stays null until the first Start press, when InitializeRecorder builds it. Dispose sets
        /// it back to null. Several paths cast it back to the concrete V2 or V3 type to stop or
        /// cancel it.
        /// </summary>
        private BrariVo.Common.RecordingCommon.IRecorder _recorder; //RecordingV3
        #endregion

        #region miembros publcos

        /// <summary>
        /// Target for the Send calls that move timer, progress and keyboard callbacks onto the
        /// thread that built the instance.
        /// </summary>
        public System.Threading.SynchronizationContext SynchronizationContext { get; set; }

        public RecordingToolbarViewModel Toolbar { get; set; }

        /// <summary>
        /// Hosts the toolbar window and the webcam picture-in-picture view. The SelectedArea setter
        /// writes to it, so it must exist before any area is assigned; InitializeToolbar creates it
        /// inside the constructor.
        /// </summary>
        public RecordingToolbarManager ToolbarManager { get; set; }

        #region Eventos públicos

        /// <summary>
        ///     evento de comienzo de grabación
        /// </summary>
        public event EventHandler<EventArgs> RecordingStarted;

        /// <summary>
        ///     evento de final de grabación
        /// </summary>
        public event EventHandler<EventArgs> RecordingStopped;

        /// <summary>
        ///     evento de finalización de selección de la zona a grabar
        /// </summary>
        public event EventHandler<Rect> AreaSelected;
        #endregion
        #endregion


        #region propiedades públicas

        #region SelectedArea

        private const string SelectedArea_Property = "SelectedArea";

        /// <summary>
        /// Holds the area that was current before the latest non-empty assignment.
        /// Toolbar_FullScreenExecuted restores it.
        /// </summary>
        private Rect _previousSelectedArea;

        private Rect _SelectedArea;

        /// <summary>
        ///     Sets and gets the SelectedArea property.
        ///     Changes to that property's value raise the property changed event.
        /// </summary>
        /// <value>
        ///     rectángulo de seleccion
        /// </value>
        public Rect SelectedArea
        {
            get => _SelectedArea;
            set
            {
                // Clearing the area with Rect.Empty leaves the remembered area alone. Only real
                // selections move the old value into _previousSelectedArea.
                if (!value.IsEmpty)
                    _previousSelectedArea = _SelectedArea;
                Set(SelectedArea_Property, ref _SelectedArea, value);
                // Pushes the stored value rather than the incoming one, so the toolbar manager
                // always mirrors the backing field.
                ToolbarManager.SelectedArea = _SelectedArea;
            }
        }
        #endregion

        #region IsRecording

        private const string IsRecording_Property = "IsRecording";

        private bool _IsRecording;

        /// <summary>
        ///     Sets and gets the IsRecording property.
        ///     Changes to that property's value raise the property changed event.
        /// </summary>
        /// <value>
        ///     true si se está grabando
        /// </value>
        public bool IsRecording
        {
            get => _IsRecording;
            set
            {
                // Set returns true only when the value actually changes, so the buttons are
                // refreshed once per transition. After Dispose, Toolbar is null and the refresh is
                // skipped.
                if (Set(IsRecording_Property, ref _IsRecording, value) && Toolbar != null)
                    RefreshButtonsVisibility(Toolbar);
            }
        }
        #endregion

        #region propiedades de grabación de audio

        private const string IsAudioReady_Property = "IsAudioReady";

        private bool _IsAudioReady;

        private const string AreaSelectedCommand_Property = "AreaSelectedCommand";

        private ICommand _AreaSelectedCommand;

        public ICommand AreaSelectedCommand
        {
            get => _AreaSelectedCommand;
            set => Set(AreaSelectedCommand_Property, ref _AreaSelectedCommand, value);
        }

        private const string ScreenRecordingViewOpenedTrackingCommand_Property = "ScreenRecordingViewOpenedTrackingCommand";

        private ICommand _ScreenRecordingViewOpenedTrackingCommand;

        public ICommand ScreenRecordingViewOpenedTrackingCommand
        {
            get => _ScreenRecordingViewOpenedTrackingCommand;
            set => Set(ScreenRecordingViewOpenedTrackingCommand_Property, ref _ScreenRecordingViewOpenedTrackingCommand, value);
        }
        /// <summary>
        ///     Sets and gets the IsAudioReady property.
        ///     Changes to that property's value raise the property changed event.
        /// </summary>
        /// <value>
        ///     true si se pueden capturar datos de volumen de audio
        /// </value>
        public bool IsAudioReady
        {
            get => _IsAudioReady;
            set
            {
                Set(IsAudioReady_Property, ref _IsAudioReady, value);
                // Toolbar must be non-null here. There is no guard like the ones in IsRecording
                // and AudioVolume.
                Toolbar.IsAudioReady = value;
            }
        }
        #region AudioVolume

        private const string AudioVolume_Property = "AudioVolume";

        private float _AudioVolume;

        /// <summary>
        ///     Sets and gets the AudioVolume property.
        ///     Changes to that property's value raise the property changed event.
        /// </summary>
        /// <value>
        ///     volumen de audio actual
        /// </value>
        public float AudioVolume
        {
            get => _AudioVolume;
            set
            {
                // The property-changed notification is raised before the filter below, so bindings
                // see every level even when the toolbar meter is not updated.
                Set(AudioVolume_Property, ref _AudioVolume, value);
                // The toolbar meter is only fed while a monitor exists and the audio switch is on.
                if (_audioMonitor != null && Toolbar != null && Toolbar.IsAudioChecked)
                {
                    // Maps a level in the 0..1 range to a meter step. Exactly 0 gives 0, exactly 1
                    // gives 18, and anything else goes through the logarithmic scale below.
                    if (AudioVolume == 0) //palo
                        Toolbar.AudioVolume = 0;
                    else if (AudioVolume == 1) //full
                        Toolbar.AudioVolume = 18;
                    else //logaritmica
                    {
                        double s = AudioVolume;
                        // Clamps to 1e-9 so that Log10 stays at or above -9 and the +9 shift below
                        // never goes negative.
                        if (s < 0.000000001)
                            s = 0.000000001;

                        // A level under the quietest level seen so far becomes the new floor and
                        // shows as step 2. The comparison uses the unclamped level, while the
                        // logarithm uses the clamped one.
                        if (AudioVolume < min)
                        {
                            min = AudioVolume;
                            Toolbar.AudioVolume = 2;
                        }
                        else
                        {
                            // Both logs are shifted into the 0..9 range, where 9 means full level.
                            // For example, min 0.001 gives minLog 6, and a level of 0.1 gives
                            // valueLog 8.
                            double minLog = Math.Log10(min) + 9;
                            double valueLog = Math.Log10(s) + 9;

                            // Spreads the span from the floor up to full level over 23 steps,
                            // offset by 3. With minLog 6, each step is (9-6)/23 ≈ 0.13. A valueLog
                            // of 8 then gives 3 + 2/0.13 ≈ 18.3, which is 18, and a valueLog of 7
                            // gives 10.
                            int ll = (int)(3 + (valueLog - minLog) / ((9 - minLog) / 23));
                            Toolbar.AudioVolume = ll < 0 ? 0 : ll;
                        }
                    }



                }
            }
        }

        /// <summary>
        /// Quietest level seen so far, starting at 1. In this class it is only ever lowered, in the
        /// AudioVolume setter, and never reset.
        /// </summary>
        double min = 1;

        #endregion
        #endregion

        #endregion


        #region constructor

        public ScreenRecordingViewModel(ILogger logger, IGlobalKeyboardListener keyboard,
            ISettingsProvider settingsProvider, ITrackingService tracking, ISessionManager sessionManager,
            IDropCreator creator, INotificationService notify, IScreenReader screen,
            IStorageManager storageManager, IDataSource dataSource, IWindowManager windowManager)
            : base(logger, settingsProvider, sessionManager)
        {

            _creator = creator; _notify = notify; _screen = screen; _storageManager = storageManager;
            _dataSource = dataSource;
            _windowManager = windowManager;
            _logger = logger; _keyboard = keyboard;
            _settings = settingsProvider;
            _tracking = tracking;
            // Captured from the thread that runs the constructor. Later Send calls marshal onto
            // it, so the instance should be built on the UI thread.
            SynchronizationContext = System.Threading.SynchronizationContext.Current;
            // Order matters. InitializeToolbar reads _audioMonitor for the audio sources and
            // availability, and RefreshButtonsVisibility needs both Toolbar and _audioMonitor.
            InitializeSelector(); InitializeAudioLevelMonitor(); InitializeToolbar();
            RefreshButtonsVisibility(Toolbar); InitializeCommands();
            // Shows the selection overlay as soon as the instance exists. Nothing is recorded
            // until the toolbar raises StartExecuted.
            _selector.Show();
            // Escape cancels the session before recording starts. Toolbar_StartExecuted removes
            // this handler once Start is pressed.
            _keyboard.KeyDown += _keyboard_KeyDown;
        }
        #endregion

        #region funciones privadas
        #region inicializadores

        #region seleccion de area de grabación

        /// <summary>
        /// Resource keys for the selector's empty-state and static content. The selector receives
        /// them through Initialize.
        /// </summary>
        protected CWorkingContext _context;
        private void InitializeSelector()
        {
            
            _context=new CWorkingContext()
            {
                EmptyState_Key= "ScreenRecording_EmptyState",
                StaticContent_Key= "ScreenShot_StaticContent"
            };

            // Resolved from the service locator. Each handler attached below is detached again in
            // CloseSelector.
            _selector = CommonServiceLocator.ServiceLocator.Current.GetInstance<AreaSelectorSwitcher>();
            _selector.Initialize(_context);
            _selector.AreaSelected += _selector_AreaSelected;
            _selector.AreaSelectionStarted += _selector_AreaSelectionStarted;
            _selector.SelectorChanged += _selector_SelectorChanged;
        }
        private void CloseSelector()
        {
            // Null once the selector has been released, which makes repeated calls from Dispose
            // and other paths no-ops.
            if (_selector != null)
            {
                // Closes a countdown still running, for example when cancelled mid-count, before
                // the selector itself stops.
                if (_selector.ShowingCountdown)
                    _selector.CloseCountdown();
                _selector.StopListening();
                _selector.Selector.Close();
                _selector.AreaSelected -= _selector_AreaSelected;
                _selector.AreaSelectionStarted -= _selector_AreaSelectionStarted;
                _selector.SelectorChanged -= _selector_SelectorChanged;
                _selector.Dispose();
                // Setting the field to null marks the selector as released for the guard above and
                // for later calls.
                _selector = null;
            }             
        }
        private void _selector_AreaSelected(object sender, Rect e)
        {
            // The toolbar and AreaSelected subscribers get the raw rectangle. Only SelectedArea
            // gets the even-sized version computed below.
            ToolbarManager.Show(e);
            AreaSelected?.Invoke(this, e);

            // Casting truncates the fractions, so 801.7 becomes 801. An odd result is then lowered
            // by one, so 801x601 is stored as 800x600.
            var width = (int)e.Width;
            var height = (int)e.Height;

            //neccessary for codecs
            if (width % 2 == 1)
                width = width - 1;
            // A negative size fails the odd test, because -3 % 2 is -1 in C#, and is clamped to 0
            // here instead.
            if (width < 0) width = 0;

            if (height % 2 == 1)
                height = height - 1;
            if (height < 0) height = 0;

            // Non-empty, so the setter also moves the prior area into _previousSelectedArea.
            SelectedArea = new Rect(e.X, e.Y, width, height);
        }

        private void _selector_AreaSelectionStarted(object sender, System.Windows.Point e)
        {
            // Hides the toolbar while a new area is being dragged. AreaSelected shows it again.
            ToolbarManager.Hide();
        }
        private void _selector_SelectorChanged(object sender, AreaSelectorBase e)
        {
            // Switching selector kind drops the current area. Because the value is empty,
            // _previousSelectedArea is kept.
            SelectedArea = Rect.Empty;
            ToolbarManager.Close(false);
            Toolbar.IsFullScreenChecked = false;
        }
        #endregion

        #region iniciar grabador de audio

        private void InitializeAudioLevelMonitor()
        {
            _audioMonitor = new AudioLevelViewModel(this, _logger);
        }
        #endregion
        #region iniciar paletas de botones    

        private void InitializeToolbar()
        {
            // Each handler attached below is detached in Dispose. Add new subscriptions in both
            // places.
            Toolbar = ServiceLocator.Current.GetInstance<RecordingToolbarViewModel>();
            Toolbar.FullScreenModeChanged += Toolbar_FullScreenExecuted;
            Toolbar.AudioSourceChanged += Toolbar_AudioSourceChanged;
            Toolbar.WebcamSourceChanged += Toolbar_WebcamSourceChanged;
            Toolbar.WebcamOrientationChanged += Toolbar_WebcamOrientationChanged;
            Toolbar.WebcamThumbSizeChanged += Toolbar_WebcamThumbSizeChanged;
            Toolbar.ShowWebCamChanged += Toolbar_ShowWebCamChanged;
            Toolbar.ShowScreenChanged += Toolbar_ShowScreenChanged;
            Toolbar.StartExecuted += Toolbar_StartExecuted;
            Toolbar.PauseExecuted += Toolbar_PauseExecuted;
            Toolbar.FinishExecuted += Toolbar_FinishExecuted;
            Toolbar.CancelExecuted += Toolbar_CancelExecuted;

            // A mode without a limit is passed to the toolbar as a zero TimeSpan.
            Toolbar.GifRecordingLimit = GetVideoLengthLimit(RecordingMode.Gif) ?? new TimeSpan();
            Toolbar.HDRecordingLimit = GetVideoLengthLimit(RecordingMode.Video) ?? new TimeSpan();

            Toolbar.SetAudioSources(_audioMonitor.AvailableAudioSources, _settings.DefaultAudioSource);
            Toolbar.RecordingMode = _settings.LastSelectedRecordingMode;
            Toolbar.IsPictureInPictureOnByDefault = _settings.PictureInPictureOn;
            // The microphone switch starts on only in Video mode, when a capture source exists and
            // the saved preference asks for it.
            if (Toolbar.RecordingMode == RecordingMode.Video && _audioMonitor.IsAudioAvailable &&
                _settings.SwitchMicrophoneOn)
                Toolbar.IsAudioChecked = true;

            // Created before SetWebcamSources. Any WebcamSourceChanged raised from that call
            // reaches a handler that writes ToolbarManager.WebCamViewModel.
            ToolbarManager = new RecordingToolbarManager()
            {
                ViewModel = Toolbar
            };
            // When the first WebcamSourceChanged arrives, Toolbar_WebcamSourceChanged only sets
            // webcamInitialized, so that first selection is not tracked.
            Toolbar.SetWebcamSources();
            // Writes the toolbar directly, so this instance's IsAudioReady property keeps its
            // default.
            Toolbar.IsAudioReady = true;
            Toolbar.AudioVolume = 0;
        }

        #endregion
        private void InitializeCommands()
        {
            // Bound commands. Setting the area through this command stores the rectangle as given,
            // without the even-size rounding done for selector events.
            AreaSelectedCommand = new RelayCommand<Rect>(DoAreaSelectedCommand);
            ScreenRecordingViewOpenedTrackingCommand = new RelayCommand<CampaignMedium>(DoScreenRecordingViewOpenedTracking);
        }



        #endregion

        #region respuestas a eventos de la interfaz

        private void Toolbar_FullScreenExecuted(object sender, EventArgs e)
        {
            // Only the drag-and-drop selector has an overlay. Fullscreen hides it; returning to
            // area mode shows it again with an empty selection.
            if (_selector.Selector is DragAndDropAreaSelector)
            {
                if (Toolbar.Mode == RecordingAreaMode.Fullscreen)
                    (_selector.Selector as DragAndDropAreaSelector).HideOverlay();
                else
                {
                    (_selector.Selector as DragAndDropAreaSelector).ShowOverlay();
                    (_selector.Selector as DragAndDropAreaSelector).Select(Rect.Empty);
                }
            }

            // After switching, the drag-and-drop case shows the toolbar at the remembered area and
            // makes that area current again.
            ToolbarManager.Switch(Toolbar.IsFullScreenChecked);
            if (_selector.Selector is DragAndDropAreaSelector && Toolbar.Mode == RecordingAreaMode.Fullscreen)
            {
                ToolbarManager.Show(_previousSelectedArea);
                SelectedArea = _previousSelectedArea;
            }
        }

        private void Toolbar_AudioSourceChanged(object sender, EventArgs<AudioSource> e)
        {
            _audioMonitor.SwitchAudioSource(e.Data);
        }

        #endregion

        #region mecanismo pic in pic

        public void InitWebcamMode(bool maximizeWebcam)
        {
            // Pressing Start, Finish or Cancel is not needed here. This public entry turns
            // picture-in-picture on, and with maximizeWebcam also the full-frame webcam view.
            // Without a webcam it only shows a message.
            if (Toolbar.IsWebCamSelectionVisible)
            {
                Toolbar.IsShowingWebcamChecked = true;
                if (maximizeWebcam)
                    Toolbar.IsShowingScreenChecked = true;
            }
            else
            {
                MessageBox.Show("No webcam detected :(", "Screen Recording", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private bool webcamInitialized;

        private void Toolbar_WebcamSourceChanged(object sender, EventArgs<ContextMenuItem> e)
        {
            // The first source change comes from toolbar setup and is not tracked. Later ones are
            // tracked. The moniker is applied in both cases.
            if (webcamInitialized)
                _tracking.PipWebcamSelected(CampaignMedium.Toolbar, e.Data.ItemContent);
            else
                webcamInitialized = true;
            ToolbarManager.WebCamViewModel.WebCamMoniker = e.Data.MonikerString;
        }

        private void Toolbar_WebcamOrientationChanged(object sender, EventArgs<bool> e)
        {
            _tracking.PipImageOrientationhChanged(CampaignMedium.Toolbar, e.Data);
            ToolbarManager.WebCamViewModel.RotateImage = e.Data;
        }

        private void Toolbar_WebcamThumbSizeChanged(object sender, EventArgs<int> e)
        {
            // Each thumbnail step adds 50 pixels to a 100-pixel base: step 0 gives 100 and step 2
            // gives 200. Width, height and corner radius all take that value, which leaves the
            // thumbnail unmaximized.
            double size = 100 + e.Data * 50;
            _tracking.PipWebcamSizeChanged(CampaignMedium.Toolbar, (int)size);
            ToolbarManager.Webcam.ModifyThumbSizeWithAnimation(size);
            ToolbarManager.WebCamViewModel.WebCamWidth = size;
            ToolbarManager.WebCamViewModel.WebCamHeight = size;
            ToolbarManager.WebCamViewModel.WebCamRadius = size;
            ToolbarManager.WebCamViewModel.IsMaximized = false;
        }

        private bool pipUsed;

        private async void Toolbar_ShowWebCamChanged(object sender, EventArgs<bool> e)
        {
            try
            {
                // Records that the webcam was shown during the recording. StartRecording also
                // seeds pipUsed from the state at start.
                if (IsRecording && e.Data)
                    pipUsed = true;
                // Tracking is awaited before any visual change. The method is async void, so the
                // catch below is the only place its exceptions end up.
                await _tracking.PipShowWebcamChanged(CampaignMedium.Toolbar, e.Data);
                if (e.Data)
                {
                    // On show, the view becomes visible and is laid out first, so the fade-in runs
                    // on a visible control after the 500 ms wait.
                    ToolbarManager.WebCamViewModel.IsShowing = e.Data;
                    ToolbarManager.Webcam.UpdateLayout();
                    await PutTaskDelay(500);
                    ToolbarManager.Webcam.FadeInWebCam();
                }
                else
                {
                    // On hide, the fade runs first and IsShowing is cleared only after 600 ms, so
                    // the view is not removed mid-fade.
                    ToolbarManager.Webcam.FadeOutWebCam();
                    await PutTaskDelay(600);
                    ToolbarManager.WebCamViewModel.IsShowing = e.Data;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void Toolbar_ShowScreenChanged(object sender, EventArgs<bool> e)
        {
            _tracking.PipShowWebcamFullscreenChanged(CampaignMedium.Toolbar, e.Data);
            ToolbarManager.WebCamViewModel.IsMaximized = e.Data;
            if (e.Data)
                ToolbarManager.Webcam.ChangeToFullScreenMode();
            else
                ToolbarManager.Webcam.ChangeToThumbnailMode();
        }

        #endregion

        #region respuestas a eventos de acciones (StartStopClicked,cancel,...)
        #region START CLICKED

        private void Toolbar_StartExecuted(object sender, StartRecordingEventArgs e)
        {
            // The first press sets the recording up. While IsRecording is true, the press goes
            // straight to StartRecording, whose paused branch resumes the recorder.
            if (!IsRecording)
            {
                // From here on, Escape no longer cancels; the toolbar's Cancel does.
                _keyboard.KeyDown -= _keyboard_KeyDown;

                // Stops the selector from reacting to input and fixes the selected area in place.
                // A new recorder is made for this press.
                _selector.StopListening(); _selector.Selector.Freeze();
                InitializeRecorder();
                _args = e;
                if (_settings.EnableRecordingCountdown)
                {
                    // During the countdown the toolbar shows a non-recording state with pause
                    // disabled. _timer_Elapsed restores pause when the count ends.
                    Toolbar.IsRecording = false;
                    Toolbar.DisablePauseForTimer = true;
                    SetTimer(e);
                    // Ticks once per second. System.Timers.Timer raises Elapsed on a thread-pool
                    // thread, hence the Send calls in the handler.
                    _timer = new System.Timers.Timer(1000);
                    _timer.Elapsed += _timer_Elapsed;
                    _timer.Start();
                }
                else
                    StartRecording(e);
            }
            else
                StartRecording(e);
        }

        private void SetTimer(StartRecordingEventArgs e)
        {
            // The overlay covers the whole screen in fullscreen mode and the selected area
            // otherwise.
            _count = _settings.CountdownTimer;
            if (Toolbar.Mode == RecordingAreaMode.Fullscreen)
            {
                _selector.InitializeTimer(e.ScreenInfo.Screen.Bounds.Left, e.ScreenInfo.Screen.Bounds.Top,
                    e.ScreenInfo.Screen.Bounds.Width, e.ScreenInfo.Screen.Bounds.Height);
            }
            else
            {
                _selector.InitializeTimer((int)SelectedArea.Left, (int)SelectedArea.Top,
                    (int)SelectedArea.Width, (int)SelectedArea.Height);
            }

            // The first number appears immediately and the count is then lowered. With
            // CountdownTimer 3, the display shows 3 now, 2 and 1 on the next two ticks, and
            // recording starts on the third tick, about 3 s later.
            _selector.UpdateCountdown(_count.ToString());

            _count--;
        }
        private System.Timers.Timer _timer;
        private StartRecordingEventArgs _args;
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // _count is only lowered after Send returns, so the UI always shows the value that was
            // current when the tick began.
            if (_count > 0)
            {
                // Send blocks the timer thread until the UI context has updated the countdown
                // text.
                SynchronizationContext.Send(s =>
                {
                    _selector.UpdateCountdown(_count.ToString());
                }, null);
                _count--;
            }
            else
            {
                // Stops the timer and detaches the handler before starting the recording, so no
                // further tick can start it twice.
                _timer.Stop();
                _timer.Close();
                _timer.Elapsed -= _timer_Elapsed;
                // The recording starts on the captured context with the arguments saved by
                // Toolbar_StartExecuted.
                SynchronizationContext.Send(s =>
                 {
                     _selector.CloseCountdown();
                     Toolbar.DisablePauseForTimer = false;
                     StartRecording(_args);
                 }, null);
            }
        }
        private void InitializeRecorder()
        {
            // FinishAndUpload and CancelAndClean cast back to the concrete type chosen here. V3 calls
            // into the native DXRecorder.dll, so it is made only when that file stands beside the exe.
            if (_settings.UseNewRecordingMethod && ServiceProvider.FileExists("DXRecorder.dll"))
                _recorder = new BrariVo.Common.RecordingV3.RecordingViewModel();
            else
                _recorder = new BrariVo.Common.RecordingV2.RecordingViewModel(this, _settings);
            // Detached in Dispose. The handler drives the toolbar clock and the length limit.
            _recorder.ProgressChanged += Progress_ProgressChanged;
        }
        private async void StartRecording(StartRecordingEventArgs e)
        {
            try
            {
                // Only a fresh fullscreen start closes the selector window. A resume leaves it as
                // it is.
                if (_recorder.Status != RecordingStatus.Paused && Toolbar.Mode == RecordingAreaMode.Fullscreen && _selector.Selector != null)
                {
                    _selector.Selector.Close();
                }
                // A paused recorder is resumed with its existing settings instead of being
                // configured again.
                if (_recorder.Status == RecordingStatus.Paused)
                {
                    await _tracking.ScreenRecordingResumed(e.Medium);
                    _recorder.Resume();
                }
                else
                {               
                    // Fullscreen records the bounds of the chosen screen, replacing any dragged
                    // area.
                    if (Toolbar.Mode == RecordingAreaMode.Fullscreen)
                        SelectedArea = new Rect(e.ScreenInfo.Screen.Bounds.X, e.ScreenInfo.Screen.Bounds.Y,
                            e.ScreenInfo.Screen.Bounds.Width, e.ScreenInfo.Screen.Bounds.Height);

                    // Screenshot mode never starts the recorder. It saves the area and raises
                    // RecordingStopped directly.
                    if (Toolbar.RecordingMode == RecordingMode.Screenshot)
                    {
                        await _tracking.ScreenshotStarted(e.Medium, ScreenshotStartedType.ShortcutFromToolbar);
                        _settings.LastSelectedRecordingArea = SelectedArea;
                        await _settings.SaveAsync();
                        RecordingStopped?.Invoke(this, EventArgs.Empty);
                        // OnComplete disposes the instance, so the toolbar and selector are closed
                        // before the capture. TakeScreenshot only uses _screen, _creator and
                        // SelectedArea, none of which Dispose clears.
                        OnComplete();
                        await TakeScreenshot();
                    }
                    else
                    {                  
                        await _tracking.ScreenRecordingStarted(e.Medium, Toolbar.IsAudioChecked, Toolbar.VideoQuality,
                            Toolbar.IsFullScreenChecked, _settings.EnableHardwareAcceleration, _settings.RecordingQuality * 10,
                            _settings.RecordingFPS, _settings.RecordMouseCursor, _settings.RecordMouseClicks,
                            _settings.RecordKeyboardStrokes, _settings.EnableRecordingCountdown);
                        // Starts from the current webcam state. Toolbar_ShowWebCamChanged can
                        // later set it to true mid-recording.
                        pipUsed = ToolbarManager.WebCamViewModel.IsShowing;
                        // With a limit, the toolbar clock starts at the limit and
                        // Progress_ProgressChanged counts it down.
                        var recordingLimit = GetVideoLengthLimit(Toolbar.RecordingMode);
                        if (recordingLimit != null)
                            Toolbar.Time = recordingLimit.Value;
                                   
                        _recorder.ScreenName = e.ScreenInfo.Screen.DeviceName;
                        _recorder.OutputPath = _storageManager.GetTempVideoDirectory();
                        // A GUID without hyphens, 32 hex characters, used as the shared base name
                        // of the video and audio stream files.
                        _recorder.FileName = Guid.NewGuid().ToString().Replace("-", string.Empty);
                        _recorder.VideoExtension = ".m4v";
                        _recorder.AudioExtension = ".wav";
                        // The truncating casts keep the even width and height stored by
                        // _selector_AreaSelected.
                        _recorder.SelectedRegion = new Rectangle((int)SelectedArea.X, (int)SelectedArea.Y,
                            (int)SelectedArea.Width, (int)SelectedArea.Height);
                        _recorder.Fullscreen = Toolbar.Mode == RecordingAreaMode.Fullscreen;
                        _recorder.IsGif = Toolbar.RecordingMode == RecordingMode.Gif;
                        _recorder.FPS = Convert.ToUInt32(_settings.RecordingFPS);
                        // The quality setting is scaled by ten, so 7 becomes 70. A negative FPS or
                        // quality makes Convert.ToUInt32 throw, which goes to the catch below.
                        _recorder.Quality = Convert.ToUInt32(_settings.RecordingQuality * 10);
                        _recorder.AudioSource = _audioMonitor.AudioSource;
                        // Audio is recorded only when the switch is on and a source is available.
                        // FinishAndUpload and CancelAndClean rely on this flag to find the audio
                        // stream.
                        _recorder.IncludeAudio = Toolbar.IsAudioChecked && _audioMonitor.IsAudioAvailable;
                        _recorder.CaptureMouse = _settings.RecordMouseCursor;
                        _recorder.UseHardwareAcceleration = _settings.EnableHardwareAcceleration;
                        _recorder.EnableLog = true;
                        // A log file unique to this start, under LocalApplicationData.
                        // NotifyAndHandleException attaches its text to any error report.
                        _logfile = Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrariVo",
                                "Log", $"video{DateTime.Now.Ticks}.log");
                        _recorder.LogFile = _logfile;
                        // Init comes before Start, and every property above is set before Init.
                        _recorder.Init();
                        _recorder.Start();
                        // Flips the toolbar buttons through RefreshButtonsVisibility, then saves
                        // the choices and raises RecordingStarted.
                        IsRecording = true;
                        await OnRecordingStarted();
                    }
                }
            }
            catch (Exception ex)
            {
                NotifyAndHandleException(ex, ErrorOrigin.Start);
            }
        }

        private string _logfile;
        private int _count;
        private async Task OnRecordingStarted()
        {
            // Stores the current mode, audio source, mic switch and area, so that
            // InitializeToolbar picks them up next time.
            _settings.LastSelectedRecordingMode = Toolbar.RecordingMode;
            _settings.DefaultRecordingMode = Toolbar.RecordingMode;
            _settings.DefaultAudioSource = Toolbar.DefaultAudioSource;
            _settings.SwitchMicrophoneOn = Toolbar.IsAudioChecked;
            _settings.LastSelectedRecordingArea = SelectedArea;
            await _settings.SaveAsync();
            // Raised only after the settings have been saved.
            RecordingStarted?.Invoke(this, EventArgs.Empty);
        }

        private async Task TakeScreenshot()
        {
            // Captures the stored SelectedArea without the cursor, then uploads the image as a
            // screenshot.
            var image =
                await _screen.CopyFromScreenAsync(SelectedArea.X, SelectedArea.Y, SelectedArea.Width, SelectedArea.Height, includeCursor: false);
            await _creator.UploadImage(image, BrariVo.Data.Model.UploadSource.ScreenShot);
        }

        #endregion

        #region PAUSE

        private void Toolbar_PauseExecuted(object sender, EventArgs<CampaignMedium> e)
        {
            try
            {
                // Pause failures go to NotifyAndHandleException, which cancels and disposes the
                // session.
                _tracking.ScreenRecordingPaused(e.Data);
                _recorder.Pause();
            }
            catch (Exception ex)
            {
                NotifyAndHandleException(ex, ErrorOrigin.Pause);
            }
        }

        #endregion

        #region FINISH

        private async void Toolbar_FinishExecuted(object sender, EventArgs<CampaignMedium> e)
        {
            try
            {
                // Tracking comes first. A tracking failure lands in the catch and skips
                // FinishAndUpload, leaving the session open.
                await _tracking.ScreenRecordingFinished(e.Data, Toolbar.IsAudioChecked, Toolbar.VideoQuality,
                        Toolbar.IsFullScreenChecked, _recorder.TimeSpan,
                        _settings.EnableHardwareAcceleration, _settings.RecordingQuality * 10,
                        _settings.RecordingFPS, _settings.RecordMouseCursor, _settings.RecordMouseClicks,
                        _settings.RecordKeyboardStrokes, _settings.EnableRecordingCountdown, pipUsed);
                // Toolbar.IsRecording is false during the countdown and after a finish has begun,
                // so a press at those times only tracks.
                if (Toolbar.IsRecording)
                    await FinishAndUpload();

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private async void FinishTriggeredByTimeLimit()
        {
            try
            {
                // Same as a toolbar Finish but tagged as hitting the length limit. The reported
                // quality is derived from the mode: medium for GIF and high otherwise.
                await _tracking.ScreenRecordingFinished(CampaignMedium.LockedFreeFeature, Toolbar.IsAudioChecked,
                            Toolbar.RecordingMode == RecordingMode.Gif ? VideoQuality.medium : VideoQuality.high,
                            Toolbar.IsFullScreenChecked,
                            _recorder.TimeSpan, _settings.EnableHardwareAcceleration,
                            _settings.RecordingQuality * 10, _settings.RecordingFPS, _settings.RecordMouseCursor,
                            _settings.RecordMouseClicks, _settings.RecordKeyboardStrokes,
                            _settings.EnableRecordingCountdown, pipUsed);
                if (Toolbar.IsRecording)
                    await FinishAndUpload();

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        ///     Finalización de grabación
        /// </summary>
        private async Task FinishAndUpload()
        {
            // Cleared first, so a second Finish press or a limit hit sees a non-recording toolbar
            // and does nothing.
            Toolbar.IsRecording = false;
            RecordingStopped?.Invoke(this, EventArgs.Empty);
            try
            {
                // Follows the recorder InitializeRecorder made, not the setting.
                bool newMethod = _recorder is BrariVo.Common.RecordingV3.RecordingViewModel;
                if (newMethod)
                    (_recorder as BrariVo.Common.RecordingV3.RecordingViewModel).StopRecording();
                else
                    await (_recorder as BrariVo.Common.RecordingV2.RecordingViewModel).StopRecording();
                // Copies recorder and toolbar values into locals, because OnComplete below
                // disposes the instance and sets _recorder and Toolbar to null.
                bool _fullscreen = _recorder.Fullscreen;
                bool _includeAudio = _recorder.IncludeAudio;
                string _videoStreamFile = Path.Combine(_recorder.OutputPath, _recorder.FileName + _recorder.VideoExtension);
                string _audioStreamFile = Path.Combine(_recorder.OutputPath, _recorder.FileName + _recorder.AudioExtension);
                var _mode = Toolbar.RecordingMode;
                var _fps = _settings.RecordingFPS;

                // From here on, _recorder and Toolbar are null. Only the locals, _args, _settings,
                // SelectedArea and the services stay usable.
                OnComplete();
                // The 700 ms pause comes between closing the recording UI and processing the file.
                await PutTaskDelay(700);


                // Creates the placeholder item shown while processing and uploading. Its cancel
                // token and progress are passed to the builder.
                var item = await _creator.ProcessFile("Processing screen recording");
                var s = item;

                _dataSource.AddItem(item);
                _notify.Uploading();
                // GIF encoding reports progress through this object into the item's Progress.
                var progress = new Progress<int>(v => { s.Progress = v; });

                var builder = ServiceLocator.Current.GetInstance<MovieBuilder>();

                string _outputFile = string.Empty;

                // Orientation is forced to 0 before it is handed to the builder.
                _args.ScreenInfo.Orientation = 0;
                switch (_mode)
                {
                    case RecordingMode.Video:
                        // The V3 recorder's output is registered as is. V2 streams are muxed into
                        // MP4, with the audio stream and ForceAudioSync only when audio was
                        // recorded.
                        if (newMethod)
                            _outputFile = await builder.SetDropFileName(_videoStreamFile);
                        else if (_includeAudio)
                            _outputFile = await builder.ToMp4(_videoStreamFile, _audioStreamFile, _args.ScreenInfo.Orientation,
                                _args.ScreenInfo.DpiX, (int)SelectedArea.Width, (int)SelectedArea.Height, _settings.ForceAudioSync,s.CancelToken);
                        else
                            _outputFile = await builder.ToMp4(_videoStreamFile, null, _args.ScreenInfo.Orientation,
                                _args.ScreenInfo.DpiX, (int)SelectedArea.Width, (int)SelectedArea.Height,false,s.CancelToken);
                        break;
                    // GIF is built from the video stream alone. The audio stream is never used in
                    // this mode.
                    case RecordingMode.Gif:
                        _outputFile =
                            await builder.ToGif(_settings.HighQualityGif, _videoStreamFile, "Screen Recording", _fps,
                                (int)SelectedArea.Width, (int)SelectedArea.Height, item,progress, _args.ScreenInfo.Orientation,
                                _args.ScreenInfo.DpiX, _fullscreen);
                        break;
                }

                // An empty output means the build failed or was cancelled. Any mode other than
                // Video and Gif also leaves it empty and ends here.
                if (string.IsNullOrEmpty(_outputFile))
                {
                    if (s.CancelToken.IsCancellationRequested)
                        _notify.ShowMessage("Recording", "Recording process was cancelled");
                    else
                        _notify.ShowError("Recording error", "There was a problem processing the file :(");
                    _notify.NothingToDo();
                    // Removes the placeholder item, so a failed build leaves nothing in the list.
                    _dataSource.Remove(item);
                }
                else
                {
                    _notify.NothingToDo();
                        
                    // Waits for the output file to appear, at most 10 checks 500 ms apart, about 5
                    // s, then carries on whether or not it exists.
                    for (int attemps = 0; attemps < 10; attemps++)
                    {
                        if (File.Exists(_outputFile))
                            break;
                        await PutTaskDelay(500);
                    }

                    var caheManager = ServiceLocator.Current.GetInstance<IDropCacheStorageManager>();
                    var fileName = Path.GetFileName(_outputFile);
                    var cacheFile = caheManager.GetDropTempCachePath(fileName);
                    // Copies the output into the drop cache under the same file name. File.Copy
                    // throws if that cache file already exists, and the throw lands in the outer
                    // catch.
                    File.Copy(_outputFile, cacheFile);

                    var success = false;
                    try
                    {
                        // The upload counts as successful only if the returned drop has a non-zero
                        // Id. Upload exceptions are only logged and count as failure.
                        if ((await _creator.UploadFile(item.Data.Href, _outputFile, null, BrariVo.Data.Model.UploadSource.VideoRecordFile)).Data.Id != 0)
                            success = true;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, false);
                    }
                    // On success the local output is either moved to the configured save folder or
                    // deleted.
                    if (success)
                    {
                        if (_settings.SaveVideoRecordingPath.IsChecked)
                            _storageManager.MoveFile(_outputFile, _settings.SaveVideoRecordingPath.Data);
                        else
                            _storageManager.DeleteFile(_outputFile);
                    }
                    else
                    {
                        // On failure the output is kept and its folder is opened, so the file
                        // remains reachable.
                        Process.Start(Path.GetDirectoryName(_outputFile));
                        _notify.NothingToDo();
                    }
                }
                // Unless KeepStreams is set, the GIF palette and the raw video and audio streams
                // are deleted, on success and on failure alike.
                if (!_settings.KeepStreams && !string.IsNullOrEmpty(builder.PalettePath) && File.Exists(builder.PalettePath))
                {
                    _storageManager.DeleteFile(builder.PalettePath);
                }
                if (!_settings.KeepStreams && File.Exists(_videoStreamFile))
                {
                    _storageManager.DeleteFile(_videoStreamFile);
                }
                if (!_settings.KeepStreams & _includeAudio && File.Exists(_audioStreamFile))
                {
                    _storageManager.DeleteFile(_audioStreamFile);
                }
            }
            catch (Exception ex)
            {
                NotifyAndHandleException(ex, ErrorOrigin.Finish);
            }

        }

        #endregion

        #region CANCEL

        private async void Toolbar_CancelExecuted(object sender, EventArgs e)
        {
            try
            {
                // Tracking is awaited first. Before recording starts only OnCancel runs, because
                // there are no streams to delete.
                await _tracking.ScreenRecordingCanceled(CampaignMedium.Toolbar);
                if (IsRecording)
                    await CancelAndClean();
                else
                    OnCancel();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private async Task CancelAndClean()
        {
            // Raised before stopping, so listeners react even if stopping fails.
            RecordingStopped?.Invoke(this, EventArgs.Empty);
            try
            {
                if (IsRecording)
                {
                    // The V2 recorder is stopped, and its files are deleted below. The V3 recorder
                    // is cancelled instead.
                    if (_recorder != null && _recorder is BrariVo.Common.RecordingV2.RecordingViewModel)
                        await (_recorder as BrariVo.Common.RecordingV2.RecordingViewModel).StopRecording();
                    if (_recorder != null && _recorder is BrariVo.Common.RecordingV3.RecordingViewModel)
                        (_recorder as BrariVo.Common.RecordingV3.RecordingViewModel).Cancel();
                }
                // The paths are rebuilt from the same fields StartRecording set. The audio file is
                // deleted only when audio was recorded.
                var _videoStreamFile = Path.Combine(_recorder.OutputPath, _recorder.FileName + _recorder.VideoExtension);
                var _audioStreamFile = Path.Combine(_recorder.OutputPath, _recorder.FileName + _recorder.AudioExtension);
                if (File.Exists(_videoStreamFile))
                    _storageManager.DeleteFile(_videoStreamFile);
                if (_recorder.IncludeAudio && File.Exists(_audioStreamFile))
                    _storageManager.DeleteFile(_audioStreamFile);
                _notify.NothingToDo();
                OnCancel();
            }
            catch (Exception ex)
            {
                NotifyAndHandleException(ex, ErrorOrigin.Cancel);
            }
        }

        #endregion

        #region Excepciones
        public void NotifyAndHandleException(Exception ex, ErrorOrigin origin)
        {
            try
            {
                // Exception.Data.Add throws on a duplicate key; the outer catch then only logs and
                // drops the recorder reference. After OnComplete has disposed the instance,
                // _recorder and Toolbar are null and their entries are left empty.
                ex.Data.Add("screen_count", System.Windows.Forms.Screen.AllScreens.Length.ToString());
                // The optional entries read _recorder and Toolbar through null checks, so a report
                // made after Dispose records them as null.
                ex.Data.Add("screen", _recorder?.ScreenName);
                ex.Data.Add("recording_mode", Toolbar?.Mode.ToString());
                ex.Data.Add("recording_area", string.Format("{0}x{1}", SelectedArea.Width, SelectedArea.Height));
                ex.Data.Add("audio_on", _recorder?.IncludeAudio);
                ex.Data.Add("audio_source", Toolbar?.DefaultAudioSource);
                ex.Data.Add("webcam_on", pipUsed);
                ex.Data.Add("time_recorded", _recorder?.TimeSpan);
                ex.Data.Add("output_format", _recorder == null ? null : _recorder.IsGif ? "gif" : "mp4");
                Task.Delay(800);
                // When no recording has started, _logfile is null and File.Exists returns false,
                // so no log is attached.
                if (File.Exists(_logfile))
                {
                    try
                    {
                        // Opened with FileShare.ReadWrite, so the read does not fail when another
                        // handle still has the log open for writing. Any read failure is logged
                        // and the report goes ahead without the log.
                        using (FileStream fs = new FileStream(_logfile, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (StreamReader log = new StreamReader(fs, System.Text.Encoding.Default))
                            {
                                var logtext = log.ReadToEnd();
                                ex.Data.Add("log", logtext);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, false);
                    }

                }
                // Every origin ends in OnCancel. Cancel is the only origin that shows no message
                // and logs no wrapped exception.
                switch (origin)
                {
                    case ErrorOrigin.Start:
                        _notify.ShowError("Error", "An error occurred while trying to start recording :(\n" + ex.Message);
                        _logger.Error(new BrariVoScreenRecordingException("Exception occurred", ex));
                        OnCancel();
                        break;
                    case ErrorOrigin.Pause:
                        _notify.ShowError("Error", "An error occurred while trying to pause recording :(\n" + ex.Message);
                        _logger.Error(new BrariVoScreenRecordingException("Exception occurred", ex));
                        OnCancel();
                        break;
                    case ErrorOrigin.Finish:
                        _notify.ShowError("Error", "There was a problem while trying to process the recording :(\n" + ex.Message);
                        _logger.Error(new BrariVoScreenRecordingException("Exception occurred", ex));
                        OnCancel();
                        break;
                    case ErrorOrigin.Cancel:
                        OnCancel();
                        break;
                    case ErrorOrigin.PipMode:
                        _notify.ShowError("Error", "An error occurred while recording :(\n" + ex.Message);
                        _logger.Error(new BrariVoScreenRecordingException("Exception occurred", ex));
                        OnCancel();
                        break;
                }
                _logger.Info("********** TOTAL MEMORY AVAILABLE: " + GC.GetTotalMemory(false));
                // Raised again here, so listeners can see RecordingStopped more than once for one
                // recording. FinishAndUpload, for example, raises it before the step that failed.
                RecordingStopped?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // Reached when building the report throws, for example on a duplicate Data key. No
                // OnCancel runs here, so the session stays open without a recorder.
                _logger.Error(new BrariVoScreenRecordingException("Exception occurred.", ex));
                _recorder = null;
            }
        }
        /// <summary>
        /// Every cancel and completion path ends by disposing, so an instance runs one recording at
        /// most. IsRecording is cleared first: the toolbar window refuses to close while its
        /// toolbar shows a recording (RecordingToolbar.Window_Closing).
        /// </summary>
        public override void OnCancel()
        {
            _windowManager.EnableOverlay();
            IsRecording = false;
            base.OnCancel();
            Dispose();
        }
        /// <summary>
        /// Unlike OnCancel, IsRecording is left as it is. Dispose still runs, and a later OnCancel
        /// finds the instance already disposed.
        /// </summary>
        protected override void OnComplete()
        {
            _windowManager.EnableOverlay();
            base.OnComplete();
            Dispose();

        }
        #endregion

        #endregion

        #endregion
        private void DoAreaSelectedCommand(Rect obj)
        {
            // Stores the rectangle unchanged, without the even-size adjustment that
            // _selector_AreaSelected applies.
            SelectedArea = obj;
        }

        #region funciones privadas

        private void RefreshButtonsVisibility(RecordingToolbarViewModel item)
        {
            // Start shows only while not recording. Finish is always visible, and the audio switch
            // is enabled only when a source exists.
            item.IsRecording = IsRecording;
            item.IsStartVisible = !_IsRecording;
            item.IsFinishVisible = true;
            item.IsAudioEnabled = _audioMonitor.IsAudioAvailable;
        }

        private void Progress_ProgressChanged(object sender, EventArgs<TimeSpan> e)
        {
            // Once the limit has triggered a finish, later progress events are ignored, so the
            // limit finish runs only once.
            if (_isStopped)
                return;
            // The limit is looked up again on each tick from the current mode.
            var limit = GetVideoLengthLimit(Toolbar.RecordingMode);
            // With audio off, the meter alternates between 1 and -1 on each tick: a start value of
            // 0 gives 1, then -1, then 1.
            if (!Toolbar.IsAudioChecked)
            {
                if (Toolbar.AudioVolume > 0)
                    Toolbar.AudioVolume = -1;
                else
                    Toolbar.AudioVolume = 1;
            }

            // Flips the overlay icon on each progress tick.
            Toolbar.IsOverlayIconVisible = !Toolbar.IsOverlayIconVisible;
            // With a limit, the clock shows the time left: a 5-minute limit at 1:30 elapsed shows
            // 3:30. Without one it shows the elapsed time.
            if (limit != null)
                Toolbar.Time = limit.Value - e.Data;
            else
                Toolbar.Time = e.Data;
            if (limit != null)
                if (e.Data >= limit.Value)
                {
                    // Set before marshalling, so a tick arriving during the finish returns at the
                    // guard above.
                    _isStopped = true;
                    // FinishTriggeredByTimeLimit is async void, so Send returns at its first
                    // await, not when the upload ends.
                    SynchronizationContext.Send(s =>
                    {
                        FinishTriggeredByTimeLimit();
                    }, null);

                }
        }

        private void _keyboard_KeyDown(object sender, EventArgs<Key> e)
        {
            // Escape cancels on the captured context, which disposes the instance, and then
            // removes this handler.
            if (e.Data == Key.Escape)
            {
                SynchronizationContext.Send(s =>
                 {
                     OnCancel();
                 }, null);

                // Dispose has already removed the handler. Removing a handler that is not attached
                // does nothing.
                _keyboard.KeyDown -= _keyboard_KeyDown;
            }
            if (e.Data == Key.Return)
            {
                if (_settings.LastSelectedRecordingArea.HasValue)
                {
                    SynchronizationContext.Send(s =>
                    {
                    }, null);
                }
            }
        }

        private async Task PutTaskDelay(int waitTime)
        {
            await Task.Delay(waitTime);
        }
        #endregion
        /// <summary>
        /// Forwards the medium from the view's tracking command to the tracking service.
        /// </summary>
        private void DoScreenRecordingViewOpenedTracking(CampaignMedium medium)
        {
            _tracking.ScreenRecordingViewOpened(medium);
        }
        /// <summary>
        /// Set once by Progress_ProgressChanged when the limit is reached, and never reset, since
        /// each instance handles a single recording.
        /// </summary>
        private bool _isStopped;



        #region Dispose

        private bool disposedValue = false; // Para detectar llamadas redundantes


        /// <summary>
        /// Only the disposing path releases anything. Called from the finalizer, it just marks the
        /// instance as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The timer exists only when a countdown was started. The handler is detached
                    // before stopping, so no late tick reaches it.
                    if (_timer != null)
                    {
                        _timer.Elapsed -= _timer_Elapsed;
                        _timer.Stop();
                        _timer.Close();
                        _timer.Dispose();
                    }
                    // Closes the toolbar and webcam windows. The instance field itself is kept.
                    if (ToolbarManager != null)
                        ToolbarManager.Close(true);
                    // Mirrors the subscriptions made in InitializeToolbar, then sets Toolbar to
                    // null. Code after this point, such as the rest of FinishAndUpload, must not
                    // touch it.
                    if (Toolbar != null)
                    {
                        Toolbar.FullScreenModeChanged -= Toolbar_FullScreenExecuted;
                        Toolbar.AudioSourceChanged -= Toolbar_AudioSourceChanged;
                        Toolbar.WebcamSourceChanged -= Toolbar_WebcamSourceChanged;
                        Toolbar.WebcamOrientationChanged -= Toolbar_WebcamOrientationChanged;
                        Toolbar.WebcamThumbSizeChanged -= Toolbar_WebcamThumbSizeChanged;
                        Toolbar.ShowWebCamChanged -= Toolbar_ShowWebCamChanged;
                        Toolbar.ShowScreenChanged -= Toolbar_ShowScreenChanged;
                        Toolbar.StartExecuted -= Toolbar_StartExecuted;
                        Toolbar.PauseExecuted -= Toolbar_PauseExecuted;
                        Toolbar.FinishExecuted -= Toolbar_FinishExecuted;
                        Toolbar.CancelExecuted -= Toolbar_CancelExecuted;
                        Toolbar = null;
                    }
                    // The recorder is disposed and set to null, so NotifyAndHandleException and
                    // others see null afterwards.
                    if (_recorder != null)
                    {
                        _recorder.ProgressChanged -= Progress_ProgressChanged;
                        _recorder.Dispose();
                        _recorder = null;
                    }
                    if (_keyboard != null)
                    {
                        _keyboard.KeyDown -= _keyboard_KeyDown;
                    }
                    // Releases the selector last, including any countdown overlay still shown.
                    CloseSelector();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// The finalizer path releases nothing and only sets disposedValue.
        /// </summary>
        ~ScreenRecordingViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// GC.SuppressFinalize keeps the finalizer from running after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

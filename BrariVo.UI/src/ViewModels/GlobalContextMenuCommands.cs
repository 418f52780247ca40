/*
 * Connects the tray menu's items to application services. The constructor stores seven of its
 * eight services in fields and builds the commands. It then copies the update flag and derives the
 * update caption from it, and derives plans visibility from the installation source. Most commands
 * forward to the window manager, the navigator, the update service or the session manager, and two
 * only record tracking. The async handlers await a tracking call first and log any exception
 * instead of rethrowing it. Hotkeys from settings go into the ShortcutCommands when they are
 * built, and into five gesture strings only when RefreshCommandGestures is called, which the
 * constructor does not do.
 */
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Environment;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.ViewModel;
using BrariVo.UI.Controls;
using BrariVo.UI.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows.Input;

namespace BrariVo.UI.ViewModels
{
    /// <summary>
    /// View model behind the tray context menu. It exposes one bindable command per menu action,
    /// the hotkey text shown beside some items, and the update caption and plans visibility flags.
    /// </summary>
    public class GlobalContextMenuCommands : ViewModelBase
    {
        /// <summary>
        /// Used only in the catch blocks of the async handlers. The synchronous handlers do not
        /// log.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Serves two actions: opening the web app and opening the plans page.
        /// </summary>
        private IBrariVoNavigator _navi;
        /// <summary>
        /// Read once in the constructor for its update flag, and again each time the update check
        /// command runs.
        /// </summary>
        private IUpdateService _updateService;
        /// <summary>
        /// Every async handler awaits one call on this service, either before its real work or, for
        /// the two menu-opening commands, as its only work.
        /// </summary>
        private ITrackingService _tracking;
        /// <summary>
        /// Target of most menu actions. It is also queried for onboarding and coachmark state
        /// before sign-out and exit.
        /// </summary>
        private IWindowManager _windowManager;
        /// <summary>
        /// Used only by sign-out, to close the session after the sign-out tracking call completes.
        /// </summary>
        private ISessionManager _sessionManager;
        /// <summary>
        /// Read by CreateCommands for the hotkeys built into eight ShortcutCommands, and by
        /// RefreshCommandGestures for five gesture labels.
        /// </summary>
        private ISettingsProvider _settings;

        /// <summary>
        /// The version info is read only here, to decide plans visibility, and is not kept as a
        /// field.
        /// </summary>
        public GlobalContextMenuCommands(IWindowManager windowManager
            , ILogger logger
            , ISessionManager sessionManager
            , ISettingsProvider settings
            , IVersionInfo _versionInfo
            , IBrariVoNavigator navi
            , IUpdateService updateService
            , ITrackingService tracking)
        {
            // No argument is null-checked. A null settings provider, update service or version
            // info throws inside this constructor, while a null for any other stored service fails
            // only when a menu action first uses it.
            _navi = navi;
            _windowManager = windowManager;
            _sessionManager = sessionManager;
            _updateService = updateService;
            _tracking = tracking;
            _settings = settings;
            _logger = logger;
            // Commands are created before anything else because the menu binds to them.
            // ShortcutCommand reads hotkeys from settings, so _settings must already be assigned
            // at this point.
            CreateCommands();
            // The update flag is copied once at construction. Nothing shown here refreshes it
            // later, so the caption reflects the state at creation time.
            IsUpdateAvailable = _updateService.IsUpdateAvailable;
            // Must run after IsUpdateAvailable is set, since the caption is chosen from that flag.
            RefreshCaptions();
            // Equals is case sensitive and throws if InstallationSource is null. Only the exact
            // value "WinStore" hides the plans item; every other source shows it.
            if (_versionInfo.InstallationSource.Equals("WinStore"))
                IsViewPlansCommandVisible = false;
            else
                IsViewPlansCommandVisible = true;
                
        }

        #region Commands

        #region UploadFileCommand

        /// <summary>
        /// Every command and value property below follows this pattern: a name constant, a backing
        /// field, and a setter that calls ViewModelBase.Set. Set stores the value and raises
        /// PropertyChanged under the constant's name only when the new value differs. The constant
        /// must match the property name, or bindings to the property would not see the change.
        /// </summary>
        private const string UploadFileCommand_Property = "UploadFileCommand";
        private ICommand _UploadFileCommand;

        /// <summary>
        /// Plain RelayCommand with no hotkey and no can-execute check, so the menu item is always
        /// enabled.
        /// </summary>
        public ICommand UploadFileCommand
        {
            get { return _UploadFileCommand; }
            set
            {
                Set(UploadFileCommand_Property, ref _UploadFileCommand, value);
            }
        }

        #endregion UploadFileCommand

        #region UploadFromClipboardCommand

        private const string UploadFromClipboardCommand_Property = "UploadFromClipboardCommand";
        private ICommand _UploadFromClipboardCommand;

        /// <summary>
        /// Built as a ShortcutCommand. It is also the only upload action with a gesture label,
        /// UploadFromClipboardGesture.
        /// </summary>
        public ICommand UploadFromClipboardCommand
        {
            get { return _UploadFromClipboardCommand; }
            set
            {
                Set(UploadFromClipboardCommand_Property, ref _UploadFromClipboardCommand, value);
            }
        }

        #endregion UploadFromClipboardCommand

        #region TakeScreenshotCommand

        private const string TakeScreenshotCommand_Property = "TakeScreenshotCommand";
        private ICommand _TakeScreenshotCommand;

        public ICommand TakeScreenshotCommand
        {
            get { return _TakeScreenshotCommand; }
            set
            {
                Set(TakeScreenshotCommand_Property, ref _TakeScreenshotCommand, value);
            }
        }

        #endregion TakeScreenshotCommand

        #region TakeScreenshotAndAnnotateCommand

        private const string TakeScreenshotAndAnnotateCommand_Property = "TakeScreenshotAndAnnotateCommand";
        private ICommand _TakeScreenshotAndAnnotateCommand;

        public ICommand TakeScreenshotAndAnnotateCommand
        {
            get { return _TakeScreenshotAndAnnotateCommand; }
            set
            {
                Set(TakeScreenshotAndAnnotateCommand_Property, ref _TakeScreenshotAndAnnotateCommand, value);
            }
        }

        #endregion TakeScreenshotAndAnnotateCommand

        #region TakeScreenshotAndShareCommand

        private const string TakeScreenshotAndShareCommand_Property = "TakeScreenshotAndShareCommand";
        private ICommand _TakeScreenshotAndShareCommand;

        /// <summary>
        /// Share, delayed and window screenshots are the three capture actions that also have a
        /// gesture label here.
        /// </summary>
        public ICommand TakeScreenshotAndShareCommand
        {
            get { return _TakeScreenshotAndShareCommand; }
            set
            {
                Set(TakeScreenshotAndShareCommand_Property, ref _TakeScreenshotAndShareCommand, value);
            }
        }

        #endregion TakeScreenshotAndShareCommand

        #region TakeDelayedScreenshotCommand

        private const string TakeDelayedScreenshotCommand_Property = "TakeDelayedScreenshotCommand";
        private ICommand _TakeDelayedScreenshotCommand;

        public ICommand TakeDelayedScreenshotCommand
        {
            get { return _TakeDelayedScreenshotCommand; }
            set
            {
                Set(TakeDelayedScreenshotCommand_Property, ref _TakeDelayedScreenshotCommand, value);
            }
        }

        #endregion TakeDelayedScreenshotCommand

        #region WindowScreenshotCommand

        private const string WindowScreenshotCommand_Property = "WindowScreenshotCommand";
        private ICommand _WindowScreenshotCommand;

        public ICommand WindowScreenshotCommand
        {
            get { return _WindowScreenshotCommand; }
            set
            {
                Set(WindowScreenshotCommand_Property, ref _WindowScreenshotCommand, value);
            }
        }

        #endregion WindowScreenshotCommand

        #region ScreenRecordingCommand

        private const string ScreenRecordingCommand_Property = "ScreenRecordingCommand";
        private ICommand _ScreenRecordingCommand;

        public ICommand ScreenRecordingCommand
        {
            get { return _ScreenRecordingCommand; }
            set
            {
                Set(ScreenRecordingCommand_Property, ref _ScreenRecordingCommand, value);
            }
        }

        #endregion ScreenRecordingCommand

        #region SelfieCommand

        private const string SelfieCommand_Property = "SelfieCommand";
        private ICommand _SelfieCommand;

        /// <summary>
        /// Wired to webcam recording: its handler runs ExecuteWebcamRecording, and its hotkey comes
        /// from the WebCamHotKey setting.
        /// </summary>
        public ICommand SelfieCommand
        {
            get { return _SelfieCommand; }
            set
            {
                Set(SelfieCommand_Property, ref _SelfieCommand, value);
            }
        }

        #endregion SelfieCommand

        #region CreateNoteCommand

        private const string CreateNoteCommand_Property = "CreateNoteCommand";
        private ICommand _CreateNoteCommand;

        public ICommand CreateNoteCommand
        {
            get { return _CreateNoteCommand; }
            set
            {
                Set(CreateNoteCommand_Property, ref _CreateNoteCommand, value);
            }
        }

        #endregion CreateNoteCommand

        #region AboutCommand

        private const string AboutCommand_Property = "AboutCommand";
        private ICommand _AboutCommand;

        public ICommand AboutCommand
        {
            get { return _AboutCommand; }
            set
            {
                Set(AboutCommand_Property, ref _AboutCommand, value);
            }
        }

        #endregion AboutCommand

        #region OpenWebAppCommand

        private const string OpenWebAppCommand_Property = "OpenWebAppCommand";
        private ICommand _OpenWebAppCommand;

        public ICommand OpenWebAppCommand
        {
            get { return _OpenWebAppCommand; }
            set
            {
                Set(OpenWebAppCommand_Property, ref _OpenWebAppCommand, value);
            }
        }

        #endregion OpenWebAppCommand

        #region CheckForUpdatesCommand

        private const string CheckForUpdatesCommand_Property = "CheckForUpdatesCommand";
        private ICommand _CheckForUpdatesCommand;

        public ICommand CheckForUpdatesCommand
        {
            get { return _CheckForUpdatesCommand; }
            set
            {
                Set(CheckForUpdatesCommand_Property, ref _CheckForUpdatesCommand, value);
            }
        }

        #endregion CheckForUpdatesCommand

        #region SettingsCommand

        private const string SettingsCommand_Property = "SettingsCommand";
        private ICommand _SettingsCommand;

        public ICommand SettingsCommand
        {
            get { return _SettingsCommand; }
            set
            {
                Set(SettingsCommand_Property, ref _SettingsCommand, value);
            }
        }

        #endregion SettingsCommand

        #region SupportCommand

        private const string SupportCommand_Property = "SupportCommand";
        private ICommand _SupportCommand;

        /// <summary>
        /// Its handler tracks the click before opening the support window, so a failed tracking
        /// call keeps the window closed.
        /// </summary>
        public ICommand SupportCommand
        {
            get { return _SupportCommand; }
            set
            {
                Set(SupportCommand_Property, ref _SupportCommand, value);
            }
        }

        #endregion SupportCommand

        #region SignOutCommand

        private const string SignOutCommand_Property = "SignOutCommand";
        private ICommand _SignOutCommand;

        public ICommand SignOutCommand
        {
            get { return _SignOutCommand; }
            set
            {
                Set(SignOutCommand_Property, ref _SignOutCommand, value);
            }
        }

        #endregion SignOutCommand

        #region CloseAppCommand

        private const string CloseAppCommand_Property = "CloseAppCommand";
        private ICommand _CloseAppCommand;

        public ICommand CloseAppCommand
        {
            get { return _CloseAppCommand; }
            set
            {
                Set(CloseAppCommand_Property, ref _CloseAppCommand, value);
            }
        }

        #endregion CloseAppCommand

        #region ShowContextMenuCommand

        private const string ShowContextMenuCommand_Property = "ShowContextMenuCommand";
        private ICommand _ShowContextMenuCommand;

        public ICommand ShowContextMenuCommand
        {
            get { return _ShowContextMenuCommand; }
            set
            {
                Set(ShowContextMenuCommand_Property, ref _ShowContextMenuCommand, value);
            }
        }

        #endregion ShowContextMenuCommand

        #region ShowMoreContextMenuCommand

        private const string ShowMoreContextMenuCommand_Property = "ShowMoreContextMenuCommand";
        private ICommand _ShowMoreContextMenuCommand;

        public ICommand ShowMoreContextMenuCommand
        {
            get { return _ShowMoreContextMenuCommand; }
            set
            {
                Set(ShowMoreContextMenuCommand_Property, ref _ShowMoreContextMenuCommand, value);
            }
        }

        #endregion ShowMoreContextMenuCommand

        #region WhatsNewCommand

        private const string WhatsNewCommand_Property = "WhatsNewCommand";
        private ICommand _WhatsNewCommand;

        public ICommand WhatsNewCommand
        {
            get { return _WhatsNewCommand; }
            set
            {
                Set(WhatsNewCommand_Property, ref _WhatsNewCommand, value);
            }
        }

        #endregion WhatsNewCommand

        #region LaunchOnboardingCommand

        private const string LaunchOnboardingCommand_Property = "LaunchOnboardingCommand";
        private ICommand _LaunchOnboardingCommand;

        public ICommand LaunchOnboardingCommand
        {
            get { return _LaunchOnboardingCommand; }
            set
            {
                Set(LaunchOnboardingCommand_Property, ref _LaunchOnboardingCommand, value);
            }
        }

        #endregion LaunchOnboardingCommand

        #region ViewPlansCommand

        private const string ViewPlansCommand_Property = "ViewPlansCommand";
        private ICommand _ViewPlansCommand;

        /// <summary>
        /// Hiding the item through IsViewPlansCommandVisible does not disable this command. A
        /// RelayCommand built without a can-execute check always reports that it can run.
        /// </summary>
        public ICommand ViewPlansCommand
        {
            get { return _ViewPlansCommand; }
            set
            {
                Set(ViewPlansCommand_Property, ref _ViewPlansCommand, value);
            }
        }

        #endregion ViewPlansCommand

        #region SendLogCommand

        private const string SendLogCommand_Property = "SendLogCommand";
        private ICommand _SendLogCommand;

        /// <summary>
        /// Its handler goes straight to the window manager, with no tracking call and no medium
        /// argument.
        /// </summary>
        public ICommand SendLogCommand
        {
            get { return _SendLogCommand; }
            set
            {
                Set(SendLogCommand_Property, ref _SendLogCommand, value);
            }
        }

        #endregion SendLogCommand

        #endregion Commands

        #region IsUpdateAvailable

        private const string IsUpdateAvailable_Property = "IsUpdateAvailable";
        private bool _IsUpdateAvailable;

        /// <summary>
        /// The setter only stores the value and notifies. It does not call RefreshCaptions, so
        /// setting this after construction leaves UpdateCaption on its earlier text.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get { return _IsUpdateAvailable; }
            set
            {
                Set(IsUpdateAvailable_Property, ref _IsUpdateAvailable, value);
            }
        }

        #endregion IsUpdateAvailable

        #region IsViewPlansCommandVisible

        private const string IsViewPlansCommandVisible_Property = "IsViewPlansCommandVisible";
        private bool _IsViewPlansCommandVisible;

        /// <summary>
        /// Set once in the constructor, false for the WinStore installation source and true
        /// otherwise. The public setter lets a caller change it later.
        /// </summary>
        public bool IsViewPlansCommandVisible
        {
            get { return _IsViewPlansCommandVisible; }
            set
            {
                Set(IsViewPlansCommandVisible_Property, ref _IsViewPlansCommandVisible, value);
            }
        }

        #endregion IsViewPlansCommandVisible

        #region UpdateCaption

        private const string UpdateCaption_Property = "UpdateCaption";
        private string _UpdateCaption;

        /// <summary>
        /// Holds one of two fixed English strings chosen by RefreshCaptions, unless a caller writes
        /// it directly through the public setter.
        /// </summary>
        public string UpdateCaption
        {
            get { return _UpdateCaption; }
            set
            {
                Set(UpdateCaption_Property, ref _UpdateCaption, value);
            }
        }

        #endregion UpdateCaption

        /// <summary>
        /// Builds every menu command. Capture and clipboard actions are ShortcutCommands carrying
        /// the hotkey currently in settings. The rest are plain RelayCommands with no gesture.
        /// </summary>
        private void CreateCommands()
        {
            // Every command is non-null once the constructor returns. Each assignment goes through
            // its property setter, and the change notices it raises have no listeners yet during
            // construction.
            UploadFileCommand = new RelayCommand(DoUploadFileCommand);
            // The hotkey is captured when the command is created. Changing the setting later does
            // not change the gesture stored on this command.
            UploadFromClipboardCommand = new ShortcutCommand(DoUploadFromClipboardCommand, _settings.UploadClipboardContentHotKey);
            TakeScreenshotCommand = new ShortcutCommand(DoTakeScreenshotCommand, _settings.ScreenshotHotKey);
            TakeScreenshotAndAnnotateCommand = new ShortcutCommand(DoTakeScreenshotAndAnnotateCommand, _settings.ScreenshotAndAnnotateHotKey);
            TakeScreenshotAndShareCommand = new ShortcutCommand(DoTakeScreenshotAndShareCommand, _settings.ScreenshotAndShareHotKey);
            TakeDelayedScreenshotCommand = new ShortcutCommand(DoTakeDelayedScreenshotCommand, _settings.DelayedScreenshotHotKey);
            WindowScreenshotCommand = new ShortcutCommand(DoWindowScreenshotCommand, _settings.WindowScreenshotHotKey);
            ScreenRecordingCommand = new ShortcutCommand(DoScreenRecordingCommand, _settings.ScreenRecordingHotKey);
            SelfieCommand = new ShortcutCommand(DoSelfieCommand, _settings.WebCamHotKey);
            CreateNoteCommand = new RelayCommand(DoCreateNoteCommand);
            AboutCommand = new RelayCommand(DoAboutCommand);
            OpenWebAppCommand = new RelayCommand(DoOpenWebAppCommand);
            CheckForUpdatesCommand = new RelayCommand(DoCheckForUpdatesCommand);
            SettingsCommand = new RelayCommand(DoSettingsCommand);
            SupportCommand = new RelayCommand(DoSupportCommand);
            SignOutCommand = new RelayCommand(DoSignOutCommand);
            CloseAppCommand = new RelayCommand(DoCloseAppCommand);
            ShowContextMenuCommand = new RelayCommand(DoShowContextMenuCommand);
            ShowMoreContextMenuCommand = new RelayCommand(DoShowMoreContextMenuCommand);
            WhatsNewCommand = new RelayCommand(DoWhatsNewCommand);
            LaunchOnboardingCommand = new RelayCommand(DoLaunchOnboardingCommand);
            ViewPlansCommand = new RelayCommand(DoViewPlans);
            SendLogCommand = new RelayCommand(DoSendLogCommand);
        }

        /// <summary>
        /// Refreshes the gesture text shown beside five menu items from current settings. It covers
        /// only these five. The plain screenshot, annotate and recording hotkeys have no gesture
        /// property here. Call it after hotkey settings change so the labels stay current.
        /// </summary>
        public void RefreshCommandGestures()
        {
            // Each label is read from settings at call time through the hotkey's ToString. Calling
            // again with unchanged settings raises no change notice, because Set skips equal
            // strings.
            UploadFromClipboardGesture = _settings.UploadClipboardContentHotKey.ToString();
            TakeScreenshotAndShareGesture = _settings.ScreenshotAndShareHotKey.ToString();
            TakeDelayedScreenshotGesture = _settings.DelayedScreenshotHotKey.ToString();
            WindowScreenshotGesture = _settings.WindowScreenshotHotKey.ToString();
            SelfieGesture = _settings.WebCamHotKey.ToString();
        }

        #region UploadFromClipboardGesture

        private const string UploadFromClipboardGesture_Property = "UploadFromClipboardGesture";
        private string _UploadFromClipboardGesture;

        /// <summary>
        /// Null from construction until the first RefreshCommandGestures call, since the
        /// constructor never fills it. The other four gesture strings behave the same way.
        /// </summary>
        public string UploadFromClipboardGesture
        {
            get { return _UploadFromClipboardGesture; }
            set
            {
                Set(UploadFromClipboardGesture_Property, ref _UploadFromClipboardGesture, value);
            }
        }

        #endregion UploadFromClipboardGesture

        #region TakeScreenshotAndShareGesture

        private const string TakeScreenshotAndShareGesture_Property = "TakeScreenshotAndShareGesture";
        private string _TakeScreenshotAndShareGesture;

        public string TakeScreenshotAndShareGesture
        {
            get { return _TakeScreenshotAndShareGesture; }
            set
            {
                Set(TakeScreenshotAndShareGesture_Property, ref _TakeScreenshotAndShareGesture, value);
            }
        }

        #endregion TakeScreenshotAndShareGesture

        #region TakeDelayedScreenshotGesture

        private const string TakeDelayedScreenshotGesture_Property = "TakeDelayedScreenshotGesture";
        private string _TakeDelayedScreenshotGesture;

        public string TakeDelayedScreenshotGesture
        {
            get { return _TakeDelayedScreenshotGesture; }
            set
            {
                Set(TakeDelayedScreenshotGesture_Property, ref _TakeDelayedScreenshotGesture, value);
            }
        }

        #endregion TakeDelayedScreenshotGesture

        #region WindowScreenshotGesture

        private const string WindowScreenshotGesture_Property = "WindowScreenshotGesture";
        private string _WindowScreenshotGesture;

        public string WindowScreenshotGesture
        {
            get { return _WindowScreenshotGesture; }
            set
            {
                Set(WindowScreenshotGesture_Property, ref _WindowScreenshotGesture, value);
            }
        }

        #endregion WindowScreenshotGesture

        #region SelfieGesture

        private const string SelfieGesture_Property = "SelfieGesture";
        private string _SelfieGesture;

        /// <summary>
        /// Label for SelfieCommand, taken from the WebCamHotKey setting.
        /// </summary>
        public string SelfieGesture
        {
            get { return _SelfieGesture; }
            set
            {
                Set(SelfieGesture_Property, ref _SelfieGesture, value);
            }
        }

        #endregion SelfieGesture

        /// <summary>
        /// Every capture and upload action below passes CampaignMedium.Direct, which marks it as
        /// started from this menu.
        /// </summary>
        private void DoUploadFileCommand()
        {
            // Synchronous handlers like this one have no try/catch, so an exception from the
            // window manager reaches the code that invoked the command.
            _windowManager.ExecuteUploadFile(CampaignMedium.Direct);
        }

        private void DoUploadFromClipboardCommand()
        {
            _windowManager.ExecuteUploadClipboardContents(CampaignMedium.Direct);
        }

        private void DoTakeScreenshotCommand()
        {
            _windowManager.ExecuteScreenshot(CampaignMedium.Direct);
        }

        private void DoTakeScreenshotAndAnnotateCommand()
        {
            _windowManager.ExecuteScreenshotAndAnnotate(CampaignMedium.Direct);
        }

        private void DoTakeScreenshotAndShareCommand()
        {
            _windowManager.ExecuteScreenshotAndShare(CampaignMedium.Direct);
        }

        private void DoTakeDelayedScreenshotCommand()
        {
            _windowManager.ExecuteDelayedScreenshot(CampaignMedium.Direct);
        }

        private void DoWindowScreenshotCommand()
        {
            _windowManager.ExecuteWindowScreenshot(CampaignMedium.Direct);
        }

        private void DoScreenRecordingCommand()
        {
            _windowManager.ExecuteScreenRecording(CampaignMedium.Direct);
        }

        private void DoSelfieCommand()
        {
            _windowManager.ExecuteWebcamRecording(CampaignMedium.Direct);
        }

        /// <summary>
        /// Note creation and the About dialog below pass no CampaignMedium and make no tracking
        /// call, unlike the capture actions above.
        /// </summary>
        private void DoCreateNoteCommand()
        {
            _windowManager.ExecuteCreateNote();
        }

        private void DoAboutCommand()
        {
            _windowManager.About();
        }

        /// <summary>
        /// Async void handlers like this one catch every exception. An exception escaping an async
        /// void method would be raised on the dispatcher and could end the app.
        /// </summary>
        private async void DoOpenWebAppCommand()
        {
            try
            {
                // Tracking is awaited first, so if it throws, the web app is not opened. The
                // exception is only logged.
                await _tracking.OpenWebAppClicked(CampaignMedium.Direct);
                // Runs after the await resumes. In WPF the continuation returns to the captured
                // dispatcher context, so when the command was invoked on the UI thread the
                // navigator is also called there.
                _navi.OpenMyBrariVo();
            }
            catch (Exception e)
            {
                // Catches failures from both the tracking call and the navigation, and nothing is
                // rethrown.
                _logger.Error(e);
            }
        }

        private async void DoCheckForUpdatesCommand()
        {
            try
            {
                // As above, a tracking failure stops the update check from running.
                await _tracking.CheckForUpdatesClicked(CampaignMedium.Direct);
                // The result of the check is not used here, and neither IsUpdateAvailable nor
                // UpdateCaption is refreshed after it.
                _updateService.CheckForUpdates();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private async void DoSettingsCommand()
        {
            try
            {
                await _tracking.ModalPreferencesOpened(CampaignMedium.Direct);
                // Because this follows the await, a slow tracking call delays the settings window
                // by the same amount.
                _windowManager.Settings();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private async void DoSupportCommand()
        {
            try
            {
                await _tracking.GetSupportClicked(CampaignMedium.Direct);
                _windowManager.Support();
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Closes onboarding and the screenshot coachmark windows before ending the session, so
        /// they are not left open after sign-out. The session is closed only after the sign-out
        /// tracking call succeeds.
        /// </summary>
        private async void DoSignOutCommand()
        {
            try
            {
                // The two checks are independent, so either window, both windows or neither may be
                // closed.
                if (_windowManager.IsOnboardingInProgress)
                {
                    _windowManager.CloseOnboardingWindow();
                }
                if (_windowManager.IsScreenshotCoachingShowing)
                {
                    _windowManager.CloseScreenshotCoachmarkWindow();
                }
                // Example: with onboarding open, it is closed first. If this tracking call then
                // throws, the error is logged, the session stays open, and onboarding stays
                // closed.
                await _tracking.UserSignedOut(CampaignMedium.Direct);
                // If CloseSession throws, the failure is only logged and the user stays signed in.
                await _sessionManager.CloseSession(); 
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Also closes onboarding and coachmark windows first, but unlike sign-out there is no
        /// tracking call and no try/catch here.
        /// </summary>
        private void DoCloseAppCommand()
        {
            // A throw from either close call skips ExitApp, and the exception leaves this handler
            // unlogged.
            if (_windowManager.IsOnboardingInProgress)
            {
                _windowManager.CloseOnboardingWindow();
            }
            if (_windowManager.IsScreenshotCoachingShowing)
            {
                _windowManager.CloseScreenshotCoachmarkWindow();
            }
            _windowManager.ExitApp();
        }

        /// <summary>
        /// Opening the menu only records tracking; it does nothing else.
        /// </summary>
        private async void DoShowContextMenuCommand()
        {
            try
            {
                await _tracking.MenuSettingsOpened(CampaignMedium.Direct);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private async void DoShowMoreContextMenuCommand()
        {
            try
            {
                // This is the only menu action tracked as Indirect.
                await _tracking.MoreButtonClicked(CampaignMedium.Indirect);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private void DoWhatsNewCommand()
        {
            // Like About and SendLog, this opens its window with no tracking call and no exception
            // handling.
            _windowManager.WhatsNew();
        }

        private void DoLaunchOnboardingCommand()
        {
            // A launch from the menu is not automatic, so it is tracked as from the flyout.
            _windowManager.LaunchOnboarding(automaticLaunch: false);
        }

        private void DoViewPlans()
        {
            // "settings_menu" is passed to the navigator as the source of the plans request.
            _navi.OpenPlans("settings_menu");
        }

        private void DoSendLogCommand()
        {
            _windowManager.SendLog();
        }

        private void RefreshCaptions()
        {
            // Example: if the update service reported an update at construction, the caption reads
            // "Update BrariVo now"; otherwise it reads "Check for updates". Either caption runs
            // the same CheckForUpdatesCommand.
            UpdateCaption = IsUpdateAvailable ? "Update BrariVo now" : "Check for updates";
        }
    }
}

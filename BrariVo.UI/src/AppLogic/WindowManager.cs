/*
 * Coordinates the windows of the tray application. It swaps the content of the flyout main window,
 * opens dialogs built from a view and view model taken from the service locator, runs onboarding
 * and the screenshot coachmark, and keeps a registry of open annotate windows. The area, delayed,
 * window and recording captures share the static allowOpenOverlay gate, while Print Screen key
 * events drive a throttled full-screen capture and upload. Menu commands and hotkeys enter through
 * the Execute methods, which first require a signed-in session. The flyout must have a main
 * window, which the constructor and the MainWindow getter create, before content or dialog owners
 * are set.
 */
using BrariVo.Common;
using BrariVo.Common.Communication;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Common.UserInterface.Tracking;
using BrariVo.Common.ViewModel;
using BrariVo.Data;
using BrariVo.Data.Model;
using BrariVo.Data.Uploading;
using BrariVo.UI.ViewModels;
using BrariVo.UI.Views;
using ZalbeVo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Uploadinator;

namespace BrariVo.UI.AppLogic
{
    /// <summary>
    /// Implements IAuthorizationNavigator so each auth view model can be given this instance
    /// through RegisterNavigator and move between screens. As a ViewModelBase it exposes the
    /// commands and flags that the menu binds to.
    /// </summary>
    public class WindowManager : ViewModelBase, IWindowManager, IDisposable, IAuthorizationNavigator
    {
        // Services
        private ILogger _logger;
        /// <summary>
        /// Owns the main window. Methods that set dialog owners, resize or clear content check its
        /// Main for null first.
        /// </summary>
        private FlyoutManager _flyout;
        private ISettingsProvider _settings;
        private IGlobalKeyboardListener _keyboard;
        private SynchronizationContext _synchronizationContext;

        // Main window size
        private const int MAIN_WIDTH = 412;
        private const int MAIN_HEIGHT = 516;

        /// <summary>
        /// Armed by the Print Screen KeyDown handler and cleared once KeyUp has handled an auto
        /// screenshot. KeyUp acts only on presses whose key-down set it.
        /// </summary>
        public bool DoAutoScreenshot { get; set; }

        // Window references
        private OnboardingWindow onboardingWindow;                      // Onboarding window
        private DropMainViewModel dropMainVM;                           // Needed to update Coachmark Activa status
        private FileDownloadViewModel _fileDownloadViewModel;           // To maintain the queue in an unique instance
        /// <summary>
        /// Static, so it is shared by every WindowManager instance. Entries are added by
        /// RegisterAnnotateWindow, removed when a window closes and re-keyed by
        /// UpdateWindowReference.
        /// </summary>
        private static Dictionary<string, IAnnotateWindow> _annotateWindows = new Dictionary<string, IAnnotateWindow>();    // To keep references of opened annotate windows
        /// <summary>
        /// Holds only the most recent dialog opened by the generic ShowWindow overloads. Complete,
        /// Cancel or Closing each set it back to null.
        /// </summary>
        private WindowDialogBase _openedWindow;                         // Reference to opened window that must be closed when exiting

        // Auxiliary vars
        private ScreenRecordingViewModel vm;                            // When screen recording starting, it must be initialized with no overlay screenshot (it will be retrieved from selection view)
        /// <summary>
        /// Static capture gate. The area, delayed, window and recording captures return at once
        /// while it is false, and set it to false when they start.
        /// </summary>
        private static bool allowOpenOverlay = false;
        /// <summary>
        /// Counts Print Screen auto-uploads that came less than a second apart. Reaching three of
        /// them switches auto-upload off.
        /// </summary>
        private int _autoScreenshotCounter = 0;
        /// <summary>
        /// Makes the hotkey reminder in CloseFloatingIcon appear at most once per instance.
        /// </summary>
        private bool _hotkeyReminderShowed;
        /// <summary>
        /// MinValue makes the first press look older than a second, so the counter starts at 0.
        /// </summary>
        private DateTime _lastAutoScreenshot = DateTime.MinValue;
        private FloatingIconManager _iconManager = new FloatingIconManager();
        /// <summary>
        /// Resolved from the service locator on first use rather than at construction. The same
        /// applies to the three Lazy fields below, so those services only need to be registered by
        /// the time they are first used.
        /// </summary>
        private Lazy<IDropCreator> _dropCreator = new Lazy<IDropCreator>(() => { return CommonServiceLocator.ServiceLocator.Current.GetInstance<IDropCreator>(); });
        private Lazy<ISessionManager> _appContext = new Lazy<ISessionManager>(() => { return CommonServiceLocator.ServiceLocator.Current.GetInstance<ISessionManager>(); });
        private Lazy<IScreenReader> _screen = new Lazy<IScreenReader>(() => { return CommonServiceLocator.ServiceLocator.Current.GetInstance<IScreenReader>(); });
        private Lazy<INotificationService> _notification = new Lazy<INotificationService>(() => { return CommonServiceLocator.ServiceLocator.Current.GetInstance<INotificationService>(); });

        /// <summary>
        /// Stores the services, initializes the flyout with this manager, opens the capture gate
        /// and hooks flyout and keyboard events before building the commands. updateService and
        /// versionInfo are read only here, for the update flag and the store check.
        /// </summary>
        public WindowManager(ILogger logger, ISettingsProvider settings, FlyoutManager flyout, IGlobalKeyboardListener keyboard, IUpdateService updateService, IVersionInfo versionInfo)
        {
            // Injecting services
            _logger = logger;
            _settings = settings;
            _flyout = flyout;
            _keyboard = keyboard;

            // Captured on the constructing thread. KeyUp runs its capture and settings changes
            // through Send on this context, which blocks until the delegate has run there.
            _synchronizationContext = SynchronizationContext.Current;

            //Initializes the reference to MainWindow handle and enables FlyoutManager handle
            _flyout.Initialize(this);

            //Warms up the overlay and plugins manager
            EnableOverlay();

            // Both flyout handlers and the KeyUp handler are removed again in Dispose(bool).
            _flyout.OnPasteEvent += FlyoutPasteEvent;
            _flyout.OnScreenshotCoachingOutsideClick += _flyout_OnScreenshotCoachingOutsideClick; ;

            _keyboard.KeyUp += _keyboard_KeyUp;
            // A Print Screen press arms the auto-upload that its key-up runs.
            _keyboard.KeyDown += (s, e) => { if (e.Data == Key.Snapshot) DoAutoScreenshot = true; };

            // Initialize commands
            CreateCommands();
            // IsUpdateAvailable is read once here. RefreshCaptions runs last because UpdateCaption
            // is derived from it.
            IsUpdateAvailable = updateService.IsUpdateAvailable;
            // The View Plans entry is hidden only when the installation source equals exactly
            // "WinStore"; the comparison is ordinal and case-sensitive.
            IsViewPlansCommandVisible = !versionInfo.InstallationSource.Equals("WinStore");
            IsSendLogVisible = _settings.Log;
            RefreshCaptions();
        }

        /// <summary>
        /// Re-runs _flyout.Initialize(this) whenever _flyout.Main is null, so reading this property
        /// can create the main window. ConfigureMainWindow, ClearContent and the owner checks read
        /// _flyout.Main instead and simply skip when it is null.
        /// </summary>
        private MainWindow MainWindow
        {
            get
            {
                if (_flyout.Main == null)
                    _flyout.Initialize(this);
                return _flyout.Main;
            }
        }

        /// <summary>
        /// Exposes the same window typed as Window for callers of the interface. Reading it can
        /// also trigger flyout initialization.
        /// </summary>
        public Window Main => MainWindow;

        #region Auth

        /// <summary>
        /// Opens the Google sign-in flow in a modal inner browser window. Failures, including
        /// resolving the view model, are logged under the account exception type rather than
        /// thrown.
        /// </summary>
        public void SignInWithGoogle()
        {
            try
            {
                ShowInnerBrowser<SignInWithGoogleViewModel>();
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("Failed to sign in with Google.", ex), true);
            }
        }

        /// <summary>
        /// The SSO view model is resolved first so UrlAddress is set before the browser view binds
        /// to it. The url is passed through unchanged.
        /// </summary>
        public void SignInWithSSO(string url)
        {
            try
            {
                SignInWithSSOViewModel vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<SignInWithSSOViewModel>();
                vm.UrlAddress = url;
                ShowInnerBrowser(vm);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("Failed to sign in with SSO.", ex), true);
            }
        }

        /// <summary>
        /// Slack and Trello authorization use the same modal browser but have no try/catch, so a
        /// failure reaches the caller.
        /// </summary>
        public void AuthorizeSlack()
        {
            ShowInnerBrowser<AuthorizeSlackViewModel>();
        }

        public void AuthorizeTrello()
        {
            ShowInnerBrowser<AuthorizeTrelloViewModel>();
        }

        /// <summary>
        /// Resolves T from the service locator and hands it to the non-generic overload.
        /// </summary>
        private void ShowInnerBrowser<T>() where T : WindowViewModelBase
        {
            T vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<T>();
            ShowInnerBrowser(vm);
        }

        /// <summary>
        /// Builds a fixed 820 by 680 centered WebBrowserWindow hosting an InnerBrowserView bound to
        /// the view model. Only the view model's Complete event closes it from code; Cancel is not
        /// hooked here.
        /// </summary>
        private void ShowInnerBrowser(WindowViewModelBase viewModel)
        {
            var window = new WebBrowserWindow();

            window.Width = 820;
            window.Height = 680;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var view = CommonServiceLocator.ServiceLocator.Current.GetInstance<InnerBrowserView>();

            viewModel.Complete += (s, e) =>
            {
                window.Close();
            };

            view.DataContext = viewModel;

            window.WindowContent = view;
            // As in ShowWindow: only a flyout that has been shown can own the window.
            if (_flyout.Main != null && _flyout.Main.IsLoaded)
                window.Owner = _flyout.Main;
            // ShowDialog blocks until the window closes, so the auth methods return only after the
            // browser flow ends.
            window.ShowDialog();
        }

        /// <summary>
        /// Each auth screen method follows the same steps. ShowMainViewContent resolves the view
        /// and view model, and the callback prefills the user name and registers this manager as
        /// navigator. The pair then replaces the flyout content, and any exception is logged, not
        /// rethrown.
        /// </summary>
        public void RegisterAccount(string defaultUserName = null)
        {
            try
            {
                ShowMainViewContent<RegisterView, RegisterViewModel>(vm =>
                {
                    vm.UserName = defaultUserName;
                    vm.RegisterNavigator(this);
                });
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("Failed to register account.", ex), true);
            }
        }

        public void ConfirmEmail(string defaultUserName = null)
        {
            try
            {
                ShowMainViewContent<ConfirmEmailView, ConfirmEmailViewModel>(vm =>
                {
                    vm.UserName = defaultUserName;
                    vm.RegisterNavigator(this);
                });
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("Failed to confirm email.", ex), true);
            }
        }

        /// <summary>
        /// error is copied into ErrorMessage so the login screen can open with a message; null sets
        /// none.
        /// </summary>
        public void SignIn(string defaultUserName, string error = null)
        {
            try
            {
                ShowMainViewContent<LoginView, LoginViewModel>(vm =>
                {
                    vm.UserName = defaultUserName;
                    vm.ErrorMessage = error;
                    vm.RegisterNavigator(this);
                });
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("Failed to sign.", ex), true);
            }
        }

        public void ForgotPassword(string defaultUserName = null)
        {
            try
            {
                ShowMainViewContent<ForgotPasswordView, ForgotPasswordViewModel>(vm =>
                {
                    vm.UserName = defaultUserName;
                    vm.RegisterNavigator(this);
                });
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("Failed to restore password.", ex), true);
            }
        }

        public void SSO(string defaultName = null)
        {
            try
            {
                ShowMainViewContent<SSOView, SSOViewModel>(vm =>
                {
                    vm.UserName = defaultName;
                    vm.RegisterNavigator(this);
                });
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("SSO error.", ex), true);
            }
        }

        /// <summary>
        /// The loading screen gets only the navigator; there is no user name to prefill.
        /// </summary>
        public void Loading()
        {
            try
            {
                ShowMainViewContent<LoadingView, LoadingViewModel>(vm =>
                {
                    vm.RegisterNavigator(this);
                });
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAccountException("Loading screen error.", ex), true);
            }
        }
        #endregion Auth

        #region Drop list

        /// <summary>
        /// The callback is an async lambda passed as an Action, so it runs as async void.
        /// ShowMainViewContent continues as soon as InitializeAsync first awaits, and only
        /// exceptions raised before that point reach this empty catch.
        /// </summary>
        public void DropList()
        {
            try
            {
                ShowMainViewContent<DropMainView, DropMainViewModel>(async vm =>
                {
                    await vm.InitializeAsync();
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// No callback and no try/catch, so any error while building the connection-lost screen
        /// reaches the caller.
        /// </summary>
        public void ConnectionLost()
        {
            ShowMainViewContent<ConnectionLostView, ConnectionLostViewModel>();
        }

        /// <summary>
        /// Aux method that shows MainWindowContent using new control and view model
        /// </summary>
        private void ShowMainViewContent<TView, TViewModel>(Action<TViewModel> onViewModelInit = null)
            where TView : ContentControl where TViewModel : ViewModelBase
        {
            // View and view model come from the service locator. The initializer runs before
            // DataContext is set, so bindings see the prefilled values on their first evaluation.
            var view = CommonServiceLocator.ServiceLocator.Current.GetInstance<TView>();
            var viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<TViewModel>();

            if (onViewModelInit != null)
                onViewModelInit(viewModel);

            view.DataContext = viewModel;

            // Each main view is given a white background brush.
            view.Background = new SolidColorBrush(Colors.White);

            // Signed-in state is inferred from the view type. Only the drop list counts, so the
            // auth, loading, welcome and connection-lost screens all set IsSignedIn to false.
            IsSignedIn = view.GetType().Equals(typeof(DropMainView));

            // IsPro is read from the current account plan only for the drop list; other screens
            // leave its last value in place.
            if (IsSignedIn)
            {
                var _sessionManager = _appContext.Value;
                IsPro = _sessionManager.Session.Account.Plan.IsPro;
            }
            // The main window is reset to the fixed main size before the content swap.
            ConfigureMainWindow();

            // ClearContent detaches the old view and disposes its view model before the new view
            // is assigned.
            ClearContent();
            MainWindow.WindowContent = view;
            // The border colour is set again on every swap.
            MainWindow.MainBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(240, 240, 240));
            
            // The floating icon follows the drop list. It is shown with the list (if enabled in
            // settings) and closed for any other screen, and that close can trigger the one-time
            // hotkey reminder.
            if (view is DropMainView)
                ShowFloatingIcon();
            else
                CloseFloatingIcon();
        }

        /// <summary>
        /// Applies the 412 by 516 constants to the main window and asks the flyout to resize to
        /// them. Does nothing while the flyout has no main window.
        /// </summary>
        public void ConfigureMainWindow()
        {
            if (_flyout.Main == null)
                return;

            _flyout.Main.Width = MAIN_WIDTH;
            _flyout.Main.Height = MAIN_HEIGHT;

            _flyout.Resize(_flyout.Main.Width, _flyout.Main.Height);
        }

        /// <summary>
        /// Removes the current main content and disposes its data context when it implements
        /// IDisposable. Content that is not a Control is left in place.
        /// </summary>
        private void ClearContent()
        {
            if (_flyout.Main == null)
                return;

            var contentControl = _flyout.Main.WindowContent as Control;

            if (contentControl != null)
            {
                // The data context is taken before WindowContent is cleared, because after that
                // the old control is no longer reachable from the window. It is disposed only once
                // the view has left the window.
                var disposableDataContext = contentControl.DataContext as IDisposable;
                _flyout.Main.WindowContent = null;

                if (disposableDataContext != null)
                    disposableDataContext.Dispose();
            }
        }

        /// <summary>
        /// Shows the icon only when the ShowFloatingIcon setting is on. IsFloatingIconVisible
        /// copies the manager's actual state rather than assuming the show worked.
        /// </summary>
        public void ShowFloatingIcon()
        {
            if (_settings.ShowFloatingIcon)
            {
                _iconManager.Show();
                IsFloatingIconVisible = _iconManager.IsShowing;
            }
        }

        /// <summary>
        /// Closes the icon only when it is showing. The first such close in this manager's
        /// lifetime, for a signed-in user, also pops a notification naming one random hotkey.
        /// </summary>
        public void CloseFloatingIcon()
        {
            if (_iconManager.IsShowing)
            {
                _iconManager.Close();
                IsFloatingIconVisible = _iconManager.IsShowing;

                var _sessionManager = _appContext.Value;
                if (!_hotkeyReminderShowed && _sessionManager != null && _sessionManager.IsSignedIn)
                {
                    var message = string.Empty;

                    // Random.Next(1, 8) returns 1 to 7 because the upper bound is excluded, so
                    // each of the seven cases can be picked and a sentence is always chosen.
                    // Example: 3 picks the ScreenRecordingHotKey text.
                    switch (new Random().Next(1, 8))
                    {
                        case 1:
                            message = _settings.ScreenshotHotKey + " to Take a Screenshot";
                            break;
                        case 2:
                            message = _settings.ScreenshotAndAnnotateHotKey + " to Take a Screenshot and Annotate";
                            break;
                        case 3:
                            message = _settings.ScreenRecordingHotKey + " to launch Recording";
                            break;
                        case 4:
                            message = _settings.StartRecordingHotKey + " to start Recording";
                            break;
                        case 5:
                            message = _settings.FinishRecordingHotKey + " to stop and save a Recording";
                            break;
                        case 6:
                            message = _settings.UploadClipboardContentHotKey + " to Upload Clipboard contents";
                            break;
                        case 7:
                            message = _settings.ToggleWindowHotKey + " to Toggle BrariVo";
                            break;
                    }

                    // The flag is set after ShowMessage, so if the notification call throws, a
                    // later close tries the reminder again.
                    _notification.Value.ShowMessage("BrariVo is still running.", "You can work using shortcuts such as " + message + " or click BrariVo icon on tray bar to launch the list of drops.", null, true);
                    _hotkeyReminderShowed = true;
                }
            }
        }

        #endregion Drop list

        #region Onboarding

        /// <summary>
        /// Set by LaunchOnboarding and cleared by FinishOnboarding. Sign-out and close-app use it
        /// to decide whether to close the onboarding window first.
        /// </summary>
        public bool IsOnboardingInProgress { get; set; }

        /// <summary>
        /// Keeps a single onboarding window: a second call only activates the existing one.
        /// IsOnboardingInProgress becomes true on every call, including when creating the window
        /// failed and was logged.
        /// </summary>
        public void LaunchOnboarding(bool automaticLaunch)
        {
            if (onboardingWindow == null)
            {
                try
                {
                    // The flyout is hidden before the onboarding window appears.
                    HideFlyout();

                    // Create and setup window
                    onboardingWindow = new OnboardingWindow();

                    // Create and setup viewmodel
                    var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<OnboardingViewModel>();
                    onboardingWindow.DataContext = vm;
                    onboardingWindow.Closed += OnboardingWindow_Closed;
                    onboardingWindow.Show();

                    // Tracking records Desktop for an automatic launch and Flyout for one started
                    // by LaunchOnboardingCommand, which passes false.
                    vm.TrackOnboardingLaunched(automaticLaunch ? CampaignMedium.Desktop : CampaignMedium.Flyout);
                }
                catch (Exception ex)
                {
                    _logger.Error(new BrariVoOnboardingException("Error occurred while showing Onboarding", ex), true);
                }
            }
            else
                onboardingWindow.Activate();

            IsOnboardingInProgress = true;
        }

        /// <summary>
        /// Closes the window and clears the flag. It then adds the current account ID to
        /// OnboardingDoneList and saves the settings, once per account, and finally shows the
        /// flyout. Being async void, errors after the save await are only logged here.
        /// </summary>
        public async void FinishOnboarding()
        {
            try
            {
                // A finish with no onboarding in progress does nothing: the flyout is not shown and
                // nothing is saved.
                if (!IsOnboardingInProgress)
                    return;
                CloseOnboardingWindow();
                IsOnboardingInProgress = false;
                var _sessionManager = _appContext.Value;
                // Set the cloudId (logged on account) to not show the Onboarding again
                if (_sessionManager != null && !_settings.OnboardingDoneList.Contains(_sessionManager.Session.Account.ID))
                {
                    _settings.OnboardingDoneList.Add(_sessionManager.Session.Account.ID);
                    await _settings.SaveAsync();
                }
                _flyout.Show();
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoOnboardingException("Error occurred while finishing Onboarding", ex), true);
            }
        }

        /// <summary>
        /// Unhooks Closed before closing so OnboardingWindow_Closed does not run SkipCommand for a
        /// close made by code. Returns quietly when no window is open.
        /// </summary>
        public void CloseOnboardingWindow()
        {
            if (onboardingWindow == null)
                return;

            onboardingWindow.Closed -= OnboardingWindow_Closed;
            onboardingWindow.Close();
            onboardingWindow = null;
        }

        /// <summary>
        /// Only a close by the window's title-bar X gets here (CloseOnboardingWindow unhooks this
        /// first): the closed window is forgotten and onboarding ends as Skip ends it.
        /// </summary>
        private void OnboardingWindow_Closed(object sender, EventArgs e)
        {
            onboardingWindow = null;
            ((OnboardingViewModel)((OnboardingWindow)sender).DataContext).SkipCommand.Execute(null);
        }

        #endregion Onboarding

        #region Screenshot coachmark

        /// <summary>
        /// Reads and writes the flag kept by the flyout; this manager holds no copy of it.
        /// </summary>
        public bool IsScreenshotCoachingShowing
        {
            get { return _flyout.ScreenshotCoachingShowing; }
            set { _flyout.ScreenshotCoachingShowing = value; }
        }

        /// <summary>
        /// The caller's view model is kept only when it is a DropMainViewModel, otherwise
        /// dropMainVM becomes null, so FinishScreenshotCoachmark can clear its active flag. The
        /// coachmark view model is created on the first show and reused afterwards.
        /// </summary>
        public void ShowScreenshotCoachmarkWindow(object viewModel)
        {
            try
            {
                dropMainVM = viewModel as DropMainViewModel;

                if (MainWindow.CoachmarkScreenshotView.DataContext == null)
                {
                    // Create and setup viewmodel
                    var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<CoachmarkScreenshotViewModel>();
                    MainWindow.CoachmarkScreenshotView.DataContext = vm;
                }

                IsScreenshotCoachingShowing = true;
                MainWindow.ScreenshotCoachmarkPopup.IsOpen = true;
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoCoachmarkException("Error while showing Screenshot Coachmark", ex), true);
            }
        }

        /// <summary>
        /// A click outside the coachmark only hides the popup. The showing flag, keyboard listening
        /// and done list are left as they are.
        /// </summary>
        private void _flyout_OnScreenshotCoachingOutsideClick(object sender, EventArgs e)
        {
            HideScreenshotCoachmarkWindow();
        }

        /// <summary>
        /// Closing runs first, outside the try, and shows the flyout again. Then the drop list's
        /// coachmark flag is cleared and the account ID is recorded in CoachmarkScreenshotDoneList
        /// and saved, once per account.
        /// </summary>
        public async void FinishScreenshotCoachmark()
        {
            CloseScreenshotCoachmarkWindow();

            try
            {
                if (dropMainVM != null)
                    dropMainVM.IsScreenshotCoachmarkActive = false;

                var _sessionManager = _appContext.Value;
                if (_sessionManager != null && !_settings.CoachmarkScreenshotDoneList.Contains(_sessionManager.Session.Account.ID))
                {
                    _settings.CoachmarkScreenshotDoneList.Add(_sessionManager.Session.Account.ID);
                    await _settings.SaveAsync();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoCoachmarkException("Error while finishing Screenshot Coachmark", ex), true);
            }
        }

        /// <summary>
        /// Clears the flag before releasing the coachmark keyboard listener. If the coachmark was
        /// never shown, its DataContext is null and the call throws; the error is logged and the
        /// popup is neither hidden nor the flyout shown.
        /// </summary>
        public void CloseScreenshotCoachmarkWindow()
        {
            try
            {
                IsScreenshotCoachingShowing = false;
                ((CoachmarkScreenshotViewModel)MainWindow.CoachmarkScreenshotView.DataContext).ReleaseKeyboardListening();

                HideScreenshotCoachmarkWindow();
                ShowFlyout();
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoCoachmarkException("Error while closing Screenshot Coachmark window", ex), true);
            }
        }

        /// <summary>
        /// Only closes the popup. HideFlyout calls this, so hiding the flyout also closes the
        /// popup.
        /// </summary>
        public void HideScreenshotCoachmarkWindow()
        {
            MainWindow.ScreenshotCoachmarkPopup.IsOpen = false;
        }
        #endregion Screenshot coachmark

        /// <summary>
        /// Modal dialog with no initializer; errors are logged as screenshot failures.
        /// </summary>
        public void ConfirmAutoScreenshot()
        {
            try
            {
                ShowWindow<ConfirmAutoScreenshotView, ConfirmAutoScreenshotViewModel>(null, null, null);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoScreenshotException("Failed to confirm auto screenshot.", ex), true);
            }
        }

        #region Notes

        /// <summary>
        /// Opens the note dialog modally. It is reached through ExecuteCreateNote, which checks
        /// sign-in first.
        /// </summary>
        private void CreateNote()
        {
            ShowWindow<NoteView, NoteViewModel>(null, null, null);
        }
        #endregion Notes

        #region Drop sharing

        /// <summary>
        /// Initialize(drop) serves as the init predicate. Its bool result decides whether the modal
        /// window is shown at all; false means nothing appears and ShowWindow returns null.
        /// </summary>
        public void Comments(DropItem drop)
        {
            ShowWindow<CommentListView, CommentListViewModel>(vm => vm.Initialize(drop), null, null);
        }

        /// <summary>
        /// Same pattern as Comments: a false Initialize result keeps the dialog from showing.
        /// </summary>
        public void ShareDrop(DropItem drop)
        {
            ShowWindow<DropShareViaEmailView, DropShareViaEmailViewModel>(vm => vm.Initialize(drop), null, null);
        }

        public void SecureDrop(DropItem drop)
        {
            ShowWindow<DropSecurityView, DropSecurityViewModel>(vm => vm.Initialize(drop), null, null);
        }

        /// <summary>
        /// Saves a drop to a user-chosen path. It copies from the local cache when the cached file
        /// exists and can be opened exclusively, and otherwise goes through the shared download
        /// queue window.
        /// </summary>
        public void DownloadFile(DropItem obj)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = obj.Data.Name;
            saveFileDialog.OverwritePrompt = true;
            // The filter offers only the drop's own extension. For "report.pdf" the extension is
            // ".pdf" and the filter is "BrariVo drop (.pdf)|*.pdf". A name with no extension gives
            // an empty extension and the pattern "*".
            var fileExtension = Path.GetExtension(obj.Data.Name);
            saveFileDialog.DefaultExt = fileExtension;
            saveFileDialog.Filter = $@"BrariVo drop ({fileExtension})|*{fileExtension}";

            ShowFlyout();

            var result = saveFileDialog.ShowDialog();

            // result is a nullable bool. Only an explicit true continues; cancelling or closing
            // the dialog gives false.
            if (result.HasValue && result == true)
            {
                var filename = saveFileDialog.FileName;

                // FileIsAvailable opens the cache with FileShare.None, so a cache file still held
                // open elsewhere is treated like a missing one and downloaded again.
                if (File.Exists(obj.CachePath) && FileIsAvailable(obj.CachePath))
                {
                    try
                    {
                        // Overwriting matches OverwritePrompt: the dialog has already asked the
                        // user about replacing an existing file.
                        File.Copy(obj.CachePath, filename, true);
                    }
                    catch (Exception ex)
                    {
                        _notification.Value.ShowError("Error", "An error occurred while trying to save file: " + ex.Message);
                        _logger.Error("Error trying to save drop to File System",
                            new BrariVoFileException("Exception while copying from cache to user path", ex), true);
                    }
                }
                else
                {
                    // The first download opens a non-modal FileDownloadView and keeps its view
                    // model. Because the window is non-modal, ShowWindow returns while it is open
                    // and the field gets set. Later downloads are enqueued into that instance, and
                    // its cancel callback clears the field so the next download opens a new
                    // window.
                    if (_fileDownloadViewModel == null)
                        _fileDownloadViewModel = ShowWindow<FileDownloadView, FileDownloadViewModel>(vm =>
                        {
                            DownloadItem item = CommonServiceLocator.ServiceLocator.Current.GetInstance<DownloadItem>();
                            item.Item = obj;
                            item.OutputPath = filename;
                            vm.Enqueue(item);
                            return true;
                        }, null, vm => { _fileDownloadViewModel = null; }, modal: false);
                    else
                    {
                        DownloadItem item = CommonServiceLocator.ServiceLocator.Current.GetInstance<DownloadItem>();
                        item.Item = obj;
                        item.OutputPath = filename;
                        _fileDownloadViewModel.Enqueue(item);
                    }
                }
            }
        }
        #endregion Drop sharing

        #region About

        /// <summary>
        /// Modal, without initializer.
        /// </summary>
        public void About()
        {
            //Shows about modal dialog
            ShowWindow<AboutView, AboutViewModel>(null, null, null);
        }

        /// <summary>
        /// Non-modal, so the caller continues while the window stays open.
        /// </summary>
        public void WhatsNew()
        {
            ShowWindow<WhatsNewView, WhatsNewViewModel>(null, null, null, modal: false);
        }
        #endregion About

        #region Support

        /// <summary>
        /// Signed-in users get the support dialog. Otherwise the default mail client opens for the
        /// configured support address, and a failure there is logged.
        /// </summary>
        public void Support()
        {
            if (_appContext.Value.IsSignedIn)
                ShowWindow<GetSupportView, GetSupportViewModel>(null, null, null);
            else
            {
                try
                {
                    var browser = CommonServiceLocator.ServiceLocator.Current.GetInstance<IClientBrowser>();
                    var constants = CommonServiceLocator.ServiceLocator.Current.GetInstance<IConstants>();
                    browser.Email(constants.SupportEmail);
                }
                catch (Exception ex)
                {
                    _logger.Error(new Exception("Error launching user's default email client to request support", ex), true);
                }
            }
        }
        #endregion Support

        #region Team

        /// <summary>
        /// The lambda always returns true, so the invite dialog shows whenever Initialize does not
        /// throw.
        /// </summary>
        public void InviteMember(BrariVoTeam team)
        {
            ShowWindow<InviteMemberView, InviteMemberViewModel>(vm =>
                    {
                        vm.Initialize(team);
                        return true;
                    },
                    null,
                    null);
        }

        #endregion Team

        #region Upgrade to Pro plan

        /// <summary>
        /// Queued on the UI dispatcher with BeginInvoke, so the call returns before the dialog
        /// exists. Uses the WindowDialogUpgrade window type, and the dialog appears only if
        /// Initialize(ex) returns true.
        /// </summary>
        public void ShowUpgradeToPro(UploadLimitException ex)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowWindow<UpgradeToProView, UpgradeToProViewModel, WindowDialogUpgrade>(vm =>
                {
                    // "Should" return false if not initialized
                    return vm.Initialize(ex);
                }, null, null);
            }));
        }

        #endregion Upgrade to Pro plan

        #region Only in Pro

        /// <summary>
        /// Same queued pattern as ShowUpgradeToPro with the default window type; funcionName is
        /// handed to the view model unchanged.
        /// </summary>
        public void ShowOnlyInPro(string funcionName)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowWindow<OnlyInProView, OnlyInProViewModel>(vm =>
                {
                    // "Should" return false if not initialized
                    return vm.Initialize(funcionName);
                }, null, null);
            }));
        }

        #endregion Only in Pro

        #region Settings

        /// <summary>
        /// selectedTabIndex defaults to 0. The initializer sets the tab before DataContext is
        /// assigned and always returns true.
        /// </summary>
        public void Settings(int selectedTabIndex = 0)
        {
            try
            {
                ShowWindow<SettingsView, SettingsViewModel>(vm => { vm.SelectedTabIndex = selectedTabIndex; return true; }, null, null);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoSettingsException("Failed to configure settings.", ex), true);
            }
        }

        #endregion Settings

        #region Diagnostics

        /// <summary>
        /// Modal network diagnostics dialog; errors are logged under the settings exception type.
        /// </summary>
        public void Diagnostics()
        {
            try
            {
                ShowWindow<NetworkDiagnosticToolView, NetworkDiagnosticToolViewModel>(null, null, null);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoSettingsException("Failed to launch diagnostics tool.", ex), true);
            }
        }

        #endregion Diagnostics

        #region Server Message

        /// <summary>
        /// Queued on the dispatcher like the upgrade prompt. sender is not used, and a false
        /// Initialize(message) suppresses the popup.
        /// </summary>
        public void ShowPopupServerMessage(object sender, ServerMessageItem message)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowWindow<PopupServerMessageView, PopupServerMessageViewModel>(vm =>
                {
                    // "Should" return false if not initialized
                    return vm.Initialize(message);
                }, null, null);
            }));
        }

        #endregion Server Message

        #region Message Box

        /// <summary>
        /// General modal message box. The initializer fills title and body and always returns true.
        /// </summary>
        public void ShowMessageBox(string header, string message)
        {
            ShowWindow<MessageBoxView, MessageBoxViewModel>(vm =>
            {
                vm.Title = header;
                vm.Message = message;
                return true;
            }, null, null);
        }
        #endregion Message Box

        /// <summary>
        /// Modal dialog with an optional screen location and size. Without a size it sizes to
        /// content, and a location switches startup to manual placement; it does not track
        /// _openedWindow.
        /// </summary>
        private void ShowWindow<TView, TViewModel>(Point? location, Size? size)
            where TView : ContentControl where TViewModel : WindowViewModelBase
        {
            var window = new WindowDialog();
            window.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            window.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;

            if (_flyout.Main != null && _flyout.Main.IsLoaded)
                window.Owner = _flyout.Main;

            if (size.HasValue)
            {
                window.Width = size.Value.Width;
                window.Height = size.Value.Height;
            }
            else
            {
                window.SizeToContent = SizeToContent.WidthAndHeight;
            }

            if (location.HasValue)
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                var p = window.PointFromScreen(location.Value);
                window.Left = p.X;
                window.Top = p.Y;
            }

            TView view = CommonServiceLocator.ServiceLocator.Current.GetInstance<TView>();
            TViewModel viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<TViewModel>();

            viewModel.Complete += (s, e) =>
            {
                window.Close();
            };

            viewModel.Cancel += (s, e) =>
            {
                window.Close();
            };

            window.DataContext = viewModel;

            window.WindowContent = view;

            window.ShowDialog();
        }

        /// <summary>
        /// Variant whose initializer is awaited before showing. The window is modal, and Complete
        /// or Cancel closes it and clears _openedWindow. It hooks no Closing cleanup, so the view
        /// model is not disposed here.
        /// </summary>
        private async Task<TViewModel> ShowWindow<TView, TViewModel, TWindow>(
            Func<TViewModel, Task<bool>> viewModelAfterInit = null)
            where TView : ContentControl where TViewModel : WindowViewModelBase where TWindow : WindowDialogBase, new()
        {
            var window = new TWindow();
            window.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            window.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            window.SizeToContent = SizeToContent.WidthAndHeight;

            if (_flyout.Main != null && _flyout.Main.IsLoaded)
                window.Owner = _flyout.Main;

            TView view = CommonServiceLocator.ServiceLocator.Current.GetInstance<TView>();
            TViewModel viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<TViewModel>();

            viewModel.Complete += (s, e) =>
            {
                window.Close();
                _openedWindow = null;
            };

            viewModel.Cancel += (s, e) =>
            {
                window.Close();
                _openedWindow = null;
            };

            bool init = true;

            // With no initializer, init stays true and the window shows.
            if (viewModelAfterInit != null)
                init = await viewModelAfterInit(viewModel);

            window.DataContext = viewModel;

            if (init)
            {
                window.WindowContent = view;
                _openedWindow = window;
                window.ShowDialog();
                return viewModel;
            }
            return null;
        }

        /// <summary>
        /// Shortcut for the common case: WindowDialog as the window type and no extra window setup.
        /// </summary>
        private TViewModel ShowWindow<TView, TViewModel>(Func<TViewModel, bool> viewModelAfterInit = null, Action<TViewModel> onComplete = null, Action<TViewModel> onCancel = null, bool modal = true)
            where TView : ContentControl where TViewModel : WindowViewModelBase
        {
            return ShowWindow<TView, TViewModel, WindowDialog>(viewModelAfterInit, onComplete, onCancel, null, modal);
        }

        /// <summary>
        /// Builds, wires and shows one dialog and returns its view model, or null when the
        /// initializer returns false. With modal true, ShowDialog blocks, so the returned view
        /// model belongs to a window that has already closed. With modal false, the method returns
        /// while the window is still open.
        /// </summary>
        private TViewModel ShowWindow<TView, TViewModel, TWindow>(Func<TViewModel, bool> viewModelAfterInit = null, Action<TViewModel> onComplete = null, Action<TViewModel> onCancel = null, Action<TWindow> windowSetup = null, bool modal = true)
            where TView : ContentControl where TViewModel : WindowViewModelBase where TWindow : WindowDialogBase, new()
        {
            var window = new TWindow();
            window.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            window.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            window.SizeToContent = SizeToContent.WidthAndHeight;

            // The flyout becomes owner only once it is loaded, since WPF refuses as owner a window
            // that has not been shown. Otherwise the dialog stands alone.
            if (_flyout.Main != null && _flyout.Main.IsLoaded)
                window.Owner = _flyout.Main;

            // windowSetup runs after the alignment, sizing and owner defaults, so it can override
            // them.
            if (windowSetup != null)
                windowSetup(window);

            TView view = CommonServiceLocator.ServiceLocator.Current.GetInstance<TView>();
            TViewModel viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<TViewModel>();

            // Complete runs onComplete with the sender cast to the view model before closing. The
            // Closing handler below then disposes the view model.
            viewModel.Complete += (s, e) =>
            {
                var vm = (TViewModel)s;
                if (onComplete != null)
                    onComplete(vm);
                window.Close();
                _openedWindow = null;
            };

            // Cancel runs onCancel with the captured view model before closing.
            viewModel.Cancel += (s, e) =>
            {
                var vm = (TViewModel)s;
                if (onCancel != null)
                    onCancel(viewModel);
                window.Close();
                _openedWindow = null;
            };

            bool init = true;

            // The initializer runs before DataContext is set. A false result skips showing, and
            // the method returns null.
            if (viewModelAfterInit != null)
                init = viewModelAfterInit(viewModel);

            window.DataContext = viewModel;

            // On any close, whether by command or by the user, the view model is disposed when it
            // implements IDisposable. Content and data context are then cleared and _openedWindow
            // is reset.
            window.Closing += (s, e) =>
            {
                var w = (TWindow)s;
                if (viewModel is IDisposable)
                    ((IDisposable)viewModel).Dispose();
                w.WindowContent = null;
                w.DataContext = null;
                _openedWindow = null;
            };

            if (init)
            {
                window.WindowContent = view;
                _openedWindow = window;
                // _openedWindow is set before showing so ExitApp can close this dialog while it is
                // open.
                window.Activate();

                if (modal)
                    window.ShowDialog();
                else
                    window.Show();

                return viewModel;
            }

            return null;
        }

        #region Main AppLogic

        /// <summary>
        /// Closes the last dialog tracked in _openedWindow and empties the annotate registry
        /// without closing those windows. It then shuts the application down; Shutdown runs even
        /// when closing throws, because the catch only logs.
        /// </summary>
        public void ExitApp()
        {
            try
            {
                if (_openedWindow != null)
                    _openedWindow.Close();
                _annotateWindows.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, true);
            }
            Application.Current.Shutdown();
        }

        #region Capture screenshot and screen records

        #region Screenshot

        /// <summary>
        /// Starts an area screenshot. It returns at once while the gate is closed, so a request
        /// made while another capture holds the gate does nothing. Otherwise it closes the gate,
        /// hides the flyout and configures the ScreenshotViewModel from the locator.
        /// </summary>
        private void Screenshot(bool shareAfterUpload = false, bool annotateAfterUpload = false)
        {
            try
            {
                if (!allowOpenOverlay)
                    return;
                DisableOverlay();
                HideFlyout();

                ScreenshotViewModel vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<ScreenshotViewModel>();
                vm.ShareAfterUpload = shareAfterUpload;

                bool launchViewer = false;

                ISessionManager _sessionManager = _appContext.Value;
                if (_sessionManager != null && _sessionManager.IsSignedIn)
                {
                    // The launch-viewer preference is stored per user and looked up by account ID.
                    // No entry, or no signed-in session, leaves launchViewer false.
                    LaunchViewerPreference launchViewerPref = _settings.LaunchViewerUsersPreferences.Find(x => x.UserId == _sessionManager.Session.Account.ID);
                    if (launchViewerPref != null)
                        launchViewer = launchViewerPref.LaunchViewer;
                }

                // Annotation after upload happens when the caller asks for it or the user's
                // preference does. Example: ExecuteScreenshot passes false, but a stored
                // LaunchViewer of true still sets AnnotateAfterUpload.
                vm.AnnotateAfterUpload = annotateAfterUpload || launchViewer;
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoScreenshotException("Failed to take screenshot.", ex), true);
            }
        }
        #endregion Screenshot

        #region Delayed Screenshot

        /// <summary>
        /// Closes the gate and starts a countdown view model; when the countdown elapses, the
        /// regular area screenshot runs. A failure while setting up reopens the gate.
        /// </summary>
        private void DelayedScreenshot()
        {
            try
            {
                if (!allowOpenOverlay)
                    return;
                DisableOverlay();
                try
                {
                    HideFlyout();
                    var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<DelayedScreenshotViewModel>();
                    // After the countdown the area selection opens as for a plain screenshot.
                    vm.Elapsed += (s, e) =>
                    {
                        // EnableOverlay must come before Screenshot. The gate was closed when the
                        // countdown started, and Screenshot returns early while it is closed.
                        EnableOverlay();
                        Screenshot();
                    };
                    vm.Start();
                }
                catch
                {
                    // Reopening here keeps a failed setup from leaving every later capture stopped
                    // at the allowOpenOverlay check.
                    EnableOverlay();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoScreenshotException("Failed to take delayed screenshot.", ex), true);
            }
        }
        #endregion Delayed Screenshot

        #region Window Screenshot

        /// <summary>
        /// Window-picking screenshot for signed-in users only. The ScreenshotViewModel is switched
        /// to window selection, and annotation follows only the stored preference, since there is
        /// no annotate parameter.
        /// </summary>
        private void WindowScreenshot()
        {
            try
            {
                ISessionManager _sessionManager = _appContext.Value;
                if (_sessionManager != null && _sessionManager.IsSignedIn)
                {
                    if (!allowOpenOverlay)
                        return;

                    DisableOverlay();

                    try
                    {
                        HideFlyout();

                        var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<ScreenshotViewModel>();
                        vm.ChangeToWindowSelector();
                        LaunchViewerPreference launchViewerPref = _settings.LaunchViewerUsersPreferences.Find(x => x.UserId == _sessionManager.Session.Account.ID);
                        bool launchViewer = false;

                        if (launchViewerPref != null)
                            launchViewer = launchViewerPref.LaunchViewer;

                        vm.AnnotateAfterUpload = launchViewer;
                    }
                    catch
                    {
                        // Same reopening as in DelayedScreenshot when setup fails.
                        EnableOverlay();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoScreenshotException("Failed to take window screenshot.", ex), true);
            }
        }
        #endregion Window Screenshot

        #region TakeFullScreenScreenShot (Invoked by PrtScr & Toolbar)
        /// <summary>
        /// Captures the whole virtual screen with no selection overlay, so it neither checks nor
        /// closes allowOpenOverlay. The captured image goes to the clipboard first. It then either
        /// opens the annotate window, when the launch-viewer preference is on, or uploads with the
        /// PrintScreen source unless Print Screen is temporarily disabled.
        /// </summary>
        private async void TakeFullScreenScreenShot()
        {
            try
            {
                ISessionManager _sessionManager = _appContext.Value;
                if (_sessionManager != null && _sessionManager.IsSignedIn)
                {
                    // The tracking event is awaited before the capture, so the screen is grabbed
                    // only after it completes.
                    await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().ScreenshotStarted(CampaignMedium.Desktop, ScreenshotStartedType.ScreenshotBasic);

                    var launchViewerPref = _settings.LaunchViewerUsersPreferences.Find(x => x.UserId == _sessionManager.Session.Account.ID);
                    bool launchViewer = false;

                    if (launchViewerPref != null)
                        launchViewer = launchViewerPref.LaunchViewer;

                    var image = await _screen.Value.CopyVirtualScreen(true);
                    CommonServiceLocator.ServiceLocator.Current.GetInstance<IClipboard>().SetClipboardFromImage(image);

                    if (launchViewer)
                    {
                        // A null image skips annotation; the upload branch passes the image on as
                        // returned.
                        if (image != null)
                            Annotate(image);
                    }
                    else if (!_settings.IsPrintScreenTemporarilyDisabled)
                        await _dropCreator.Value.UploadImage(image, BrariVo.Data.Model.UploadSource.PrintScreen);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoScreenshotException("Failed to capture full screen.", ex), true);
            }
        }
        #endregion

        #region Screen Recording

        /// <summary>
        /// The work is handed to BrariVoApplication.InvokeOnDispatcher with Normal priority. The
        /// resolved view model is kept in vm, which the start and finish shortcuts inspect later.
        /// </summary>
        private void ScreenRecording(bool webcamMode = false)
        {
            BrariVoApplication.InvokeOnDispatcher(DispatcherPriority.Normal, (Action)(() =>
            {
                try
                {
                    if (!allowOpenOverlay)
                        return;

                    DisableOverlay();

                    try
                    {
                        HideFlyout();

                        // vm is replaced on each launch, so the start and finish shortcuts act on
                        // the latest recording view. The webcam init runs when webcam mode is
                        // requested, or when picture-in-picture is on and the default recording
                        // mode is full screen.
                        vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<ScreenRecordingViewModel>();

                        // If user has selected "PictureInPicture", valid only for full screen mode
                        if (webcamMode || (_settings.PictureInPictureOn && _settings.DefaultRecordingMode == RecordingMode.FullScreen))
                            vm.InitWebcamMode(webcamMode);
                    }
                    catch
                    {
                        EnableOverlay();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(new BrariVoScreenRecordingException("Failed to launch screen recording.", ex), true);
                }
            }));
        }
        #endregion Screen Recording

        #region Screen Recording Command keys (start, finish)

        /// <summary>
        /// Start/pause toggle for the start-recording hotkey. Without an open recording view (vm
        /// null or its Toolbar null) it opens one in full-screen mode and tracks the shortcut. With
        /// a toolbar it starts when not recording or paused, and pauses an active recording.
        /// </summary>
        public void ExecuteStartScreenRecording()
        {
            BrariVoApplication.InvokeOnDispatcher(DispatcherPriority.Normal, () =>
            {
                if (!EnsureSignedIn()) return;

                try
                {
                    // No recording view is open, so open one in full screen and track the
                    // shortcut. ScreenRecording() only queues the view, so the tracking does not
                    // go through vm.
                    if (vm == null || (vm != null && vm.Toolbar == null))
                    {
                        // Open full screen mode
                        ScreenRecording();
                        CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().ScreenRecordingViewOpened(CampaignMedium.Shortcut);
                    }
                    else
                    {
                        var x = vm.SelectedArea;

                        // Example: recording and paused takes the first branch, so StartRecording
                        // is called on the toolbar manager's toolbar. Recording and not paused
                        // goes to the pause command with Shortcut as parameter.
                        if (!vm.Toolbar.IsRecording || vm.Toolbar.IsPaused)
                        {
                            if (vm.ToolbarManager.Toolbar != null)
                                vm.ToolbarManager.Toolbar.StartRecording();
                        }
                        else
                        {
                            x = vm.SelectedArea;

                            if (vm.Toolbar.IsRecording && !vm.Toolbar.IsPaused)
                                vm.Toolbar.PauseCommand.Execute(CampaignMedium.Shortcut);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(new BrariVoScreenRecordingException("Failed to start screen recording.", ex), true);
                }
            });
        }

        /// <summary>
        /// Finish hotkey. With no open recording view it opens one, exactly as the start hotkey
        /// does. With a toolbar it runs the finish command only while recording and does nothing
        /// otherwise.
        /// </summary>
        public void ExecuteFinishScreenRecording()
        {
            BrariVoApplication.InvokeOnDispatcher(DispatcherPriority.Normal, () =>
            {
                if (!EnsureSignedIn()) return;

                try
                {
                    if (vm == null || (vm != null && vm.Toolbar == null))
                    {
                        ScreenRecording();
                        CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().ScreenRecordingViewOpened(CampaignMedium.Shortcut);
                    }
                    else
                    {
                        var x = vm.SelectedArea;

                        if (vm.Toolbar.IsRecording)
                            vm.Toolbar.FinishCommand.Execute(CampaignMedium.Shortcut);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(new BrariVoScreenRecordingException("Failed to finish screen recording.", ex), true);
                }
            });
        }

        #endregion Screen Recording Command keys (start, finish)

        #region Selfie

        /// <summary>
        /// Webcam capture is the recording flow with webcamMode true.
        /// </summary>
        private void Selfie()
        {
            ScreenRecording(true);
        }
        #endregion Selfie
        #endregion Capture screenshot and screen records

        #region Annotate

        /// <summary>
        /// Opens an annotate window for an in-memory bitmap and registers it. A failed open returns
        /// null, and registering null then fails on window.Id, which is caught and logged inside
        /// RegisterAnnotateWindow.
        /// </summary>
        public async void Annotate(System.Drawing.Bitmap bitmap)
        {
            try
            {
                RegisterAnnotateWindow(await OpenAnnotate(bitmap));
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to annotate bitmap.", ex), true);
            }
        }

        /// <summary>
        /// Opens the viewer for a drop, activating an existing window when one matches. Otherwise
        /// it makes sure an annotatable drop has a readable local file, then opens and registers a
        /// new window.
        /// </summary>
        public async void Annotate(DropItem dropItem)
        {
            try
            {
                foreach (KeyValuePair<string, IAnnotateWindow> kvp in _annotateWindows)
                {
                    Guid guidDropId;
                    // First match: a registered window whose Id parses as a Guid and whose Name
                    // equals the drop's file name without extension. Example: drop "mockup.png"
                    // matches a window named "mockup" with a Guid Id.
                    if (Guid.TryParse(kvp.Value.Id, out guidDropId) && kvp.Value.Name.Equals(Path.GetFileNameWithoutExtension(dropItem.Data.Name)))
                    {
                        kvp.Value.Activate();
                        return;
                    }
                }
                // Second match: a window registered under the drop's Id converted to a string.
                var dropUri = dropItem.Data.Id.ToString();
                if (_annotateWindows.ContainsKey(dropUri))
                {
                    _annotateWindows[dropUri].Activate();
                    return;
                }

                // A download is queued only for annotatable drops whose cache file is missing or
                // cannot be opened exclusively. Other drops open with their current CachePath.
                if (dropItem.Data.IsAnnotable && (!File.Exists(dropItem.CachePath) || !FileIsAvailable(dropItem.CachePath)))
                {
                    // The download target is a new .png with a Guid name in PluginResult.TempPath.
                    string tempPath = Path.Combine(PluginResult.TempPath, string.Concat(Guid.NewGuid(), ".png"));

                    // Uses the same single download window and queue as DownloadFile.
                    if (_fileDownloadViewModel == null)
                        _fileDownloadViewModel = ShowWindow<FileDownloadView, FileDownloadViewModel>(vm =>
                        {
                            DownloadItem item = CommonServiceLocator.ServiceLocator.Current.GetInstance<DownloadItem>();
                            item.Item = dropItem;
                            item.OutputPath = tempPath;
                            vm.Enqueue(item);
                            return true;
                        }, null, vm => { _fileDownloadViewModel = null; }, modal: false);
                    else
                    {
                        DownloadItem item = CommonServiceLocator.ServiceLocator.Current.GetInstance<DownloadItem>();
                        item.Item = dropItem;
                        item.OutputPath = tempPath;
                        _fileDownloadViewModel.Enqueue(item);
                    }

                    // CachePath is redirected to the temp file right after queueing, so the
                    // annotate window receives the new path. The window opens without waiting for
                    // the download to finish.
                    dropItem.CachePath = tempPath;
                }

                IAnnotateWindow window = await OpenAnnotate(dropItem);

                RegisterAnnotateWindow(window);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to launch drop viewer.", ex), true);
            }
        }

        /// <summary>
        /// Resolves an annotate window, shows it, then awaits its initialization with the data and
        /// this manager. Closed is hooked only after initialization succeeds, and any failure is
        /// logged and yields null.
        /// </summary>
        private async Task<IAnnotateWindow> OpenAnnotate(object data)
        {
            try
            {
                IAnnotateWindow window = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAnnotateWindow>();

                if (window == null)
                    return null;

                window.Show();
                await window.Initialize(data, this);
                window.Closed += Window_Closed;
                HideFlyout();
                return window;
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to open annotate.", ex), true);
                return null;
            }
        }

        /// <summary>
        /// Unhooks itself and drops the window from the registry by its current Id.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                var window = (IAnnotateWindow)sender;
                window.Closed -= Window_Closed;
                UnRegisterAnnotateWindow(window);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to close window.", ex), true);
            }
        }

        /// <summary>
        /// Adds the window under its Id unless that key is already present, so for a duplicate Id
        /// the first window stays registered.
        /// </summary>
        private void RegisterAnnotateWindow(IAnnotateWindow window)
        {
            try
            {
                if (!_annotateWindows.ContainsKey(window.Id))
                    _annotateWindows.Add(window.Id, window);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to register annotate window.", ex), true);
            }
        }

        /// <summary>
        /// Removing an Id that is not present does nothing.
        /// </summary>
        private void UnRegisterAnnotateWindow(IAnnotateWindow window)
        {
            try
            {
                _annotateWindows.Remove(window.Id);
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to unregister annotate window.", ex), true);
            }
        }

        /// <summary>
        /// Called from ShowFlyout, so opening the flyout brings every registered annotate window to
        /// the front.
        /// </summary>
        private void ActivateAnnotationWindows()
        {
            try
            {
                foreach (KeyValuePair<string, IAnnotateWindow> kvp in _annotateWindows)
                {
                    // Annotate windows are cast to Window, so every IAnnotateWindow
                    // implementation must derive from Window. Minimized ones are restored before
                    // activation.
                    if (((Window)kvp.Value).WindowState == System.Windows.WindowState.Minimized)
                        ((Window)kvp.Value).WindowState = System.Windows.WindowState.Normal;
                    kvp.Value.Activate();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to activate annotation windows.", ex), true);
            }
        }

        /// <summary>
        /// Re-keys a registered window from previousId to its current Id, and an unknown previousId
        /// does nothing. If the new Id is already a key, Add throws after the old entry has been
        /// removed, and the error is logged.
        /// </summary>
        public void UpdateWindowReference(string previousId)
        {
            try
            {
                IAnnotateWindow window;
                _annotateWindows.TryGetValue(previousId, out window);
                if (window != null)
                {
                    _annotateWindows.Remove(previousId);
                    _annotateWindows.Add(window.Id, window);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new BrariVoAnnotationException("Failed to update window reference.", ex), true);
            }
        }
        #endregion Annotate

        /// <summary>
        /// Searches the drop list only while the main window shows DropMainView. For any other
        /// screen, or when no drop has this Id, it returns null.
        /// </summary>
        public DropItem GetDropItemById(long dropId)
        {
            if (MainWindow.WindowContent != null && MainWindow.WindowContent is DropMainView)
                return ((DropMainViewModel)((DropMainView)MainWindow.WindowContent).DataContext).DropList.Drops
                                                                          .Where(x => x.Data.Id == dropId).FirstOrDefault();
            return null;
        }

        /// <summary>
        /// Reports whether the file can be opened for reading with no sharing. Any exception, such
        /// as a missing file, a handle held elsewhere or denied access, gives false; the test
        /// stream is closed in finally.
        /// </summary>
        private bool FileIsAvailable(string filename)
        {
            FileStream stream = null;

            try
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return true;
        }

        #region Send Log
        /// <summary>
        /// async void wrapper so the command can start the upload without awaiting it.
        /// </summary>
        public async void SendLog()
        {
            await SendLogAsync();
        }

        /// <summary>
        /// Stops the log listeners, uploads every file under the log folder as one drop with the
        /// Flyout source, and opens the share dialog for it. It then restarts listening, and any
        /// exception is swallowed.
        /// </summary>
        private async Task SendLogAsync()
        {
            try
            {
                ILogListener listener = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogListener>();
                listener.Stop(false);     // Stop all listeners

                var item = await _dropCreator.Value.UploadFiles(GetLogFiles(), BrariVo.Data.Model.UploadSource.Flyout);
                // ShareDrop shows a modal dialog, so listener.Start is reached only after that
                // dialog closes.
                ShareDrop(item);

                await listener.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every file in the log folder and its subfolders, of any extension.
        /// </summary>
        private string[] GetLogFiles()
        {
            return Directory.GetFiles(GetLogDir(), "*.*", SearchOption.AllDirectories);
        }

        private string GetLogDir()
        {
            System.Environment.SpecialFolder specialFolder = System.Environment.SpecialFolder.LocalApplicationData;
            string folderPath = System.Environment.GetFolderPath(specialFolder);
            // Resolves to BrariVo\Log under local application data. The folder is created when
            // missing so GetFiles does not throw.
            folderPath = Path.Combine(folderPath, "BrariVo", "Log");

            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            return folderPath;
        }

        #endregion Send Log

        public void EnablePlugins()
        {
        }

        public void TriggerPlugin()
        {
        }

        #region IsShowing, AllowDrop
        public IntPtr LastClickedWindow => _flyout.LastClickedWindow;

        public bool IsShowing => _flyout.IsMainWindowShowing;

        public bool AllowDrop => _flyout.AllowDropFile;
        #endregion IsShowing, AllowDrop

        #region Overlay
        /// <summary>
        /// Opens the static capture gate; DisableOverlay below closes it. The constructor opens it
        /// at startup.
        /// </summary>
        public void EnableOverlay()
        {
            allowOpenOverlay = true;
        }

        public void DisableOverlay()
        {
            allowOpenOverlay = false;
        }
        #endregion Overlay

        #region ShowMainModal, HideMainModal, Navigate
        /// <summary>
        /// Hides a visible flyout. Otherwise it tracks the open with Shortcut as medium and shows
        /// it; it reads _flyout.Main directly, so the flyout must already have a main window.
        /// </summary>
        public void ToggleFlyout()
        {
            if (_flyout.Main.IsVisible)
            {
                HideFlyout();
            }
            else
            {
                var tracking = CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>();
                var sessionManager = _appContext.Value;

                // If user is not signed in it doesn't matter if browser is showing (sign in screen). 
                //The only important thing is if the app is opened from icon or hot key
                tracking.FileListOpened(CampaignMedium.Shortcut, sessionManager.IsSignedIn, IsShowing);
                ShowFlyout();
            }
        }

        /// <summary>
        /// Showing the flyout also restores and activates every annotate window.
        /// </summary>
        public void ShowFlyout()
        {
            _flyout.Show();
            ActivateAnnotationWindows();
        }

        /// <summary>
        /// This overload positions the flyout but leaves annotate windows alone.
        /// </summary>
        public void ShowFlyout(FloatingIconPosition position)
        {
            _flyout.Show(position);
        }

        /// <summary>
        /// Closes the coachmark popup before hiding the flyout.
        /// </summary>
        public void HideFlyout()
        {
            HideScreenshotCoachmarkWindow();
            _flyout.Hide();
        }

        /// <summary>
        /// HideOnDeactivated is set only when Main is not null; reading Main may create the window
        /// first.
        /// </summary>
        public void SetAutohiding(bool autoHide)
        {
            if (Main != null)
                ((MainWindow)Main).HideOnDeactivated = autoHide;
        }
        #endregion ShowMainModal, HideMainModal, Navigate

        #region Relocate, ShowContextMenu, HideContextMenu
        public void Relocate(double x, double y)
        {
            _flyout.Relocate(x, y, true);
        }

        public void ShowContextMenu()
        {
            _flyout.ShowContextMenu();
        }

        public void HideContextMenu()
        {
            _flyout.HideContextMenu();
        }
        #endregion Relocate, ShowContextMenu, HideContextMenu

        #region UploadFile
        /// <summary>
        /// Lets the user pick one or more files and uploads them with the Flyout source: exactly
        /// one file uses UploadFile, several use UploadFiles. Any failure shows a generic
        /// files-in-use error and is logged.
        /// </summary>
        public async void UploadFileFromDialog()
        {
            try
            {
                // The WinForms dialog is disposed by the using block only after the upload awaits
                // finish.
                using (System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog())
                {
                    ofd.Multiselect = true;
                    ofd.Title = "Select file(s) to upload...";
                    if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (ofd.FileNames.Length == 1)
                            await _dropCreator.Value.UploadFile(ofd.FileNames[0], null, uploadSource: BrariVo.Data.Model.UploadSource.Flyout);
                        else
                            await _dropCreator.Value.UploadFiles(ofd.FileNames, uploadSource: BrariVo.Data.Model.UploadSource.Flyout);
                    }
                }
            }
            catch (Exception ex)
            {
                _notification.Value.ShowError("Error", "It was not possible to upload one or more files. Please make sure the files you want to upload are not in use by another program.");
                _logger.Error(new BrariVoFileUploadException("Failed to upload file.", ex), true);
            }
        }

        /// <summary>
        /// Saves an image to a user-chosen path. The filter offers only the extension of name,
        /// built as in DownloadFile.
        /// </summary>
        public void SaveImageToDisk(string name, System.Drawing.Image image)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = name;
            var fileExtension = Path.GetExtension(name);
            saveFileDialog.DefaultExt = fileExtension;
            saveFileDialog.Filter = $@"BrariVo drop ({fileExtension})|*{fileExtension}";

            var result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // The data is always written as PNG, whatever extension the chosen file name has.
                image.Save(saveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
            }
        }
        #endregion UploadFile

        #region PrintScreen HotKey
        public event EventHandler<Hotkey> OnPrintScreenHotKeysPressed;

        /// <summary>
        /// Raises the event with no null check, so at least one handler must be attached before
        /// this is called.
        /// </summary>
        public void PrintScreenHotKeyPressed(Hotkey hotkey)
        {
            OnPrintScreenHotKeysPressed(this, hotkey);
        }
        #endregion

        #region PasteEvent
        /// <summary>
        /// A paste in the flyout uploads the clipboard only for a signed-in session; otherwise it
        /// is ignored.
        /// </summary>
        private void FlyoutPasteEvent(object sender, RoutedEventArgs e)
        {
            var _sessionManager = _appContext.Value;
            if (_sessionManager != null && _sessionManager.IsSignedIn)
                _dropCreator.Value.UploadClipboardContent();
        }
        #endregion PasteEvent

        #region Keyboard events
        /// <summary>
        /// Auto-upload on Print Screen release. It acts only when signed in, auto-upload is on,
        /// Print Screen is not temporarily disabled, KeyDown armed DoAutoScreenshot, and fewer than
        /// three rapid presses have been counted.
        /// </summary>
        private void _keyboard_KeyUp(object sender, EventArgs<Key> e)
        {
            //Detects if PrintScreenKey was pressed (Snapshot on WPF, PrtScr on Windows Frms)
            if (e.Data == Key.Snapshot)
            {
                var _sessionManager = _appContext.Value;
                //Checks if auto screenshot upload option is enabled
                if (_sessionManager != null && _sessionManager.IsSignedIn && _settings.IsAutoScreenshotUploadEnabled &&
                    !_settings.IsPrintScreenTemporarilyDisabled && DoAutoScreenshot && _autoScreenshotCounter < 3)
                {
                    // A press less than 1000 ms after the previous handled one adds to the
                    // counter; a slower press resets it to 0. Example: presses at 0, 500, 900 and
                    // 1300 ms give counters 0, 1, 2 and 3. The first three capture, and the fourth
                    // exceeds 2 and switches auto-upload off.
                    if (DateTime.Now.Subtract(_lastAutoScreenshot) < TimeSpan.FromMilliseconds(1000))
                        _autoScreenshotCounter++;
                    else
                        _autoScreenshotCounter = 0;

                    //Checks if auto screenshot is not flooding
                    if (_autoScreenshotCounter > 2)
                    {
                        _logger.Info("Alert: AutoScreenshot Flood Detected > Disabling PrntScr Auto-upload feature");
                        // The tracking event and the setting change run synchronously on the
                        // captured context. The counter stays at 3, so the outer check blocks
                        // later presses.
                        _synchronizationContext.Send((state) =>
                        {
                            // Two interfaces may raise this event so app must not crash
                            CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().PreferencesAutouploadChanged(CampaignMedium.Desktop, false);
                            _settings.IsAutoScreenshotUploadEnabled = false;
                        }, null);
                    }
                    else
                    {
                        // The capture starts on the captured context. TakeFullScreenScreenShot is
                        // async void, so it returns once it first awaits, and the bounds and bit
                        // depth of each monitor are then logged.
                        _synchronizationContext.Send((state) =>
                        {
                            TakeFullScreenScreenShot();    // Uploads screenshot

                            _logger.Info("Auto Screenshot executed");
                            foreach (System.Windows.Forms.Screen s in System.Windows.Forms.Screen.AllScreens)
                                _logger.Info(string.Format("[Desktop Info] Name: {0} Primary: {1} Bounds: {2} Bpp: {3}",
                                    s.DeviceName, s.Primary, s.Bounds, s.BitsPerPixel));
                        }, null);
                    }
                    // Time and arming are updated after both the flood and the capture paths. A
                    // press that fails the outer checks changes neither.
                    _lastAutoScreenshot = DateTime.Now;
                    DoAutoScreenshot = false;
                }
            }
        }

        /// <summary>
        /// Setting the counter back to 0 lets KeyUp accept presses again after a flood; otherwise
        /// the count stays at 3 and the outer check blocks every press.
        /// </summary>
        public void ResetAutoScreenshotCounter()
        {
            _autoScreenshotCounter = 0;
        }
        #endregion Keyboard events

        #region UploadClipboardContents
        /// <summary>
        /// Any exception thrown by the call is swallowed.
        /// </summary>
        private void UploadClipboardContents()
        {
            try
            {
                _dropCreator.Value.UploadClipboardContent();
            }
            catch
            {
            }
        }
        #endregion UploadClipboardContents
        #endregion Main AppLogic

        #region Dispose (this object is hold by a Singleton service locator, so it is manually disposed when exiting app)
        /// <summary>
        /// Set once the first Dispose call has run, so later calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// With disposing true, it unhooks the flyout and KeyUp handlers and disposes the main
        /// window. The finalizer path passes false and only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Cleanup events subscribed
                    if (MainWindow != null)
                    {
                        _flyout.OnPasteEvent -= FlyoutPasteEvent;
                        _flyout.OnScreenshotCoachingOutsideClick -= _flyout_OnScreenshotCoachingOutsideClick;
                        _keyboard.KeyUp -= _keyboard_KeyUp;

                        // Release main window
                        MainWindow.Dispose();
                    }
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// GC.SuppressFinalize keeps the finalizer from running after explicit disposal.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~WindowManager()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
        #endregion Dispose (this object is hold by a Singleton service locator, so it is manually disposed when exiting app)

        /// <summary>
        /// Shows a view across the whole virtual desktop. It hides the flyout, waits 100 ms, then
        /// opens an opaque white, topmost, borderless window owned by the flyout, which closes on
        /// Complete or Cancel.
        /// </summary>
        private async void ShowOverlayWindow<TView, TViewModel>()
            where TView : System.Windows.Controls.UserControl where TViewModel : WindowViewModelBase
        {
            HideFlyout();
            await Task.Delay(100);
            Window w = new BrariVoWindow();

            // Re-activates itself whenever it loses activation, so it keeps focus until it is
            // closed.
            w.Deactivated += (s, e) =>
            {
                ((Window)s).Activate();
            };

            w.AllowsTransparency = false;
            w.Background = new SolidColorBrush(Colors.White);

            w.Owner = _flyout.Main;

            var view = CommonServiceLocator.ServiceLocator.Current.GetInstance<TView>();
            var viewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<TViewModel>();

            view.DataContext = viewModel;

            w.Content = view;
            w.WindowStartupLocation = WindowStartupLocation.Manual;
            // Size and origin come from the virtual screen, which spans all monitors. Left and Top
            // can be negative when a monitor sits left of or above the primary one.
            w.Height = SystemParameters.VirtualScreenHeight;
            w.Width = SystemParameters.VirtualScreenWidth;
            w.Left = SystemParameters.VirtualScreenLeft;
            w.Top = SystemParameters.VirtualScreenTop;

            w.Topmost = true;
            w.ShowInTaskbar = false;
            w.WindowStyle = System.Windows.WindowStyle.None;

            viewModel.Complete += (s, e) =>
            {
                w.Close();
            };

            viewModel.Cancel += (s, e) =>
            {
                try
                {
                    w.Close();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, true);
                }
            };
            w.Show();
        }

        /// <summary>
        /// Resizes the flyout without touching the main window's Width and Height, unlike
        /// ConfigureMainWindow.
        /// </summary>
        private void ResetPosition(double width, double height)
        {
            _flyout.Resize(width, height);
        }

        private void OpenInnerBrowser(string url)
        {
            WebBrowserWindow wb = new WebBrowserWindow();

            // Defining size and startup location
            wb.Width = 800;
            wb.Height = 600;
            wb.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Every call shows the coming-soon message box, whatever drop is passed.
        /// </summary>
        public void AddTag(DropItem obj)
        {
            ShowCommingSoon();
        }

        private void ShowCommingSoon()
        {
            ShowMessageBox("Feature comming soon...", "You've been added to beta list so you'll be amongst the first users");
        }

        private async Task<TOut> CallAsyncFunc<TIn, TOut>(TIn input, Func<TIn, Task<TOut>> func)
        {
            return await func(input);
        }

        /// <summary>
        /// Places the welcome screen in the flyout. Since it is not the drop list, IsSignedIn
        /// becomes false and the floating icon closes.
        /// </summary>
        public void Onboarding()
        {
            
            ShowMainViewContent<WelcomeToBrariVoView, WelcomeToBrariVoViewModel>();
        }

        #region ICommand start
        /// <summary>
        /// Shared entry for file-upload triggers. Signed-out users only get the flyout, and the
        /// tracking event reports Flyout whatever medium was passed in.
        /// </summary>
        public async void ExecuteUploadFile(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;

            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().UploadFromComputerStarted(
                CampaignMedium.Flyout);       // same as flyout (source)
            UploadFileFromDialog();
        }

        /// <summary>
        /// Clipboard upload is tracked with the same upload-from-computer event, this time using
        /// the caller's medium.
        /// </summary>
        public async void ExecuteUploadClipboardContents(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().UploadFromComputerStarted(medium);
            UploadClipboardContents();
        }

        /// <summary>
        /// Pattern shared by the screenshot entries: a sign-in check, then a coachmark event and
        /// FinishScreenshotCoachmark if the coachmark is open, then the start event and the
        /// capture.
        /// </summary>
        public async void ExecuteScreenshot(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            var tracking = CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>();

            if (IsScreenshotCoachingShowing)
            {
                // The coachmark event reports Menu for a Flyout trigger and passes any other
                // medium through. Example: Flyout becomes Menu, Desktop stays Desktop.
                CampaignMedium campaignMedium = medium == CampaignMedium.Flyout ? CampaignMedium.Menu : medium;
                await tracking.ScreenshotCoachmarkExecuted(campaignMedium);
                FinishScreenshotCoachmark();
            }

            await tracking.ScreenshotStarted(medium, ScreenshotStartedType.ScreenshotBasic);
            // Screenshot runs through the dispatcher only after both tracking awaits.
            BrariVoApplication.InvokeOnDispatcher(() => Screenshot());      // Starts managed screenshot by application (isn't WPFTest related)
        }

        /// <summary>
        /// Annotate variant: Screenshot(false, true) requests annotation after upload.
        /// </summary>
        public async void ExecuteScreenshotAndAnnotate(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            var tracking = CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>();

            if (IsScreenshotCoachingShowing)
            {
                CampaignMedium campaignMedium = medium == CampaignMedium.Flyout ? CampaignMedium.Menu : medium;
                await tracking.ScreenshotCoachmarkExecuted(campaignMedium);
                FinishScreenshotCoachmark();
            }

            await tracking.ScreenshotStarted(medium, ScreenshotStartedType.ScreenshotAnnotate);
            BrariVoApplication.InvokeOnDispatcher(() => Screenshot(false, true));
        }

        /// <summary>
        /// Share variant: Screenshot(true, false) shares after upload.
        /// </summary>
        public async void ExecuteScreenshotAndShare(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            var tracking = CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>();

            if (IsScreenshotCoachingShowing)
            {
                CampaignMedium campaignMedium = medium == CampaignMedium.Flyout ? CampaignMedium.Menu : medium;
                await tracking.ScreenshotCoachmarkExecuted(campaignMedium);
                FinishScreenshotCoachmark();
            }

            await tracking.ScreenshotStarted(medium, ScreenshotStartedType.ScreenshotShare);
            BrariVoApplication.InvokeOnDispatcher(() => Screenshot(true, false));
        }

        /// <summary>
        /// The delayed variant calls DelayedScreenshot directly, without the dispatcher hop the
        /// area screenshot entries use.
        /// </summary>
        public async void ExecuteDelayedScreenshot(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            var tracking = CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>();

            if (IsScreenshotCoachingShowing)
            {
                CampaignMedium campaignMedium = medium == CampaignMedium.Flyout ? CampaignMedium.Menu : medium;
                await tracking.ScreenshotCoachmarkExecuted(campaignMedium);
                FinishScreenshotCoachmark();
            }

            await tracking.ScreenshotStarted(medium, ScreenshotStartedType.ScreenshotDelayed);
            DelayedScreenshot();
        }

        /// <summary>
        /// The window variant is also called directly.
        /// </summary>
        public async void ExecuteWindowScreenshot(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            var tracking = CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>();

            if (IsScreenshotCoachingShowing)
            {
                CampaignMedium campaignMedium = medium == CampaignMedium.Flyout ? CampaignMedium.Menu : medium;
                await tracking.ScreenshotCoachmarkExecuted(campaignMedium);
                FinishScreenshotCoachmark();
            }

            await tracking.ScreenshotStarted(medium, ScreenshotStartedType.ScreenshotWindow);
            WindowScreenshot();
        }

        /// <summary>
        /// Recording entries track the view opening rather than a screenshot start, and skip the
        /// coachmark handling.
        /// </summary>
        public async void ExecuteScreenRecording(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().ScreenRecordingViewOpened(medium);
            ScreenRecording();
        }

        /// <summary>
        /// Webcam entry: same as recording, but through Selfie, which sets webcamMode.
        /// </summary>
        public async void ExecuteWebcamRecording(CampaignMedium medium)
        {
            if (!EnsureSignedIn()) return;
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().WebcamRecordingViewOpened(medium);
            Selfie();
        }

        /// <summary>
        /// The note entry sends no tracking event.
        /// </summary>
        public void ExecuteCreateNote()
        {
            if (!EnsureSignedIn()) return;
            CreateNote();
        }
        #endregion ICommand end

        #region commands
        /// <summary>
        /// Creates each command once. Shortcut commands receive the hotkey currently in settings;
        /// the others are plain relay commands.
        /// </summary>
        private void CreateCommands()
        {
            UploadFileCommand = new RelayCommand(DoUploadFileCommand);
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
            DiagnosticsCommand = new RelayCommand(DoDiagnosticsCommand);
            SupportCommand = new RelayCommand(DoSupportCommand);
            SignOutCommand = new RelayCommand(DoSignOutCommand);
            CloseAppCommand = new RelayCommand(DoCloseAppCommand);
            ShowContextMenuCommand = new RelayCommand(DoShowContextMenuCommand);
            ShowMoreContextMenuCommand = new RelayCommand(DoShowMoreContextMenuCommand);
            WhatsNewCommand = new RelayCommand(DoWhatsNewCommand);
            LaunchOnboardingCommand = new RelayCommand(DoLaunchOnboardingCommand);
            ViewPlansCommand = new RelayCommand(DoViewPlans);
            OpenFloatingIconCommand = new RelayCommand(DoOpenFloatingIconCommand);
            CloseFloatingIconCommand = new RelayCommand(DoCloseFloatingIconCommand);
            SendLogCommand = new RelayCommand(DoSendLogCommand);
        }

        private ICommand _UploadFileCommand;
        private ICommand _UploadFromClipboardCommand;
        private ICommand _TakeScreenshotCommand;
        private ICommand _TakeScreenshotAndAnnotateCommand;
        private ICommand _TakeScreenshotAndShareCommand;
        private ICommand _TakeDelayedScreenshotCommand;
        private ICommand _WindowScreenshotCommand;
        private ICommand _ScreenRecordingCommand;
        private ICommand _SelfieCommand;
        private ICommand _CreateNoteCommand;
        private ICommand _AboutCommand;
        private ICommand _OpenWebAppCommand;
        private ICommand _CheckForUpdatesCommand;
        private ICommand _SettingsCommand;
        private ICommand _DiagnosticsCommand;
        private ICommand _SupportCommand;
        private ICommand _SignOutCommand;
        private ICommand _CloseAppCommand;
        private ICommand _ShowContextMenuCommand;
        private ICommand _ShowMoreContextMenuCommand;
        private ICommand _WhatsNewCommand;
        private ICommand _LaunchOnboardingCommand;
        private ICommand _ViewPlansCommand;
        private ICommand _OpenFloatingIconCommand;
        private ICommand _CloseFloatingIconCommand;
        private ICommand _SendLogCommand;
        private bool _IsSignedIn;
        private bool _IsPro;
        private bool _IsFloatingIconVisible;
        private bool _IsUpdateAvailable;
        private bool _IsViewPlansCommandVisible;
        private string _UpdateCaption;
        private bool _IsSendLogVisible;
        private string _UploadFromClipboardGesture;
        private string _TakeScreenshotAndShareGesture;
        private string _TakeDelayedScreenshotGesture;
        private string _WindowScreenshotGesture;
        private string _SelfieGesture;

        /// <summary>
        /// Each property raises PropertyChanged through ViewModelBase.Set, which does so only when
        /// the new value differs from the stored one.
        /// </summary>
        public ICommand UploadFileCommand { get => _UploadFileCommand; set => Set(nameof(UploadFileCommand), ref _UploadFileCommand, value); }
        public ICommand UploadFromClipboardCommand { get => _UploadFromClipboardCommand; set => Set(nameof(UploadFromClipboardCommand), ref _UploadFromClipboardCommand, value); }
        public ICommand TakeScreenshotCommand { get => _TakeScreenshotCommand; set => Set(nameof(TakeScreenshotCommand), ref _TakeScreenshotCommand, value); }
        public ICommand TakeScreenshotAndAnnotateCommand { get => _TakeScreenshotAndAnnotateCommand; set => Set(nameof(TakeScreenshotAndAnnotateCommand), ref _TakeScreenshotAndAnnotateCommand, value); }
        public ICommand TakeScreenshotAndShareCommand { get => _TakeScreenshotAndShareCommand; set => Set(nameof(TakeScreenshotAndShareCommand), ref _TakeScreenshotAndShareCommand, value); }
        public ICommand TakeDelayedScreenshotCommand { get => _TakeDelayedScreenshotCommand; set => Set(nameof(TakeDelayedScreenshotCommand), ref _TakeDelayedScreenshotCommand, value); }
        public ICommand WindowScreenshotCommand { get => _WindowScreenshotCommand; set => Set(nameof(WindowScreenshotCommand), ref _WindowScreenshotCommand, value); }
        public ICommand ScreenRecordingCommand { get => _ScreenRecordingCommand; set => Set(nameof(ScreenRecordingCommand), ref _ScreenRecordingCommand, value); }
        public ICommand SelfieCommand { get => _SelfieCommand; set => Set(nameof(SelfieCommand), ref _SelfieCommand, value); }
        public ICommand CreateNoteCommand { get => _CreateNoteCommand; set => Set(nameof(CreateNoteCommand), ref _CreateNoteCommand, value); }
        public ICommand AboutCommand { get => _AboutCommand; set => Set(nameof(AboutCommand), ref _AboutCommand, value); }
        public ICommand OpenWebAppCommand { get => _OpenWebAppCommand; set => Set(nameof(OpenWebAppCommand), ref _OpenWebAppCommand, value); }
        public ICommand CheckForUpdatesCommand { get => _CheckForUpdatesCommand; set => Set(nameof(CheckForUpdatesCommand), ref _CheckForUpdatesCommand, value); }
        public ICommand SettingsCommand { get => _SettingsCommand; set => Set(nameof(SettingsCommand), ref _SettingsCommand, value); }
        public ICommand DiagnosticsCommand { get => _DiagnosticsCommand; set => Set(nameof(DiagnosticsCommand), ref _DiagnosticsCommand, value); }
        public ICommand SupportCommand { get => _SupportCommand; set => Set(nameof(SupportCommand), ref _SupportCommand, value); }
        public ICommand SignOutCommand { get => _SignOutCommand; set => Set(nameof(SignOutCommand), ref _SignOutCommand, value); }
        public ICommand CloseAppCommand { get => _CloseAppCommand; set => Set(nameof(CloseAppCommand), ref _CloseAppCommand, value); }
        public ICommand ShowContextMenuCommand { get => _ShowContextMenuCommand; set => Set(nameof(ShowContextMenuCommand), ref _ShowContextMenuCommand, value); }
        public ICommand ShowMoreContextMenuCommand { get => _ShowMoreContextMenuCommand; set => Set(nameof(ShowMoreContextMenuCommand), ref _ShowMoreContextMenuCommand, value); }
        public ICommand WhatsNewCommand { get => _WhatsNewCommand; set => Set(nameof(WhatsNewCommand), ref _WhatsNewCommand, value); }
        public ICommand LaunchOnboardingCommand { get => _LaunchOnboardingCommand; set => Set(nameof(LaunchOnboardingCommand), ref _LaunchOnboardingCommand, value); }
        public ICommand ViewPlansCommand { get => _ViewPlansCommand; set => Set(nameof(ViewPlansCommand), ref _ViewPlansCommand, value); }
        public ICommand OpenFloatingIconCommand { get => _OpenFloatingIconCommand; set => Set(nameof(OpenFloatingIconCommand), ref _OpenFloatingIconCommand, value); }
        public ICommand CloseFloatingIconCommand { get => _CloseFloatingIconCommand; set => Set(nameof(CloseFloatingIconCommand), ref _CloseFloatingIconCommand, value); }
        public ICommand SendLogCommand { get => _SendLogCommand; set => Set(nameof(SendLogCommand), ref _SendLogCommand, value); }
        public bool IsSignedIn { get => _IsSignedIn; set => Set(nameof(IsSignedIn), ref _IsSignedIn, value); }
        public bool IsPro { get => _IsPro; set => Set(nameof(IsPro), ref _IsPro, value); }
        public bool IsFloatingIconVisible { get => _IsFloatingIconVisible; set => Set(nameof(IsFloatingIconVisible), ref _IsFloatingIconVisible, value); }
        public bool IsUpdateAvailable { get => _IsUpdateAvailable; set => Set(nameof(IsUpdateAvailable), ref _IsUpdateAvailable, value); }
        public bool IsViewPlansCommandVisible { get => _IsViewPlansCommandVisible; set => Set(nameof(IsViewPlansCommandVisible), ref _IsViewPlansCommandVisible, value); }
        public string UpdateCaption { get => _UpdateCaption; set => Set(nameof(UpdateCaption), ref _UpdateCaption, value); }
        public bool IsSendLogVisible { get => _IsSendLogVisible; set => Set(nameof(IsSendLogVisible), ref _IsSendLogVisible, value); }
        public string UploadFromClipboardGesture { get => _UploadFromClipboardGesture; set => Set(nameof(UploadFromClipboardGesture), ref _UploadFromClipboardGesture, value); }
        public string TakeScreenshotAndShareGesture { get => _TakeScreenshotAndShareGesture; set => Set(nameof(TakeScreenshotAndShareGesture), ref _TakeScreenshotAndShareGesture, value); }
        public string TakeDelayedScreenshotGesture { get => _TakeDelayedScreenshotGesture; set => Set(nameof(TakeDelayedScreenshotGesture), ref _TakeDelayedScreenshotGesture, value); }
        public string WindowScreenshotGesture { get => _WindowScreenshotGesture; set => Set(nameof(WindowScreenshotGesture), ref _WindowScreenshotGesture, value); }
        public string SelfieGesture { get => _SelfieGesture; set => Set(nameof(SelfieGesture), ref _SelfieGesture, value); }

        /// <summary>
        /// Menu and flyout commands map to the Execute methods with Flyout as medium.
        /// </summary>
        private void DoUploadFileCommand() => ExecuteUploadFile(CampaignMedium.Flyout);
        private void DoUploadFromClipboardCommand() => ExecuteUploadClipboardContents(CampaignMedium.Flyout);
        private void DoTakeScreenshotCommand() => ExecuteScreenshot(CampaignMedium.Flyout);
        private void DoTakeScreenshotAndAnnotateCommand() => ExecuteScreenshotAndAnnotate(CampaignMedium.Flyout);
        private void DoTakeScreenshotAndShareCommand() => ExecuteScreenshotAndShare(CampaignMedium.Flyout);
        private void DoTakeDelayedScreenshotCommand() => ExecuteDelayedScreenshot(CampaignMedium.Flyout);
        private void DoWindowScreenshotCommand() => ExecuteWindowScreenshot(CampaignMedium.Flyout);
        private void DoScreenRecordingCommand() => ExecuteScreenRecording(CampaignMedium.Flyout);
        private void DoSelfieCommand() => ExecuteWebcamRecording(CampaignMedium.Flyout);
        private void DoCreateNoteCommand() => ExecuteCreateNote();
        private void DoAboutCommand() => About();
        /// <summary>
        /// Tracking is awaited before the web app opens.
        /// </summary>
        private async void DoOpenWebAppCommand()
        {
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().OpenWebAppClicked(CampaignMedium.Flyout);
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IBrariVoNavigator>().OpenMyBrariVo();
        }
        /// <summary>
        /// Checks for updates after the tracking event. IsUpdateAvailable and UpdateCaption are not
        /// refreshed here.
        /// </summary>
        private async void DoCheckForUpdatesCommand()
        {
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().CheckForUpdatesClicked(CampaignMedium.Flyout);
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IUpdateService>().CheckForUpdates();
        }
        private async void DoSettingsCommand()
        {
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().ModalPreferencesOpened(CampaignMedium.Flyout);
            Settings();
        }
        private void DoDiagnosticsCommand() => Diagnostics();
        private async void DoSupportCommand()
        {
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().GetSupportClicked(CampaignMedium.Flyout);
            Support();
        }
        /// <summary>
        /// Closes onboarding and the coachmark before the session ends. Tracking always runs, and
        /// the session is closed only when a session manager resolves.
        /// </summary>
        private async void DoSignOutCommand()
        {
            if (IsOnboardingInProgress)
                CloseOnboardingWindow();
            if (IsScreenshotCoachingShowing)
                CloseScreenshotCoachmarkWindow();
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().UserSignedOut(CampaignMedium.Flyout);
            var _sessionManager = _appContext.Value;
            if (_sessionManager != null)
                await _sessionManager.CloseSession();
        }
        /// <summary>
        /// Closes the same transient windows as sign-out, then exits the app.
        /// </summary>
        private void DoCloseAppCommand()
        {
            if (IsOnboardingInProgress)
                CloseOnboardingWindow();
            if (IsScreenshotCoachingShowing)
                CloseScreenshotCoachmarkWindow();
            ExitApp();
        }
        /// <summary>
        /// Only sends a tracking event.
        /// </summary>
        private async void DoShowContextMenuCommand()
        {
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().MenuSettingsOpened(CampaignMedium.Flyout);
        }
        private async void DoShowMoreContextMenuCommand()
        {
            await CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrackingService>().MoreButtonClicked(CampaignMedium.Menu);
        }
        private void DoWhatsNewCommand() => WhatsNew();
        private void DoLaunchOnboardingCommand() => LaunchOnboarding(false);
        /// <summary>
        /// Opens the plans page with the fixed source "settings_menu".
        /// </summary>
        private void DoViewPlans() => CommonServiceLocator.ServiceLocator.Current.GetInstance<IBrariVoNavigator>().OpenPlans("settings_menu");
        /// <summary>
        /// Turns the icon setting on, starts the save without awaiting it, and shows the icon at
        /// once.
        /// </summary>
        private void DoOpenFloatingIconCommand()
        {
            _settings.ShowFloatingIcon = true;
            _settings.SaveAsync();
            ShowFloatingIcon();
        }
        /// <summary>
        /// Turns the setting off, starts the save and closes the icon, which can trigger the
        /// one-time hotkey reminder.
        /// </summary>
        private void DoCloseFloatingIconCommand()
        {
            _settings.ShowFloatingIcon = false;
            _settings.SaveAsync();
            CloseFloatingIcon();
        }
        private void DoSendLogCommand() => SendLog();
        #endregion commands

        #region Command gestures
        /// <summary>
        /// Copies the current hotkey text of five commands into the gesture properties for binding.
        /// </summary>
        public void RefreshCommandGestures()
        {
            UploadFromClipboardGesture = _settings.UploadClipboardContentHotKey.ToString();
            TakeScreenshotAndShareGesture = _settings.ScreenshotAndShareHotKey.ToString();
            TakeDelayedScreenshotGesture = _settings.DelayedScreenshotHotKey.ToString();
            WindowScreenshotGesture = _settings.WindowScreenshotHotKey.ToString();
            SelfieGesture = _settings.WebCamHotKey.ToString();
        }
        #endregion Command gestures

        #region FileUploadFlyout
        /// <summary>
        /// Returns true for a signed-in session. Otherwise, including when no session manager
        /// resolves, it shows the flyout and returns false so the caller stops.
        /// </summary>
        private bool EnsureSignedIn()
        {
            var _sessionManager = _appContext.Value;
            if (_sessionManager != null && _sessionManager.IsSignedIn) return true;
            ShowFlyout();
            return false;
        }
        #endregion FileUploadFlyout

        #region Captions
        /// <summary>
        /// UpdateCaption is derived from IsUpdateAvailable, so this must run again after that flag
        /// changes.
        /// </summary>
        private void RefreshCaptions()
        {
            UpdateCaption = IsUpdateAvailable ? "Update BrariVo now" : "Check for updates";
        }
        #endregion Captions
    }
}

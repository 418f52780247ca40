/*
 * Backs the settings window. Initialize reads each option from the settings provider, version
 * info, session manager and autostart helper into bindable properties, and the user edits them.
 * DoOkCommand then validates the proxy and writes everything back through ApplyChanges, which ends
 * in one SaveAsync. While the window is open the normal hotkeys are unregistered and print screen
 * is registered; the OK and cancel paths both reverse that, clear the temporary print screen flag
 * and detach the handlers that Initialize attached. Twelve hotkey slots share one duplicate check
 * keyed by action numbers 1 to 12, and the same numbers pick the slot that receives a captured
 * print screen chord. A slot set to bare PrintScreen turns auto screenshot upload off, and turning
 * that upload on moves slots off bare PrintScreen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Web;
using GalaSoft.MvvmLight.CommandWpf;
using CommonServiceLocator;
using BrariVo.Common.Environment;
using BrariVo.Common.Configuration;
using BrariVo.Common.Model;
using BrariVo.Common.Communication;
using BrariVo.Common.UserInterface;
using BrariVo.Common.Data;
using System.IO;
using BrariVo.Common.ViewModel;
using BrariVo.UI.Model;
using System.Windows.Forms;
using BrariVo.Data.Core;
using BrariVo.UI.Views;
using BrariVo.Common.UserInterface.Tracking;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// The OK/cancel base class supplies OkCommand, CancelCommand and the CreateCommands,
	/// DoOkCommand and OnCancel hooks that this class overrides. The _Property constants are the
	/// names passed to Set, so each must match its property's name for bindings to refresh.
	/// </summary>
	public class SettingsViewModel : OkCancelWindowViewModelBase
	{
		#region fields
		#region private fields

		private IWindowManager _windowManager;
		/// <summary>
		/// Resolved from the service locator in the constructor rather than injected like the other
		/// services. Initialize reads from it, ApplyChanges writes to it, and the Slack and Trello
		/// commands change its tokens directly.
		/// </summary>
		private ISettingsProvider _settings;
		private IHotkeyService _hotkeyService;
		private ISessionManager _sessionManager;
		private IVersionInfo _versionInfo;
		private IProxyHelper _proxyHelper;
		private INotificationService _notification;

		#region bindings

		#region tab

		/// <summary>
		/// Selected tab index
		/// </summary>
		private const string SelectedTabIndex_Property = "SelectedTabIndex";
		/// <summary>
		/// Tab index 1 hides the OK and Cancel buttons, and DoOkCommand switches to tab 2 when
		/// proxy validation fails.
		/// </summary>
		private int _SelectedTabIndex = 0;

		#endregion

		#region account

		/// <summary>
		/// Username for display
		/// </summary>
		private const string UserName_Property = "UserName";
		private string _UserName;

		/// <summary>
		/// Is signed in
		/// </summary>
		private const string IsSignedIn_Property = "IsSignedIn";
		/// <summary>
		/// Taken from the session manager once in Initialize and not refreshed while the window
		/// stays open.
		/// </summary>
		private bool _IsSignedIn;

		#endregion

		#region general

		/// <summary>
		/// Set true if running a store app version
		/// </summary>
		private const string WinStoreApp_Property = "WinStoreApp";
		/// <summary>
		/// Set to true only when the installation source equals "WinStore"; nothing in this class
		/// sets it back to false.
		/// </summary>
		private bool _WinStoreApp;

		/// <summary>
		/// If automatic update setting is enabled
		/// </summary>
		private const string IsAutomaticUpdateEnabled_Property = "IsAutomaticUpdateEnabled";
		private bool _IsAutomaticUpdateEnabled;

		/// <summary>
		/// Text for current version etc
		/// </summary>
		private const string CheckForUpdatesDesc_Property = "CheckForUpdatesDesc";
		/// <summary>
		/// Built in Initialize from the public version string, for example "Current version: "
		/// followed by what GetPublic returns.
		/// </summary>
		private string _CheckForUpdatesDesc;

		/// <summary>
		/// Is launch at login enabled
		/// </summary>
		private const string IsLaunchAtLoginEnabled_Property = "IsLaunchAtLoginEnabled";
		private bool _IsLaunchAtLoginEnabled;

		/// <summary>
		/// Is pin to taskbar enabled
		/// </summary>
		private const string IsPinToTaskbarEnabled_Property = "IsPinToTaskbarEnabled";
		private bool _IsPinToTaskbarEnabled;

		/// <summary>
		/// Is ATL+C enabled
		/// </summary>
		private const string IsAutoScreenshotUploadEnabled_Property = "IsAutoScreenshotUploadEnabled";
		/// <summary>
		/// Setting this to true moves any hotkey slot still bound to bare PrintScreen onto a fixed
		/// chord, and a hotkey slot set to bare PrintScreen sets this back to false.
		/// </summary>
		private bool _IsAutoScreenshotUploadEnabled;

		#endregion

		#region notifications

		/// <summary>
		/// Link types to display
		/// </summary>
		private const string DropLinkTypes_Property = "DropLinkTypes";
		/// <summary>
		/// Filled in the constructor with four link actions that the view offers as choices.
		/// </summary>
		private ObservableCollection<KeyValueItem<DropReadyAction, string>> _DropLinkTypes;

		/// <summary>
		/// Copy link to clipboard type
		/// </summary>
		private const string CopyLinkToClipboardType_Property = "CopyLinkToClipboardType";
		/// <summary>
		/// Loaded from the result of the settings value's Copy() and assigned back to the settings
		/// as it is in ApplyChanges.
		/// </summary>
		private CheckedItem<DropReadyAction> _CopyLinkToClipboardType;

		/// <summary>
		/// Selected copy link type
		/// </summary>
		private const string SelectedCopyLinkType_Property = "SelectedCopyLinkType";
		private KeyValueItem<DropReadyAction, string> _SelectedCopyLinkType;

		/// <summary>
		/// Is launch viewer when a captured media is ready enabled
		/// </summary>
		private const string IsLaunchViewerWhenDropIsReadyEnabled_Property = "IsLaunchViewerWhenDropIsReadyEnabled";
		/// <summary>
		/// Stored per account in the settings' launch viewer preference list and matched on the
		/// signed-in account ID, so it stays false when nobody is signed in.
		/// </summary>
		private bool _IsLaunchViewerWhenDropIsReadyEnabled;

		/// <summary>
		/// Is show notifications enabled
		/// </summary>
		private const string IsShowNotificationsEnabled_Property = "IsShowNotificationsEnabled";
		private bool _IsShowNotificationsEnabled;

		/// <summary>
		/// Is play sounds enabled
		/// </summary>
		private const string IsPlaySoundsEnabled_Property = "IsPlaySoundsEnabled";
		private bool _IsPlaySoundsEnabled;

		#endregion

		#region advanced

		/// <summary>
		/// Is log enabled
		/// </summary>
		private const string IsLogEnabled_Property = "IsLogEnabled";
		private bool _IsLogEnabled;

		/// <summary>
		/// If internal build enable internal logging
		/// </summary>
		private const string IsInternalBuild_Property = "IsInternalBuild";
		private bool _IsInternalBuild;

		/// <summary>
		/// Use BrariVo push notification service
		/// </summary>
		private const string UseBrariVoPushNotificationService_Property = "UseBrariVoPushNotificationService";
		private bool _UseBrariVoPushNotificationService;

		/// <summary>
		/// Use BrariVo push notification service alt host
		/// </summary>
		private const string UseBrariVoPushNotificationServiceAltHost_Property = "UseBrariVoPushNotificationServiceAltHost";
		private bool _UseBrariVoPushNotificationServiceAltHost;

		/// <summary>
		/// Default user agent used by BrariVo
		/// </summary>
		private const string DefaultUserAgent_Property = "DefaultUserAgent";
		/// <summary>
		/// Read from version info for display only; ApplyChanges never writes it back.
		/// </summary>
		private string _DefaultUserAgent;

		/// <summary>
		/// Overriden user agent used by BrariVo
		/// </summary>
		private const string OverrideUserAgent_Property = "OverrideUserAgent";
		/// <summary>
		/// Pairs an on/off flag with a string value, like the recording path; loaded from Copy()
		/// and saved through Copy().
		/// </summary>
		private CheckedItem<string> _OverrideUserAgent;

		/// <summary>
		/// Use staging environment
		/// </summary>
		private const string UseStagingEnvironment_Property = "UseStagingEnvironment";
		/// <summary>
		/// If this differs from the stored value at save time, ApplyChanges asks a signed-in user
		/// to sign out and closes the session.
		/// </summary>
		private bool _UseStagingEnvironment;

		#endregion

		#region plan

		/// <summary>
		/// Plan slave viewmodel
		/// </summary>
		private const string Plan_Property = "Plan";
		/// <summary>
		/// Resolved from the service locator in Initialize; its Completed event closes the window
		/// through the cancel path until FreeResources detaches the handler.
		/// </summary>
		private PlanViewModel _Plan;

		#endregion

		#region proxy

		/// <summary>
		/// Is proxy enabled
		/// </summary>
		private const string IsProxyEnabled_Property = "IsProxyEnabled";
		private bool _IsProxyEnabled;

		/// <summary>
		/// Proxy slave viewmodel
		/// </summary>
		private const string Proxy_Property = "Proxy";
		/// <summary>
		/// Initialized with the stored proxy configuration, validated by DoOkCommand, and its
		/// Config is written back to the settings.
		/// </summary>
		private ProxyViewModel _Proxy;

		#endregion

		#region push

		/// <summary>
		/// Push methods
		/// </summary>
		private const string PushMethods_Property = "PushMethods";
		/// <summary>
		/// Two entries with keys 0 and 1; PushNotificationMethod holds the chosen key.
		/// </summary>
		private ObservableCollection<KeyValueItem<int, string>> _PushMethods;

		/// <summary>
		/// Selected push method
		/// </summary>
		private const string PushNotificationMethod_Property = "PushNotificationMethod";
		private int _PushNotificationMethod;

		#endregion

		#region recording

		/// <summary>
		/// Default directory for recordings
		/// </summary>
		private const string SaveVideoRecordingPath_Property = "SaveVideoRecordingPath";
		/// <summary>
		/// The IsChecked flag turns the custom folder on and Data holds the folder path.
		/// ApplyChanges clears both when the folder is blank or does not exist.
		/// </summary>
		private CheckedItem<string> _SaveVideoRecordingPath;

		/// <summary>
		/// Enable CUDA
		/// </summary>
		private const string IsHardwareAccelerationEnabled_Property = "IsHardwareAccelerationEnabled";
		private bool _IsHardwareAccelerationEnabled;

		/// <summary>
		/// Recording quality and screen resolution
		/// </summary>
		private const string RecordingQuality_Property = "RecordingQuality";
		private int _RecordingQuality;

		/// <summary>
		/// Recording FPS
		/// </summary>
		private const string RecordingFPS_Property = "RecordingFPS";
		private int _RecordingFPS;

		/// <summary>
		/// Max recording FPS
		/// </summary>
		private const string RecordingMaxFPS_Property = "RecordingMaxFPS";
		/// <summary>
		/// Not loaded from a stored value: Initialize derives it as 60 when the new recording
		/// method is on and 20 otherwise.
		/// </summary>
		private int _RecordingMaxFPS;

		/// <summary>
		/// Is force audio sync enabled
		/// </summary>
		private const string IsForceAudioSyncEnabled_Property = "IsForceAudioSyncEnabled";
		private bool _IsForceAudioSyncEnabled;

		/// <summary>
		/// Is countdown enabled
		/// </summary>
		private const string IsRecordingCountdownEnabled_Property = "IsRecordingCountdownEnabled";
		private bool _IsRecordingCountdownEnabled;

		/// <summary>
		/// Is recording mouse cursor enabled
		/// </summary>
		private const string IsRecordingMouseCursorEnabled_Property = "IsRecordingMouseCursorEnabled";
		private bool _IsRecordingMouseCursorEnabled;

		/// <summary>
		/// Is recording mouse clicks enabled
		/// </summary>
		private const string IsRecordingMouseClicksEnabled_Property = "IsRecordingMouseClicksEnabled";
		private bool _IsRecordingMouseClicksEnabled;

		/// <summary>
		/// Is recording keystrokes enabled
		/// </summary>
		private const string IsRecordingKeystrokesEnabled_Property = "IsRecordingKeystrokesEnabled";
		private bool _IsRecordingKeystrokesEnabled;

		/// <summary>
		/// Is picture in picture enabled
		/// </summary>
		private const string IsByDefaultPictureInPictureOn_Property = "IsByDefaultPictureInPictureOn";
		private bool _IsByDefaultPictureInPictureOn;

		/// <summary>
		/// Is minimize to taskbar during full screen recording enabled
		/// </summary>
		private const string IsMinimizeToTaskbarRecordingFullScreenOn_Property = "IsMinimizeToTaskbarRecordingFullScreenOn";
		private bool _IsMinimizeToTaskbarRecordingFullScreenOn;

		#endregion

		#region media

		/// <summary>
		/// Resize types
		/// </summary>
		private const string ResizeTypes_Property = "ResizeTypes";
		/// <summary>
		/// Created inline so that the constructor can add items before any setter runs.
		/// </summary>
		private ObservableCollection<KeyValueItem<ResizeType, string>> _ResizeTypes = new ObservableCollection<KeyValueItem<ResizeType, string>>();

		/// <summary>
		/// Available audio formats
		/// </summary>
		private const string AvailableAudioFormats_Property = "AvailableAudioFormats";
		/// <summary>
		/// Created inline for the same reason; the constructor adds AAC and MP3.
		/// </summary>
		private ObservableCollection<KeyValueItem<AudioFormat, string>> _AvailableAudioFormats = new ObservableCollection<KeyValueItem<AudioFormat, string>>();

		/// <summary>
		/// Audio encoding
		/// </summary>
		private const string AudioEncoding_Property = "AudioEncoding";
		private AudioFormat _AudioEncoding;

		#endregion

		#region shortcuts

		/// <summary>
		/// Screenshot hotkey
		/// </summary>
		private const string ScreenshotHotKey_Property = "ScreenshotHotKey";
		/// <summary>
		/// All twelve hotkey slots start null. Initialize fills them from the settings, and until
		/// then the null checks in ValidateHotkeyAction and in the auto-upload setter skip them.
		/// </summary>
		private Hotkey _ScreenshotHotKey;

		/// <summary>
		/// Screenshot and annotate hotkey
		/// </summary>
		private const string ScreenshotAndAnnotateHotKey_Property = "ScreenshotAndAnnotateHotKey";
		private Hotkey _ScreenshotAndAnnotateHotKey;

		/// <summary>
		/// Delayed screenshot
		/// </summary>
		private const string DelayedScreenshotHotKey_Property = "DelayedScreenshotHotKey";
		private Hotkey _DelayedScreenshotHotKey;

		/// <summary>
		/// Screenshot and share hotkey
		/// </summary>
		private const string ScreenshotAndShareHotKey_Property = "ScreenshotAndShareHotKey";
		private Hotkey _ScreenshotAndShareHotKey;

		/// <summary>
		/// Window screenshot hotkey
		/// </summary>
		private const string WindowScreenshotHotKey_Property = "WindowScreenshotHotKey";
		private Hotkey _WindowScreenshotHotKey;

		/// <summary>
		/// Screen recording hotkey
		/// </summary>
		private const string ScreenRecordingHotKey_Property = "ScreenRecordingHotKey";
		private Hotkey _ScreenRecordingHotKey;

		/// <summary>
		/// Start recording hotkey
		/// </summary>
		private const string StartRecordingHotKey_Property = "StartRecordingHotKey";
		private Hotkey _StartRecordingHotKey;

		/// <summary>
		/// Finish recording hotkey
		/// </summary>
		private const string FinishRecordingHotKey_Property = "FinishRecordingHotKey";
		private Hotkey _FinishRecordingHotKey;

		/// <summary>
		/// Web camera hotkey
		/// </summary>
		private const string WebCamHotKey_Property = "WebCamHotKey";
		private Hotkey _WebCamHotKey;

		/// <summary>
		/// Upload clipboard content hotkey
		/// </summary>
		private const string UploadClipboardContentHotKey_Property = "UploadClipboardContentHotKey";
		private Hotkey _UploadClipboardContentHotKey;

		/// <summary>
		/// External app hotkey
		/// </summary>
		private const string ExternalAppHotkey_Property = "ExternalAppHotkey";
		private Hotkey _ExternalAppHotkey;

		/// <summary>
		/// Toggle Window hotkey
		/// </summary>
		private const string ToggleWindowHotKey_Property = "ToggleWindowHotKey";
		private Hotkey _ToggleWindowHotKey;

		#endregion
		#endregion
		#region overview

		/// <summary>
		/// is fully loaded - no event triggers needed
		/// </summary>
		private bool loaded = false;

		#endregion

		#region commands

		/// <summary>
		/// Sign out command
		/// </summary>
		private const string SignOutCommand_Property = "SignOutCommand";
		/// <summary>
		/// Backing fields for the commands. CreateCommands writes the first six directly without
		/// change notification, and the four Slack and Trello commands through their setters.
		/// </summary>
		private ICommand _SignOutCommand;

		/// <summary>
		/// Sign in command
		/// </summary>
		private const string SignInCommand_Property = "SignInCommand";
		private ICommand _SignInCommand;

		/// <summary>
		/// Check for updates command
		/// </summary>
		private const string CheckForUpdatesCommand_Property = "CheckForUpdatesCommand";
		private ICommand _CheckForUpdatesCommand;

		/// <summary>
		/// Select save video recording path command
		/// </summary>
		private const string SelectSaveVideoRecordingPathCommand_Property = "SelectSaveVideoRecordingPathCommand";
		private ICommand _SelectSaveVideoRecordingPathCommand;

		/// <summary>
		/// Restore hotkey defaults command
		/// </summary>
		private const string RestoreHotKeyDefaultsCommand_Property = "RestoreHotKeyDefaultsCommand";
		private ICommand _RestoreHotKeyDefaultsCommand;

		/// <summary>
		/// Textbox hotkey got focus command
		/// </summary>
		private const string GotFocusCommand_Property = "GotFocusCommand";
		private ICommand _GotFocusCommand;

		/// <summary>
		/// Is Slack authorized
		/// </summary>
		private const string IsSlackAuthorized_Property = "IsSlackAuthorized";
		/// <summary>
		/// True when the settings hold a Slack token. Set at load, by a successful authorize, and
		/// to false by remove.
		/// </summary>
		private bool _IsSlackAuthorized;

		/// <summary>
		/// Is Trello authorized
		/// </summary>
		private const string IsTrelloAuthorized_Property = "IsTrelloAuthorized";
		/// <summary>
		/// True only when both the Trello token and the Trello user id are non-empty.
		/// </summary>
		private bool _IsTrelloAuthorized;

		/// <summary>
		/// Login on Slack command
		/// </summary>
		private const string AuthorizeSlackCommand_Property = "AuthorizeSlackCommand";
		private ICommand _AuthorizeSlackCommand;

		/// <summary>
		/// Remove Slack command
		/// </summary>
		private const string RemoveSlackCommand_Property = "RemoveSlackCommand";
		private ICommand _RemoveSlackCommand;

		/// <summary>
		/// Login on Trello command
		/// </summary>
		private const string AuthorizeTrelloCommand_Property = "AuthorizeTrelloCommand";
		private ICommand _AuthorizeTrelloCommand;

		/// <summary>
		/// Remove Trello command
		/// </summary>
		private const string RemoveTrelloCommand_Property = "RemoveTrelloCommand";
		private ICommand _RemoveTrelloCommand;

		#endregion
		#region private vars
		/// <summary>
		/// We need to store this value for Tracking
		/// </summary>
		private bool _IsAutoScreenshotUploadEnabled_Init;

		
		/// <summary>
		/// Baseline from load time, compared in ApplyChanges so that a tracking event is sent only
		/// when launch at login was turned on during this session.
		/// </summary>
		private bool _IsLaunchAtLoginEnabled_Init;

		private ResizeType _ResizeType_Init;

		#endregion
		#endregion
		#endregion
		#region constructors

		/// <summary>
		/// The services are stored, the window titles are set and the fixed choice lists are
		/// filled, all before Initialize loads values, because Initialize assigns the choices the
		/// lists must already hold.
		/// </summary>
		public SettingsViewModel(
			IWindowManager windowManager,
			IHotkeyService hotkeyService,
			ISessionManager sessionManager,
			IVersionInfo versionInfo,
			IProxyHelper proxyHelper,
			INotificationService notification,
			ILogger logger) : base(logger)
		{
			_windowManager = windowManager;
			// Looked up here rather than taken as a parameter, so the service locator must be
			// configured before this view model is constructed.
			_settings = ServiceLocator.Current.GetInstance<ISettingsProvider>();
			_hotkeyService = hotkeyService;
			_sessionManager = sessionManager;
			_versionInfo = versionInfo;
			_proxyHelper = proxyHelper;
			_notification = notification;

			Title = "Settings";

			// Renames the inherited OK command's caption to Save; its action is DoOkCommand below.
			OkCommand.Title = "Save";

			#region init bindings

			// InitDropLinkTypes
			DropLinkTypes = new ObservableCollection<KeyValueItem<DropReadyAction, string>>();
			// The four DropReadyAction values offered for copying a link, in display order.
			DropLinkTypes.Add(new KeyValueItem<DropReadyAction, string>(DropReadyAction.CopyShareLink, "Copy Share link"));
			DropLinkTypes.Add(new KeyValueItem<DropReadyAction, string>(DropReadyAction.CopyDirectLink, "Copy Direct link"));
			DropLinkTypes.Add(new KeyValueItem<DropReadyAction, string>(DropReadyAction.CopyDownloadLink, "Copy Download link"));
			DropLinkTypes.Add(new KeyValueItem<DropReadyAction, string>(DropReadyAction.CopyContent, "Copy Content"));

			// InitAvailableAudioFormats
			AvailableAudioFormats.Add(new KeyValueItem<AudioFormat, string>(AudioFormat.AAC, "AAC"));
			AvailableAudioFormats.Add(new KeyValueItem<AudioFormat, string>(AudioFormat.MP3, "MP3"));

			// InitResizeTypes
			ResizeTypes.Add(new KeyValueItem<ResizeType, string>(ResizeType.Original, "Original"));
			// The labels carry example sizes only; the actual dimensions for each ResizeType are
			// decided by other code.
			ResizeTypes.Add(new KeyValueItem<ResizeType, string>(ResizeType.Large, "Large (e.g. 1280x786)"));
			ResizeTypes.Add(new KeyValueItem<ResizeType, string>(ResizeType.Medium, "Medium (e.g. 640x360)"));
			ResizeTypes.Add(new KeyValueItem<ResizeType, string>(ResizeType.Small, "Small (e.g. 432x240)"));

			#endregion

			// Runs last so that the lists above exist when it assigns the loaded values, and so
			// that loaded is still false while it does.
			Initialize();
		}

		#endregion
		#region properties

		#region bindings

		#region tab
		/// <summary>
		/// Selected tab index
		/// </summary>
		public int SelectedTabIndex
		{
			get { return _SelectedTabIndex; }
			set 
			{
				Set(SelectedTabIndex_Property, ref _SelectedTabIndex, value);

				// One assignment sets both buttons' visibility: on tab 1 both are hidden, on any
				// other tab both are shown.
				OkCommand.IsVisible = CancelCommand.IsVisible = _SelectedTabIndex != 1;
			}
		}
		#endregion

		#region account

		/// <summary>
		/// Username for display
		/// </summary>
		public string UserName
		{
			get { return _UserName; }
			set { Set(UserName_Property, ref _UserName, value); }
		}

		/// <summary>
		/// Is signed in
		/// </summary>
		public bool IsSignedIn
		{
			get { return _IsSignedIn; }
			set { Set(IsSignedIn_Property, ref _IsSignedIn, value); }
		}

		#endregion

		#region general

		/// <summary>
		/// Set true if running a store app version
		/// </summary>
		public bool WinStoreApp
		{
			get { return _WinStoreApp; }
			set { Set(WinStoreApp_Property, ref _WinStoreApp, value); }
		}

		/// <summary>
		/// If automatic update setting is enabled
		/// </summary>
		public bool IsAutomaticUpdateEnabled
		{
			get { return _IsAutomaticUpdateEnabled; }
			set { Set(IsAutomaticUpdateEnabled_Property, ref _IsAutomaticUpdateEnabled, value); }
		}

		/// <summary>
		/// Text for current version etc
		/// </summary>
		public string CheckForUpdatesDesc
		{
			get { return _CheckForUpdatesDesc; }
			set { Set(CheckForUpdatesDesc_Property, ref _CheckForUpdatesDesc, value); }
		}

		/// <summary>
		/// Is launch at login enabled
		/// </summary>
		public bool IsLaunchAtLoginEnabled
		{
			get { return _IsLaunchAtLoginEnabled; }
			set { Set(IsLaunchAtLoginEnabled_Property, ref _IsLaunchAtLoginEnabled, value); }
		}

		/// <summary>
		/// Is pin to taskbar enabled
		/// </summary>
		public bool IsPinToTaskbarEnabled
		{
			get { return _IsPinToTaskbarEnabled; }
			set { Set(IsPinToTaskbarEnabled_Property, ref _IsPinToTaskbarEnabled, value); }
		}

		/// <summary>
		/// Is ATL+C enabled
		/// </summary>
		public bool IsAutoScreenshotUploadEnabled
		{
			get { return _IsAutoScreenshotUploadEnabled; }
			set
			{
				// Remapping happens only when the flag is turned on; turning it off just stores
				// the value.
				if (value)
				{
					// A slot is moved only when its key is PrintScreen and no modifiers are held.
					// A chord such as Ctrl+PrintScreen stays where it is.
					if (ScreenshotHotKey != null
						&& ScreenshotHotKey.Key == Key.Snapshot
						&& ScreenshotHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						// The assignment goes through the ScreenshotHotKey setter, so once loaded
						// the new chord is checked for duplicates and is rejected with a message
						// if another slot already uses Alt+Shift+5.
						ScreenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Shift);

						#endregion
					}

					if (ScreenshotAndAnnotateHotKey != null
						&& ScreenshotAndAnnotateHotKey.Key == Key.Snapshot
						&& ScreenshotAndAnnotateHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						// Same fixed chord that DoRestoreHotkeyDefaults uses for this slot.
						ScreenshotAndAnnotateHotKey = new Hotkey(true, Key.A, ModifierKeys.Alt | ModifierKeys.Shift);

						#endregion
					}

					if (DelayedScreenshotHotKey != null
						&& DelayedScreenshotHotKey.Key == Key.Snapshot
						&& DelayedScreenshotHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						// Adds Control to the screenshot chord, so Alt+Shift+5 and
						// Ctrl+Alt+Shift+5 stay distinct for ValidateHotkeyAction.
						DelayedScreenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Shift | ModifierKeys.Control);

						#endregion
					}

					if (WindowScreenshotHotKey != null
						&& WindowScreenshotHotKey.Key == Key.Snapshot
						&& WindowScreenshotHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						WindowScreenshotHotKey = new Hotkey(true, Key.D4, ModifierKeys.Alt | ModifierKeys.Shift);

						#endregion
					}

					if (ScreenshotAndShareHotKey != null
						&& ScreenshotAndShareHotKey.Key == Key.Snapshot
						&& ScreenshotAndShareHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						ScreenshotAndShareHotKey = new Hotkey(true, Key.D7, ModifierKeys.Alt | ModifierKeys.Shift);

						#endregion
					}

					if (ScreenRecordingHotKey != null
						&& ScreenRecordingHotKey.Key == Key.Snapshot
						&& ScreenRecordingHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						// Screen recording, start recording and finish recording all use the 6 key
						// and are told apart only by their modifiers: Alt+Shift, Ctrl+Shift and
						// Ctrl+Alt+Shift.
						ScreenRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Alt | ModifierKeys.Shift);

						#endregion
					}

					if (WebCamHotKey != null
						&& WebCamHotKey.Key == Key.Snapshot
						&& WebCamHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						WebCamHotKey = new Hotkey(true, Key.D8, ModifierKeys.Alt | ModifierKeys.Shift);

						#endregion
					}

					if (StartRecordingHotKey != null
						&& StartRecordingHotKey.Key == Key.Snapshot
						&& StartRecordingHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						StartRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Control | ModifierKeys.Shift);

						#endregion
					}

					if (FinishRecordingHotKey != null
						&& FinishRecordingHotKey.Key == Key.Snapshot
						&& FinishRecordingHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						FinishRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);

						#endregion
					}

					if (UploadClipboardContentHotKey != null
						&& UploadClipboardContentHotKey.Key == Key.Snapshot
						&& UploadClipboardContentHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						UploadClipboardContentHotKey = new Hotkey(true, Key.U, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);

						#endregion
					}

					if (ToggleWindowHotKey != null
						&& ToggleWindowHotKey.Key == Key.Snapshot
						&& ToggleWindowHotKey.Mods == ModifierKeys.None)
					{
						#region taken actions

						ToggleWindowHotKey = new Hotkey(true, Key.C, ModifierKeys.Control | ModifierKeys.Shift);

						#endregion
					}

					if (ExternalAppHotkey != null
						&& ExternalAppHotkey.Key == Key.Snapshot
						&& ExternalAppHotkey.Mods == ModifierKeys.None)
					{
						#region taken actions

						ExternalAppHotkey = new Hotkey(true, Key.D9, ModifierKeys.Alt | ModifierKeys.Shift);

						#endregion
					}
				}

				// Stored after the remapping, and stored whether the value is true or false.
				// During Initialize this runs before any hotkey is loaded, so every slot is still
				// null and nothing is remapped.
				Set(IsAutoScreenshotUploadEnabled_Property, ref _IsAutoScreenshotUploadEnabled, value);
			}
		}

		#endregion

		#region notifications

		/// <summary>
		/// Link types to display
		/// </summary>		
		public ObservableCollection<KeyValueItem<DropReadyAction, string>> DropLinkTypes
		{
			get { return _DropLinkTypes; }
			set { Set(DropLinkTypes_Property, ref _DropLinkTypes, value); }
		}

		/// <summary>
		/// Copy link to clipboard type
		/// </summary>
		public CheckedItem<DropReadyAction> CopyLinkToClipboardType
		{
			get { return _CopyLinkToClipboardType; }
			set { Set(CopyLinkToClipboardType_Property, ref _CopyLinkToClipboardType, value); }
		}

		/// <summary>
		/// Selected copy link type
		/// </summary>
		public KeyValueItem<DropReadyAction, string> SelectedCopyLinkType
		{
			get { return _SelectedCopyLinkType; }
			set { Set(SelectedCopyLinkType_Property, ref _SelectedCopyLinkType, value); }
		}

		/// <summary>
		/// Is launch viewer when a captured media is ready enabled
		/// </summary>
		public bool IsLaunchViewerWhenDropIsReadyEnabled
		{
			get { return _IsLaunchViewerWhenDropIsReadyEnabled; }
			set { Set(IsLaunchViewerWhenDropIsReadyEnabled_Property, ref _IsLaunchViewerWhenDropIsReadyEnabled, value); }
		}

		/// <summary>
		/// Is show notifications enabled
		/// </summary>
		public bool IsShowNotificationsEnabled
		{
			get { return _IsShowNotificationsEnabled; }
			set { Set(IsShowNotificationsEnabled_Property, ref _IsShowNotificationsEnabled, value); }
		}

		/// <summary>
		/// Is play sounds enabled
		/// </summary>
		public bool IsPlaySoundsEnabled
		{
			get { return _IsPlaySoundsEnabled; }
			set { Set(IsPlaySoundsEnabled_Property, ref _IsPlaySoundsEnabled, value); }
		}

		#endregion

		#region advanced

		/// <summary>
		/// Is log enabled
		/// </summary>
		public bool IsLogEnabled
		{
			get { return _IsLogEnabled; }
			set { Set(IsLogEnabled_Property, ref _IsLogEnabled, value); }
		}

		/// <summary>
		/// If internal build enable internal logging
		/// </summary>
		public bool IsInternalBuild
		{
			get { return _IsInternalBuild; }
			set { Set(IsInternalBuild_Property, ref _IsInternalBuild, value); }
		}

		/// <summary>
		/// Use BrariVo push notification service
		/// </summary>
		public bool UseBrariVoPushNotificationService
		{
			get { return _UseBrariVoPushNotificationService; }
			set { Set(UseBrariVoPushNotificationService_Property, ref _UseBrariVoPushNotificationService, value); }
		}

		/// <summary>
		/// Use BrariVo push notification service alt host
		/// </summary>
		public bool UseBrariVoPushNotificationServiceAltHost
		{
			get { return _UseBrariVoPushNotificationServiceAltHost; }
			set { Set(UseBrariVoPushNotificationServiceAltHost_Property, ref _UseBrariVoPushNotificationServiceAltHost, value); }
		}

		/// <summary>
		/// Default user agent used by BrariVo
		/// </summary>
		public string DefaultUserAgent
		{
			get { return _DefaultUserAgent; }
			set { Set(DefaultUserAgent_Property, ref _DefaultUserAgent, value); }
		}

		/// <summary>
		/// Overriden user agent used by BrariVo
		/// </summary>
		public CheckedItem<string> OverrideUserAgent
		{
			get { return _OverrideUserAgent; }
			set { Set(OverrideUserAgent_Property, ref _OverrideUserAgent, value); }
		}

		/// <summary>
		/// Use staging environment
		/// </summary>
		public bool UseStagingEnvironment
		{
			get { return _UseStagingEnvironment; }
			set { Set(UseStagingEnvironment_Property, ref _UseStagingEnvironment, value); }
		}

		#endregion

		#region plan

		/// <summary>
		/// Plan slave viewmodel
		/// </summary>
		public PlanViewModel Plan
		{
			get { return _Plan; }
			set { Set(Plan_Property, ref _Plan, value); }
		}

		#endregion

		#region proxy

		/// <summary>
		/// Is proxy enabled
		/// </summary>
		public bool IsProxyEnabled
		{
			get { return _IsProxyEnabled; }
			set { Set(IsProxyEnabled_Property, ref _IsProxyEnabled, value); }
		}

		/// <summary>
		/// Proxy slave viewmodel
		/// </summary>
		public ProxyViewModel Proxy
		{
			get { return _Proxy; }
			set { Set(Proxy_Property, ref _Proxy, value); }
		}

		#endregion

		#region push

		/// <summary>
		/// Push methods
		/// </summary>
		public ObservableCollection<KeyValueItem<int, string>> PushMethods
		{
			get { return _PushMethods; }
			set { Set(PushMethods_Property, ref _PushMethods, value); }
		}

		/// <summary>
		/// Selected push method
		/// </summary>
		public int PushNotificationMethod
		{
			get { return _PushNotificationMethod; }
			set { Set(PushNotificationMethod_Property, ref _PushNotificationMethod, value); }
		}

		#endregion

		#region recording

		/// <summary>
		/// Default directory for recordings
		/// </summary>
		public CheckedItem<string> SaveVideoRecordingPath
		{
			get { return _SaveVideoRecordingPath; }
			set { Set(SaveVideoRecordingPath_Property, ref _SaveVideoRecordingPath, value); }
		}

		/// <summary>
		/// Enable CUDA
		/// </summary>
		public bool IsHardwareAccelerationEnabled
		{
			get { return _IsHardwareAccelerationEnabled; }
			set { Set(IsHardwareAccelerationEnabled_Property, ref _IsHardwareAccelerationEnabled, value); }
		}

		/// <summary>
		/// Recording quality
		/// </summary>
		public int RecordingQuality
		{
			get { return _RecordingQuality; }
			set { Set(RecordingQuality_Property, ref _RecordingQuality, value); }
		}

		/// <summary>
		/// Recording FPS
		/// </summary>
		public int RecordingFPS
		{
			get { return _RecordingFPS; }
			set { Set(RecordingFPS_Property, ref _RecordingFPS, value); }
		}

		/// <summary>
		/// Max recording FPS
		/// </summary>
		public int RecordingMaxFPS
		{
			get { return _RecordingMaxFPS; }
			set { Set(RecordingMaxFPS_Property, ref _RecordingMaxFPS, value); }
		}

		/// <summary>
		/// Is force audio sync enabled
		/// </summary>
		public bool IsForceAudioSyncEnabled
		{
			get { return _IsForceAudioSyncEnabled; }
			set { Set(IsForceAudioSyncEnabled_Property, ref _IsForceAudioSyncEnabled, value); }
		}

		/// <summary>
		/// Is countdown enabled
		/// </summary>
		public bool IsRecordingCountdownEnabled
		{
			get { return _IsRecordingCountdownEnabled; }
			set { Set(IsRecordingCountdownEnabled_Property, ref _IsRecordingCountdownEnabled, value); }
		}

		/// <summary>
		/// Is recording mouse cursor enabled
		/// </summary>
		public bool IsRecordingMouseCursorEnabled
		{
			get { return _IsRecordingMouseCursorEnabled; }
			set { Set(IsRecordingMouseCursorEnabled_Property, ref _IsRecordingMouseCursorEnabled, value); }
		}

		/// <summary>
		/// Is recording mouse clicks enabled
		/// </summary>
		public bool IsRecordingMouseClicksEnabled
		{
			get { return _IsRecordingMouseClicksEnabled; }
			set { Set(IsRecordingMouseClicksEnabled_Property, ref _IsRecordingMouseClicksEnabled, value); }
		}

		/// <summary>
		/// Is recording keystrokes enabled
		/// </summary>
		public bool IsRecordingKeystrokesEnabled
		{
			get { return _IsRecordingKeystrokesEnabled; }
			set { Set(IsRecordingKeystrokesEnabled_Property, ref _IsRecordingKeystrokesEnabled, value); }
		}

		/// <summary>
		/// Is picture in picture enabled
		/// </summary>
		public bool IsByDefaultPictureInPictureOn
		{
			get { return _IsByDefaultPictureInPictureOn; }
			set { Set(IsByDefaultPictureInPictureOn_Property, ref _IsByDefaultPictureInPictureOn, value); }
		}

		/// <summary>
		/// Is minimize to taskbar during full screen recording enabled
		/// </summary>
		public bool IsMinimizeToTaskbarRecordingFullScreenOn
		{
			get { return _IsMinimizeToTaskbarRecordingFullScreenOn; }
			set { Set(IsMinimizeToTaskbarRecordingFullScreenOn_Property, ref _IsMinimizeToTaskbarRecordingFullScreenOn, value); }
		}

		#endregion

		#region media

		/// <summary>
		/// Resize types
		/// </summary>
		public ObservableCollection<KeyValueItem<ResizeType, string>> ResizeTypes
		{
			get { return _ResizeTypes; }
			set { Set(ResizeTypes_Property, ref _ResizeTypes, value); }
		}

		/// <summary>
		/// Available audio formats
		/// </summary>
		public ObservableCollection<KeyValueItem<AudioFormat, string>> AvailableAudioFormats
		{
			get { return _AvailableAudioFormats; }
			set { Set(AvailableAudioFormats_Property, ref _AvailableAudioFormats, value); }
		}

		/// <summary>
		/// Audio encoding
		/// </summary>
		public AudioFormat AudioEncoding
		{
			get { return _AudioEncoding; }
			set { Set(AudioEncoding_Property, ref _AudioEncoding, value); }
		}

		#endregion

		#region shortcuts

		/// <summary>
		/// Screenshot hotkey
		/// </summary>
		public Hotkey ScreenshotHotKey
		{
			get { return _ScreenshotHotKey; }
			set
			{
				// Before Initialize finishes, loaded is false, so stored hotkeys are taken as they
				// are, with no duplicate check and no auto-upload change.
				if (loaded)
				{
					var hotkey = value;
					// A null value skips both checks and is stored.
					if (hotkey != null)
					{
						// Action number 1 exempts this slot from the duplicate check and matches
						// case 1 in PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 1);
						if (!string.IsNullOrEmpty(r))
						{
							// The message names the first other slot that already uses the chord,
							// for example the shortcut text followed by " is used to take a
							// delayed screenshot".
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							// On a clash the value is not stored, so the slot keeps its previous
							// chord.
							return;
						}

						// Binding bare PrintScreen to a hotkey conflicts with auto screenshot
						// upload, so the upload is switched off. The setter then runs with false
						// and does not remap anything.
						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				// Reached when the chord is free or the view model is still loading.
				Set(ScreenshotHotKey_Property, ref _ScreenshotHotKey, value);
			}
		}

		/// <summary>
		/// Screenshot and annotate hotkey
		/// </summary>
		public Hotkey ScreenshotAndAnnotateHotKey
		{
			get { return _ScreenshotAndAnnotateHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 2 exempts this slot and matches case 2 in
						// PrintScreenHotKeyPressed; the rest works as in ScreenshotHotKey.
						string r = ValidateHotkeyAction(value, 2);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(ScreenshotAndAnnotateHotKey_Property, ref _ScreenshotAndAnnotateHotKey, value);
			}
		}

		/// <summary>
		/// Delayed screenshot
		/// </summary>
		public Hotkey DelayedScreenshotHotKey
		{
			get { return _DelayedScreenshotHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 3 exempts this slot and matches case 3 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 3);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(DelayedScreenshotHotKey_Property, ref _DelayedScreenshotHotKey, value);
			}
		}

		/// <summary>
		/// Screenshot and share hotkey
		/// </summary>
		public Hotkey ScreenshotAndShareHotKey
		{
			get { return _ScreenshotAndShareHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 5 exempts this slot and matches case 5 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 5);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(ScreenshotAndShareHotKey_Property, ref _ScreenshotAndShareHotKey, value);
			}
		}

		/// <summary>
		/// Window screenshot hotkey
		/// </summary>
		public Hotkey WindowScreenshotHotKey
		{
			get { return _WindowScreenshotHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 7 exempts this slot and matches case 7 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 7);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(WindowScreenshotHotKey_Property, ref _WindowScreenshotHotKey, value);
			}
		}

		/// <summary>
		/// Screen recording hotkey
		/// </summary>
		public Hotkey ScreenRecordingHotKey
		{
			get { return _ScreenRecordingHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 4 exempts this slot and matches case 4 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 4);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(ScreenRecordingHotKey_Property, ref _ScreenRecordingHotKey, value);
			}
		}

		/// <summary>
		/// Start recording hotkey
		/// </summary>
		public Hotkey StartRecordingHotKey
		{
			get { return _StartRecordingHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 11 exempts this slot and matches case 11 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 11);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(StartRecordingHotKey_Property, ref _StartRecordingHotKey, value);
			}
		}

		/// <summary>
		/// Finish recording hotkey
		/// </summary>
		public Hotkey FinishRecordingHotKey
		{
			get { return _FinishRecordingHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 12 exempts this slot and matches case 12 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 12);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(FinishRecordingHotKey_Property, ref _FinishRecordingHotKey, value);
			}
		}

		/// <summary>
		/// Web camera hotkey
		/// </summary>
		public Hotkey WebCamHotKey
		{
			get { return _WebCamHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 6 exempts this slot and matches case 6 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 6);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(WebCamHotKey_Property, ref _WebCamHotKey, value);
			}
		}

		/// <summary>
		/// Upload clipboard content hotkey
		/// </summary>
		public Hotkey UploadClipboardContentHotKey
		{
			get { return _UploadClipboardContentHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 8 exempts this slot and matches case 8 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 8);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(UploadClipboardContentHotKey_Property, ref _UploadClipboardContentHotKey, value);
			}
		}

		/// <summary>
		/// External app hotkey
		/// </summary>
		public Hotkey ExternalAppHotkey
		{
			get { return _ExternalAppHotkey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 9 exempts this slot and matches case 9 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 9);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(ExternalAppHotkey_Property, ref _ExternalAppHotkey, value);
			}
		}

		/// <summary>
		/// Toggle Window hotkey
		/// </summary>
		public Hotkey ToggleWindowHotKey
		{
			get { return _ToggleWindowHotKey; }
			set
			{
				if (loaded)
				{
					var hotkey = value;
					if (hotkey != null)
					{
						// Action number 10 exempts this slot and matches case 10 in
						// PrintScreenHotKeyPressed.
						string r = ValidateHotkeyAction(value, 10);
						if (!string.IsNullOrEmpty(r))
						{
							_notification.ShowMessage("Already assigned", hotkey.Shortcut + " is used to " + r);
							return;
						}

						if (hotkey.Key == Key.Snapshot
							&& hotkey.Mods == ModifierKeys.None)
						{
							if (IsAutoScreenshotUploadEnabled)
							{
								IsAutoScreenshotUploadEnabled = false;
							}
						}
					}
				}

				Set(ToggleWindowHotKey_Property, ref _ToggleWindowHotKey, value);
			}
		}

		/// <summary>
		/// Returns the action already using the shortcut, or empty if it is free
		/// </summary>
		private string ValidateHotkeyAction(Hotkey test, int action)
		{
			// Each slot is tested in a fixed order by comparing Shortcut values with ==, skipping
			// null slots and the slot whose number equals action. The first match wins. For
			// example, test set to the screenshot chord with action 4 returns "take a screenshot".
			// The caller must not pass a null test.
			if (ScreenshotHotKey != null && ScreenshotHotKey.Shortcut == test.Shortcut && action != 1)
				return "take a screenshot";

			if (ScreenshotAndAnnotateHotKey != null && ScreenshotAndAnnotateHotKey.Shortcut == test.Shortcut && action != 2)
				return "take a screenshot and annotate";

			if (DelayedScreenshotHotKey != null && DelayedScreenshotHotKey.Shortcut == test.Shortcut && action != 3)
				return "take a delayed screenshot";

			if (ScreenRecordingHotKey != null && ScreenRecordingHotKey.Shortcut == test.Shortcut && action != 4)
				return "record a screen";

			if (ScreenshotAndShareHotKey != null && ScreenshotAndShareHotKey.Shortcut == test.Shortcut && action != 5)
				return "take a screenshot & share via email";

			if (WebCamHotKey != null && WebCamHotKey.Shortcut == test.Shortcut && action != 6)
				return "record from camera";

			if (WindowScreenshotHotKey != null && WindowScreenshotHotKey.Shortcut == test.Shortcut && action != 7)
				return "take a window screenshot";

			if (UploadClipboardContentHotKey != null && UploadClipboardContentHotKey.Shortcut == test.Shortcut && action != 8)
				return "upload from clipboard";

			if (ExternalAppHotkey != null && ExternalAppHotkey.Shortcut == test.Shortcut && action != 9)
				return "upload from external app";

			if (ToggleWindowHotKey != null && ToggleWindowHotKey.Shortcut == test.Shortcut && action != 10)
				return "toggle window";

			if (StartRecordingHotKey != null && StartRecordingHotKey.Shortcut == test.Shortcut && action != 11)
				return "start/pause/resume a recording";

			if (FinishRecordingHotKey != null && FinishRecordingHotKey.Shortcut == test.Shortcut && action != 12)
				return "finish a recording";

			// No other slot uses the chord. Callers treat null or empty as free.
			return string.Empty;
		}
		#endregion
		#endregion
		#region commands

		/// <summary>
		/// Sign out command
		/// </summary>
		public ICommand SignOutCommand
		{
			get { return _SignOutCommand; }
			set { Set(SignOutCommand_Property, ref _SignOutCommand, value); }
		}

		/// <summary>
		/// Sign in command
		/// </summary>
		public ICommand SignInCommand
		{
			get { return _SignInCommand; }
			set { Set(SignInCommand_Property, ref _SignInCommand, value); }
		}

		/// <summary>
		/// Check for updates command
		/// </summary>
		public ICommand CheckForUpdatesCommand
		{
			get { return _CheckForUpdatesCommand; }
			set { Set(CheckForUpdatesCommand_Property, ref _CheckForUpdatesCommand, value); }
		}

		/// <summary>
		/// Select save video recording path command
		/// </summary>
		public ICommand SelectSaveVideoRecordingPathCommand
		{
			get { return _SelectSaveVideoRecordingPathCommand; }
			set { Set(SelectSaveVideoRecordingPathCommand_Property, ref _SelectSaveVideoRecordingPathCommand, value); }
		}

		/// <summary>
		/// Restore hotkey defaults command
		/// </summary>
		public ICommand RestoreHotKeyDefaultsCommand
		{
			get { return _RestoreHotKeyDefaultsCommand; }
			set { Set(RestoreHotKeyDefaultsCommand_Property, ref _RestoreHotKeyDefaultsCommand, value); }
		}

		/// <summary>
		/// Textbox hotkey got focus command
		/// </summary>
		public ICommand GotFocusCommand
		{
			get { return _GotFocusCommand; }
			set { Set(GotFocusCommand_Property, ref _GotFocusCommand, value); }
		}
		#region slack

		/// <summary>
		/// Is Slack authorized
		/// </summary>
		public bool IsSlackAuthorized
		{
			get { return _IsSlackAuthorized; }
			set { Set(IsSlackAuthorized_Property, ref _IsSlackAuthorized, value); }
		}

		/// <summary>
		/// Is Trello authorized
		/// </summary>
		public bool IsTrelloAuthorized
		{
			get { return _IsTrelloAuthorized; }
			set { Set(IsTrelloAuthorized_Property, ref _IsTrelloAuthorized, value); }
		}

		/// <summary>
		/// Login on Slack command
		/// </summary>
		public ICommand AuthorizeSlackCommand
		{
			get { return _AuthorizeSlackCommand; }
			set { Set(AuthorizeSlackCommand_Property, ref _AuthorizeSlackCommand, value); }
		}

		/// <summary>
		/// Remove Slack command
		/// </summary>
		public ICommand RemoveSlackCommand
		{
			get { return _RemoveSlackCommand; }
			set { Set(RemoveSlackCommand_Property, ref _RemoveSlackCommand, value); }
		}

		/// <summary>
		/// Login on Trello command
		/// </summary>
		public ICommand AuthorizeTrelloCommand
		{
			get { return _AuthorizeTrelloCommand; }
			set { Set(AuthorizeTrelloCommand_Property, ref _AuthorizeTrelloCommand, value); }
		}

		/// <summary>
		/// Remove Trello command
		/// </summary>
		public ICommand RemoveTrelloCommand
		{
			get { return _RemoveTrelloCommand; }
			set { Set(RemoveTrelloCommand_Property, ref _RemoveTrelloCommand, value); }
		}

		#endregion
		#endregion
		#endregion

		#region protected methods
		/// <summary>
		/// The base commands are created first, then this class's commands. Each Do method below is
		/// the action of one of them.
		/// </summary>
		protected override void CreateCommands()
		{
			base.CreateCommands();

			_SignOutCommand = new RelayCommand(DoSignOutCommand);
			_SignInCommand = new RelayCommand(DoSignInCommand);
			_CheckForUpdatesCommand = new RelayCommand(DoCheckForUpdatesCommand);
			_SelectSaveVideoRecordingPathCommand = new RelayCommand(DoSelectSaveVideoRecordingPathCommand);
			_RestoreHotKeyDefaultsCommand = new RelayCommand(DoRestoreHotkeyDefaults);
			// The int parameter is the shortcut text box number, 1 to 12, the same numbering used
			// by the setters and by PrintScreenHotKeyPressed.
			_GotFocusCommand = new RelayCommand<int>(DoShortcutTextboxGotFocus);

			#region slack
			// Assigned through the setters, so a bound view is notified of these four commands.
			AuthorizeSlackCommand = new RelayCommand(DoAuthorizeSlackCommand);
			RemoveSlackCommand = new RelayCommand(DoRemoveSlackCommand);
			AuthorizeTrelloCommand = new RelayCommand(DoAuthorizeTrelloCommand);
			RemoveTrelloCommand = new RelayCommand(DoRemoveTrelloCommand);
			#endregion
		}

		#region commandrelays

		/// <summary>
		/// Sign out current user
		/// </summary>
		private async void DoSignOutCommand()
		{
			// Waits for the session to close before leaving.
			await _sessionManager.CloseSession();
			// Leaves through the cancel path, so ApplyChanges is not run and unsaved edits here
			// are not written, while hotkeys are still re-registered.
			OnCancel();
		}

		/// <summary>
		/// Sign in the user
		/// </summary>
		private void DoSignInCommand()
		{
			// Starts sign-in and closes this window through the cancel path, without saving.
			_windowManager.SignIn();

			OnCancel();
		}

		/// <summary>
		/// Check for updates
		/// </summary>
		private void DoCheckForUpdatesCommand()
		{
			// The update service is resolved each time the command runs rather than held in a
			// field.
			var updateService = ServiceLocator.Current.GetInstance<IUpdateService>();
			updateService.CheckForUpdates();
		}

		/// <summary>
		/// Select save video recording path
		/// </summary>
		private void DoSelectSaveVideoRecordingPathCommand()
		{
			var folderDialog = new FolderBrowserDialog();
			// The path changes only when the dialog returns OK. Cancelling leaves the previous
			// folder in place.
			if (folderDialog.ShowDialog() == DialogResult.OK)
			{
				// Only Data changes on the existing object; IsChecked is not touched, and the
				// folder is checked for existence in ApplyChanges, not here.
				SaveVideoRecordingPath.Data = folderDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Restore default hotkey
		/// </summary>
		private void DoRestoreHotkeyDefaults()
		{
			// Each assignment goes through its setter, so once loaded the duplicate check compares
			// it with the other slots as they stand at that moment, including slots not yet reset
			// further down.
			ScreenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Shift);
			ScreenshotAndAnnotateHotKey = new Hotkey(true, Key.A, ModifierKeys.Alt | ModifierKeys.Shift);
			DelayedScreenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
			WindowScreenshotHotKey = new Hotkey(true, Key.D4, ModifierKeys.Alt | ModifierKeys.Shift);
			ScreenshotAndShareHotKey = new Hotkey(true, Key.D7, ModifierKeys.Alt | ModifierKeys.Shift);
			ScreenRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Alt | ModifierKeys.Shift);
			WebCamHotKey = new Hotkey(true, Key.D8, ModifierKeys.Alt | ModifierKeys.Shift);
			StartRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Control | ModifierKeys.Shift);
			FinishRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
			UploadClipboardContentHotKey = new Hotkey(true, Key.U, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
			ToggleWindowHotKey = new Hotkey(true, Key.C, ModifierKeys.Control | ModifierKeys.Shift);
			ExternalAppHotkey = new Hotkey(true, Key.D9, ModifierKeys.Alt | ModifierKeys.Shift);
		}

		/// <summary>
		/// Number of the shortcut text box that last got focus; -1 until one does, which matches no
		/// case in PrintScreenHotKeyPressed.
		/// </summary>
		private int _focusedTextBox = -1;

		/// <summary>
		/// Shortcut textbox got focus
		/// </summary>
		/// <param name="box"></param>
		private void DoShortcutTextboxGotFocus(int box)
		{
			// Only records the number; PrintScreenHotKeyPressed reads it when a captured chord
			// arrives.
			_focusedTextBox = box;
		}

		#region slack command relays

		private void DoAuthorizeSlackCommand()
		{
			// After the authorization window returns, the token is read back from the settings to
			// decide the flag.
			_windowManager.AuthorizeSlack();

			// An empty token leaves the flag as it was; it is not set to false here.
			if (!string.IsNullOrEmpty(_settings.SlIntegrationToken))
			{
				IsSlackAuthorized = true;
			}
		}

		private void DoRemoveSlackCommand()
		{
			// The token is cleared on the settings object straight away, outside the OK/save flow.
			_settings.SlIntegrationToken = string.Empty;
			IsSlackAuthorized = false;
		}

		private void DoAuthorizeTrelloCommand()
		{
			_windowManager.AuthorizeTrello();

			// Trello counts as authorized only when both the token and the user id came back
			// non-empty.
			if (!string.IsNullOrEmpty(_settings.TlIntegrationToken)
				&& !string.IsNullOrEmpty(_settings.TlUid))
			{
				IsTrelloAuthorized = true;
			}
		}

		private void DoRemoveTrelloCommand()
		{
			// Both Trello values are cleared together, matching the two-value check used on
			// authorize and at load.
			_settings.TlIntegrationToken = string.Empty;
			_settings.TlUid = string.Empty;
			IsTrelloAuthorized = false;
		}

		#endregion
		#endregion
		#endregion
		#region private methods

		private void Initialize()
		{
			// Marks print screen as temporarily disabled while the window is open; DoOkCommand and
			// OnCancel both set it back to false.
			_settings.IsPrintScreenTemporarilyDisabled = true;

			// The normal hotkeys are unregistered first, then print screen is registered. The OK
			// and cancel paths undo these two steps in reverse.
			_hotkeyService.Unregister();
			_hotkeyService.RegisterPrintScreen();

			UserName = _settings.Username;
			IsSignedIn = _sessionManager.IsSignedIn;
			// The comparison is case-sensitive, so only the exact value "WinStore" marks a store
			// install.
			if (_versionInfo.InstallationSource.Equals("WinStore"))
			{
				WinStoreApp = true;
			}
			IsAutomaticUpdateEnabled = _settings.IsAutomaticUpdateEnabled;
			// Written to the backing field, so no change notification is raised for it.
			_CheckForUpdatesDesc = $"Current version: {_versionInfo.GetPublic()}";

			var autostartHelper = ServiceLocator.Current.GetInstance<IAutostartHelper>();
			IsLaunchAtLoginEnabled = autostartHelper.IsEnabled(_versionInfo.InstallationSource);
			// Baseline read back from the property just set, used by the tracking check in
			// ApplyChanges.
			_IsLaunchAtLoginEnabled_Init = IsLaunchAtLoginEnabled;

			// Chained assignment: the tracking baseline and the property both receive the stored
			// flag. Every hotkey slot is still null here, so enabling it remaps nothing.
			IsAutoScreenshotUploadEnabled = _IsAutoScreenshotUploadEnabled_Init = _settings.IsAutoScreenshotUploadEnabled;
			IsPinToTaskbarEnabled = _settings.PinToTaskbar;
			IsLogEnabled = _settings.Log;

			CopyLinkToClipboardType = _settings.CopyLinkToClipboardType.Copy();

			if (_sessionManager.IsSignedIn)
			{
				// Looks up the signed-in account's entry. With no entry the property keeps its
				// default of false.
				var launchViewerPreference = _settings.LaunchViewerUsersPreferences.Find(x => x.UserId == _sessionManager.Session.Account.ID);
				if (launchViewerPreference != null)
				{
					IsLaunchViewerWhenDropIsReadyEnabled = launchViewerPreference.LaunchViewer;
				}
			}
			IsShowNotificationsEnabled = _settings.IsShowNotificationsEnabled;
			IsPlaySoundsEnabled = _settings.IsPlaySoundsEnabled;

			Plan = ServiceLocator.Current.GetInstance<PlanViewModel>();
			// Detached in FreeResources; when the plan view model completes, the window closes
			// through OnCancel.
			Plan.Completed += Plan_Completed;

			Proxy = ServiceLocator.Current.GetInstance<ProxyViewModel>();
			// The proxy view model starts from the result of the stored configuration's Copy().
			Proxy.Initialize(_settings.Proxy.Copy());

			PushMethods = new ObservableCollection<KeyValueItem<int, string>>();
			// Keys 0 and 1 are the values stored as PushNotificationMethod.
			PushMethods.Add(new KeyValueItem<int, string>() { Key = 0, Value = "Method 1 (for Windows 7)" });
			PushMethods.Add(new KeyValueItem<int, string>() { Key = 1, Value = "Method 2 (for Windows 8 and 10)" });

			PushNotificationMethod = _settings.PushNotificationMethod;

			#region Init Authorization Overview

			// Same rules as the authorize commands: Slack needs a token, Trello needs a token and
			// a user id.
			IsSlackAuthorized = !string.IsNullOrEmpty(_settings.SlIntegrationToken);
			IsTrelloAuthorized = !string.IsNullOrEmpty(_settings.TlIntegrationToken) && !string.IsNullOrEmpty(_settings.TlUid);

			#endregion

			SaveVideoRecordingPath = _settings.SaveVideoRecordingPath.Copy();
			IsHardwareAccelerationEnabled = _settings.EnableHardwareAcceleration;
			RecordingQuality = _settings.RecordingQuality;
			RecordingFPS = _settings.RecordingFPS;
			// For example, with the new recording method off the limit is 20; with it on the limit
			// is 60.
			RecordingMaxFPS = _settings.UseNewRecordingMethod ? 60 : 20;
			AudioEncoding = _settings.AudioEncoding;
			IsForceAudioSyncEnabled = _settings.ForceAudioSync;
			IsRecordingCountdownEnabled = _settings.EnableRecordingCountdown;
			IsRecordingMouseCursorEnabled = _settings.RecordMouseCursor;
			IsRecordingMouseClicksEnabled = _settings.RecordMouseClicks;
			IsRecordingKeystrokesEnabled = _settings.RecordKeyboardStrokes;
			IsByDefaultPictureInPictureOn = _settings.PictureInPictureOn;
			IsMinimizeToTaskbarRecordingFullScreenOn = _settings.MinimizeToTaskbarRecordingFullScreen;
			// Assigned while loaded is false, so stored chords go in without the duplicate check
			// or the auto-upload coupling, even if two slots share a chord.
			ScreenshotHotKey = _settings.ScreenshotHotKey.Copy();
			ScreenshotAndAnnotateHotKey = _settings.ScreenshotAndAnnotateHotKey.Copy();
			DelayedScreenshotHotKey = _settings.DelayedScreenshotHotKey.Copy();
			ScreenshotAndShareHotKey = _settings.ScreenshotAndShareHotKey.Copy();
			WindowScreenshotHotKey = _settings.WindowScreenshotHotKey.Copy();
			ScreenRecordingHotKey = _settings.ScreenRecordingHotKey.Copy();
			StartRecordingHotKey = _settings.StartRecordingHotKey.Copy();
			FinishRecordingHotKey = _settings.FinishRecordingHotKey.Copy();
			WebCamHotKey = _settings.WebCamHotKey.Copy();
			UploadClipboardContentHotKey = _settings.UploadClipboardContentHotKey.Copy();
			ExternalAppHotkey = _settings.ExternalAppHotkey.Copy();
			ToggleWindowHotKey = _settings.ToggleWindowHotKey.Copy();
			// Captured chords reach PrintScreenHotKeyPressed through this event; FreeResources
			// removes the handler on both close paths.
			_windowManager.OnPrintScreenHotKeysPressed += PrintScreenHotKeyPressed;

			IsInternalBuild = _versionInfo.IsBuildInternal;
			UseBrariVoPushNotificationService = _settings.UseBrarivoPusher;
			UseBrariVoPushNotificationServiceAltHost = _settings.UseAltBrarivoPusherHost;
			DefaultUserAgent = _versionInfo.GetDefaultUserAgent();
			OverrideUserAgent = _settings.OverrideUserAgent.Copy();
			UseStagingEnvironment = _settings.UseStagingEnvironment;

			// Set last: from here on the hotkey setters validate and interact with auto-upload,
			// and anything assigned before this point did not.
			loaded = true;
		}

		/// <summary>
		/// Apply changes (does save the settings immediately, on Ok save called again)
		/// </summary>
		private async Task ApplyChanges()
		{
			// Writes each edited value back onto the settings object. Nothing is persisted until
			// SaveAsync near the end.
			_settings.IsAutomaticUpdateEnabled = IsAutomaticUpdateEnabled;
			// The update service gets the new flag straight away rather than at the next start.
			ServiceLocator.Current.GetInstance<IUpdateService>().SetAutomaticallyChecksForUpdates(_settings.IsAutomaticUpdateEnabled);

			var autostartHelper = ServiceLocator.Current.GetInstance<IAutostartHelper>();

			// The stored flag is written before the autostart helper is called, and the choice
			// between the store and direct variants uses the same "WinStore" test as Initialize.
			_settings.IsLaunchAtLoginEnabled = IsLaunchAtLoginEnabled;
			if (IsLaunchAtLoginEnabled)
			{
				// Enable autostart

				if (_versionInfo.InstallationSource.Equals("WinStore"))
				{
					autostartHelper.EnableWinStore();
				}
				else
				{
					autostartHelper.EnableDirect();
				}
			}
			else
			{
				// Disable autostart

				if (_versionInfo.InstallationSource.Equals("WinStore"))
				{
					autostartHelper.DisableWinStore();
				}
				else
				{
					autostartHelper.DisableDirect();
				}
			}

			// Pinning runs only when the value differs from the stored one, so saving without
			// changing it makes no pin call.
			if (IsPinToTaskbarEnabled != _settings.PinToTaskbar)
			{
				// Pinning goes through the shell, which may fail; as at the first start, that
				// failure does not stop the save.
				_settings.PinToTaskbar = IsPinToTaskbarEnabled;
				var pinToTaskbar = ServiceLocator.Current.GetInstance<IPinToTaskbar>();
				var pin = IsPinToTaskbarEnabled;
				// Not awaited, so the save continues while pinning runs. The lambda captures the
				// local pin rather than reading the property later.
				Task.Run(() => pinToTaskbar.PinToTaskbar(pin));
			}

			_settings.IsAutoScreenshotUploadEnabled = IsAutoScreenshotUploadEnabled;
			_settings.Log = IsLogEnabled;
			// The log setting also sets whether the window manager shows its send-log option.
			_windowManager.IsSendLogVisible = IsLogEnabled;

			_settings.CopyLinkToClipboardType = CopyLinkToClipboardType;

			if (_sessionManager.IsSignedIn)
			{
				// Updates the signed-in account's entry if one exists, otherwise adds one. Nothing
				// is written when nobody is signed in.
				int index = _settings.LaunchViewerUsersPreferences.FindIndex(x => x.UserId == _sessionManager.Session.Account.ID);
				if (index < 0)
				{
					_settings.LaunchViewerUsersPreferences.Add(new LaunchViewerPreference()
						{
							UserId = _sessionManager.Session.Account.ID,
							LaunchViewer = IsLaunchViewerWhenDropIsReadyEnabled
						});
				}
				else
				{
					_settings.LaunchViewerUsersPreferences[index].LaunchViewer = IsLaunchViewerWhenDropIsReadyEnabled;
				}
			}

			_settings.IsShowNotificationsEnabled = IsShowNotificationsEnabled;
			_settings.IsPlaySoundsEnabled = IsPlaySoundsEnabled;

			// The proxy configuration is written and reloaded here as well as in DoOkCommand,
			// after validation there succeeded.
			_settings.Proxy = Proxy.Config;
			_proxyHelper.Reload();

			_settings.PushNotificationMethod = PushNotificationMethod;// set push notification method

			if (SaveVideoRecordingPath.IsChecked)
			{
				// A checked custom folder is kept only if its path is non-blank and the directory
				// exists. Otherwise the flag is cleared and the path emptied, so a folder deleted
				// after it was picked falls back to unchecked.
				if (string.IsNullOrWhiteSpace(SaveVideoRecordingPath.Data) || !Directory.Exists(SaveVideoRecordingPath.Data))
				{
					SaveVideoRecordingPath.IsChecked = false;
					SaveVideoRecordingPath.Data = string.Empty;
				}
			}
			// Assigned after the check above, so what is stored reflects any clearing done there.
			_settings.SaveVideoRecordingPath = SaveVideoRecordingPath;
			
			_settings.EnableHardwareAcceleration = IsHardwareAccelerationEnabled;
			_settings.RecordingQuality = RecordingQuality;
			_settings.RecordingFPS = RecordingFPS;
			_settings.AudioEncoding = AudioEncoding;
			_settings.ForceAudioSync = IsForceAudioSyncEnabled;
			_settings.EnableRecordingCountdown = IsRecordingCountdownEnabled;
			_settings.RecordMouseCursor = IsRecordingMouseCursorEnabled;
			_settings.RecordMouseClicks = IsRecordingMouseClicksEnabled;
			_settings.RecordKeyboardStrokes = IsRecordingKeystrokesEnabled;
			_settings.PictureInPictureOn = IsByDefaultPictureInPictureOn;
			_settings.MinimizeToTaskbarRecordingFullScreen = IsMinimizeToTaskbarRecordingFullScreenOn;
			// These four hotkeys are assigned as they are, while the eight below go through
			// Copy().
			_settings.StartRecordingHotKey = StartRecordingHotKey;
			_settings.FinishRecordingHotKey = FinishRecordingHotKey;
			_settings.ExternalAppHotkey = ExternalAppHotkey;
			_settings.ToggleWindowHotKey = ToggleWindowHotKey;

			// These calls dereference each slot, so they expect every hotkey slot to be non-null
			// by the time the user saves.
			_settings.ScreenshotHotKey = ScreenshotHotKey.Copy();
			_settings.ScreenshotAndAnnotateHotKey = ScreenshotAndAnnotateHotKey.Copy();
			_settings.DelayedScreenshotHotKey = DelayedScreenshotHotKey.Copy();
			_settings.ScreenshotAndShareHotKey = ScreenshotAndShareHotKey.Copy();
			_settings.WindowScreenshotHotKey = WindowScreenshotHotKey.Copy();
			_settings.ScreenRecordingHotKey = ScreenRecordingHotKey.Copy();
			_settings.WebCamHotKey = WebCamHotKey.Copy();
			_settings.UploadClipboardContentHotKey = UploadClipboardContentHotKey.Copy();

			bool signoutRequired = false;
			// Compared with the stored value before it is overwritten at the end of this block, so
			// this order must be kept for the change to be detected.
			if (UseStagingEnvironment != _settings.UseStagingEnvironment)
			{
				// environment changed,
				// signout required
				signoutRequired = true;
			}
			_settings.UseBrarivoPusher = UseBrariVoPushNotificationService;
			_settings.UseAltBrarivoPusherHost = UseBrariVoPushNotificationServiceAltHost;
			_settings.OverrideUserAgent = OverrideUserAgent.Copy();
			// Every value is now on the settings object; the following await persists them.
			_settings.UseStagingEnvironment = UseStagingEnvironment;

			// never cancellable
			await _settings.SaveAsync();

			ITrackingService _tracking = ServiceLocator.Current.GetInstance<ITrackingService>();
			// Tracked only when launch at login ends up on and differs from the baseline. Turning
			// it off sends no event, and a false-to-true change does.
			if (_settings.IsLaunchAtLoginEnabled && _IsLaunchAtLoginEnabled_Init != _settings.IsLaunchAtLoginEnabled)
			{
				await _tracking.PreferencesLaunchedAtLoginChanged(CampaignMedium.Settings, _settings.IsLaunchAtLoginEnabled);
			}

			// Same rule for auto-upload: only a change to on resets the window manager's counter
			// and sends the tracking event.
			if (_settings.IsAutoScreenshotUploadEnabled && _IsAutoScreenshotUploadEnabled_Init != _settings.IsAutoScreenshotUploadEnabled)
			{
				_windowManager.ResetAutoScreenshotCounter();

				await _tracking.PreferencesAutouploadChanged(CampaignMedium.Settings, _settings.IsAutoScreenshotUploadEnabled);
			}

			// reflect reordered shortcut changes
			if (_sessionManager.IsSignedIn)
			{
				// main updates only if signed in

				if (_windowManager.Main.GetType().Equals(typeof(MainWindow)))
				{
					// The exact-type checks mean a main window or content of any other type,
					// derived ones included, skips the refresh.
					var mainWindow = _windowManager.Main as MainWindow;
					if (mainWindow.WindowContent.GetType().Equals(typeof(DropMainView)))
					{
						// DropMain

						var dropMainView = mainWindow.WindowContent as DropMainView;
						// Refreshes the main view's command gestures so new shortcuts show without
						// a restart.
						dropMainView.RefreshMainCommandGestures();

						// Only a drop list shown in the main content presenter gets its banner
						// tooltip updated.
						if (dropMainView.MainViewContentPresenter.Content.GetType().Equals(typeof(DropListViewModel)))
						{
							// DropList

							(dropMainView.MainViewContentPresenter.Content as DropListViewModel).UpdateUpperBannerTooltip();
						}

						// The tray icon's toggle-window tooltip is refreshed on the same path.
						var systrayIcon = ServiceLocator.Current.GetInstance<ISystrayIcon>();
						systrayIcon.UpdateToggleWindowHotKeyTooltip();
					}
				}

				// The environment change prompt and the sign-out happen only inside the signed-in
				// branch, after the settings have already been saved.
				if (signoutRequired)
				{
					System.Windows.MessageBox.Show("Change of environment requires to signout for changes to take effect. Closing session ;)", "Environment", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
					// Closes the session after the user dismisses the message box.
					_sessionManager.CloseSession();
				}
			}
		}

		/// <summary>
		/// Ok command
		/// </summary>
		protected override async void DoOkCommand()
		{
			// proxy tab
			if (await Proxy.Validate())
			{
				// Reached only when validation passes; the configuration is written and the proxy
				// reloaded before the rest is applied.
				_settings.Proxy = Proxy.Config;
				_proxyHelper.Reload();
			}
			else
			{
				// proxy inputs corrupted
				SelectedTabIndex = 2;
				// Leaves the window open on the proxy tab without saving anything or restoring
				// hotkeys.
				return;
			}

			// never cancellable
			await ApplyChanges();

			// revert oldenv 
			_hotkeyService.UnregisterPrintScreen();
			// Re-registers the normal hotkeys after print screen is unregistered, undoing what
			// Initialize did, then clears the temporary flag.
			_hotkeyService.Register();
			_settings.IsPrintScreenTemporarilyDisabled = false;

			// Detaches the Plan and print screen handlers before the window closes.
			FreeResources();

			// The confirmation appears only after ApplyChanges, including the save, has finished.
			_notification.ShowMessage(null, "Settings saved");

			// close
			base.DoOkCommand();
		}

		/// <summary>
		/// Cancel command (replace the default disposring logic)
		/// </summary>
		public override void OnCancel()
		{
			// revert oldenv 
			_hotkeyService.UnregisterPrintScreen();
			// Same restore steps as DoOkCommand. Every close path except a successful OK reaches
			// this method: cancel, sign-in, sign-out and plan completion.
			_hotkeyService.Register();
			_settings.IsPrintScreenTemporarilyDisabled = false;

			// Called on every cancel, so a window closed by plan completion no longer receives
			// Plan or print screen events.
			FreeResources();

			// The base handling runs last, after hotkeys and handlers are restored.
			base.OnCancel();
		}

		private void Plan_Completed(object sender, EventArgs e)
		{
			// A completed plan closes the settings window without saving the other tabs.
			OnCancel();
		}

		private void FreeResources()
		{
			// Removes exactly the two handlers that Initialize attached.
			Plan.Completed -= Plan_Completed;

			_windowManager.OnPrintScreenHotKeysPressed -= PrintScreenHotKeyPressed;
		}
		#endregion

		/// <summary>
		/// Receives a captured chord and routes it to the slot whose text box last had focus. The
		/// assignment goes through that slot's setter, so a duplicate chord is rejected with a
		/// message.
		/// </summary>
		public void PrintScreenHotKeyPressed(object sender, Hotkey hotkey)
		{
			// Uses the number recorded by GotFocusCommand; -1 or any value outside 1 to 12 matches
			// no case and the chord is dropped.
			switch (_focusedTextBox)
			{
				// Each case number equals the action number that the matching setter passes to
				// ValidateHotkeyAction, so a change to one numbering must be made in both places.
				case 1:
					ScreenshotHotKey = hotkey;
					break;
				case 2:
					ScreenshotAndAnnotateHotKey = hotkey;
					break;
				case 3:
					DelayedScreenshotHotKey = hotkey;
					break;
				case 4:
					ScreenRecordingHotKey = hotkey;
					break;
				case 5:
					ScreenshotAndShareHotKey = hotkey;
					break;
				case 6:
					WebCamHotKey = hotkey;
					break;
				case 7:
					WindowScreenshotHotKey = hotkey;
					break;
				case 8:
					UploadClipboardContentHotKey = hotkey;
					break;
				case 9:
					ExternalAppHotkey = hotkey;
					break;
				case 10:
					ToggleWindowHotKey = hotkey;
					break;
				case 11:
					StartRecordingHotKey = hotkey;
					break;
				case 12:
					FinishRecordingHotKey = hotkey;
					break;
			}
		}
	}
}

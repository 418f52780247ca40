/*
 * Holds the application's preferences as one object that is written to and read from JSON. The
 * constructor fills in defaults through RestoreDefaults before any stored values are assigned.
 * Most string setters turn null into an empty string, and each hotkey setter turns null into a
 * fixed default combination, so RestoreDefaults resets those fields just by assigning null or
 * empty. Each setting is stored under its JsonProperty name where one is given and under its C#
 * name otherwise, so renaming either one orphans values already saved. A few flags are written
 * only when the IVersionInfo taken from the service locator reports an internal build.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Core;
using CommonServiceLocator;
using Newtonsoft.Json;

namespace BrariVo.Common.Configuration
{
    public class SettingsBucket : ISettingsBucket
    {
        /// <summary>
        /// Read only by the ShouldSerialize methods. It is assigned before RestoreDefaults runs, so
        /// it is available from the start.
        /// </summary>
        private IVersionInfo _versionInfo;
        private string _configVersion;
        private string _uniqueId, _authToken, _userName, _passwordHash, _jwtToken, _slackToken,
            _trelloToken, _trelloUserId, _lastWhatsNewShowed;
        private Hotkey _screenshotHotKey, _screenshotAndAnnotateHotKey, _delayedScreenshotHotKey,
            _windowScreenshotHotKey, _screenshotAndShareHotKey, _screenRecordingHotKey, _webCamHotKey,
            _startRecordingHotKey, _finishRecordingHotKey, _uploadClipboardContentHotKey, _toggleWindowHotKey, _externalAppHotkey;
        private int _recordingQuality;
        private string _defaultAudioSource;
        private bool _useNewRecording;
        private string _proxyUsertName, _proxyPassword, _proxyUri;

        public SettingsBucket()
        {
            // IVersionInfo must be registered with the service locator before any bucket is
            // created, or construction fails here.
            _versionInfo = ServiceLocator.Current.GetInstance<IVersionInfo>();
            // RestoreDefaults runs before the lists and object-valued settings below are created,
            // and it never touches them, so a later call to RestoreDefaults leaves lists such as
            // DisabledPlugins as they are.
            RestoreDefaults();
            LaunchViewerUsersPreferences = new List<LaunchViewerPreference>();
            OnboardingDoneList = new List<int>();
            CoachmarkScreenshotDoneList = new List<int>();
            CoachmarkAnnotationsDoneList = new List<int>();
            DisabledPlugins = new List<string>();
            CustomAutoDestroy = new CustomAutoDestroy();
            CopyLinkToClipboardType = new CheckedItem<DropReadyAction>(true, DropReadyAction.CopyLink);
            SaveVideoRecordingPath = new CheckedItem<string>(false, string.Empty);
            LastSelectedRecordingArea = null;
            Proxy = new ProxyConfig { IsCustomEnabled = false };
            OverrideUserAgent = new CheckedItem<string>(false, string.Empty);
        }
        /// <summary>
        /// Reassigns the strings, flags, hotkeys, recording options and video folder. It leaves the
        /// lists, CustomAutoDestroy, CopyLinkToClipboardType, Proxy and the Proxy* properties,
        /// OverrideUserAgent, LastSelectedRecordingArea, UseAltBrarivoPusherHost and MemoryCheck at
        /// their current values.
        /// </summary>
        public void RestoreDefaults()
        {
            // Configuration items with value types have no [JsonRequired] attribute and therefor
            // are not auto-excluded when they're in their initial state (default for value types) when serializing their configuration.
            ConfigVer = "12630";
            // These setters map null and empty alike to string.Empty, so after a reset the
            // properties read as empty rather than null.
            UniqueId = string.Empty;
            AuthToken = string.Empty;
            Username = string.Empty;
            PasswordHash = string.Empty;
            JWTToken = string.Empty;
            SlIntegrationToken = string.Empty;
            TlIntegrationToken = string.Empty;
            TlUid = string.Empty;
            LastWhatsNewShowed = string.Empty;

            PinToTaskbar = false;
            Remember = false;
            Notifications = true;
            UpgradeSettings = true;
            MenuUploadEnabled = true;
            DropzoneEnabled = false;
            IsLaunchAtLoginEnabled = true;
            IsShowNotificationsEnabled = true;
            IsPlaySoundsEnabled = false;
            IsAutoScreenshotUploadEnabled = true;
            IsAutomaticUpdateEnabled = true;

            // Assigning null does not clear a hotkey. Each setter substitutes its built-in default
            // combination, and that is how these lines restore the defaults.
            ScreenshotHotKey = null;
            ScreenshotAndAnnotateHotKey = null;
            DelayedScreenshotHotKey = null;
            WindowScreenshotHotKey = null;
            ScreenshotAndShareHotKey = null;
            ScreenRecordingHotKey = null;
            WebCamHotKey = null;
            StartRecordingHotKey = null;
            FinishRecordingHotKey = null;
            UploadClipboardContentHotKey = null;
            ToggleWindowHotKey = null;
            ExternalAppHotkey = null;

            // Recordings default to the user's Videos folder. If that folder is missing, the code
            // tries to create it, and if creation throws, the path is left empty and the option
            // unchecked.
            string videosFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);
            if (System.IO.Directory.Exists(videosFolder))
                SaveVideoRecordingPath = new CheckedItem<string>(true, videosFolder);
            else
            {
                try
                {
                    System.IO.Directory.CreateDirectory(videosFolder);
                    SaveVideoRecordingPath = new CheckedItem<string>(true, videosFolder);
                }
                catch
                {
                    // Any failure from CreateDirectory, such as an empty or inaccessible path,
                    // ends up here instead of escaping the constructor.
                    SaveVideoRecordingPath = new CheckedItem<string>(false, string.Empty);
                }
            }

            LastSelectedRecordingMode = RecordingMode.VideoHd;
            // This value lies within the 1 to 10 range that the RecordingQuality setter clamps to.
            RecordingQuality = 7;
            // This must be assigned before UseNewRecordingMethod below. On a fresh bucket the flag
            // goes from false to true on newer systems, which triples 20 to 60. A later
            // RestoreDefaults on a bucket whose flag is already true returns early in that setter
            // and leaves the rate at 20.
            RecordingFPS = 20;
            CountdownTimer = 3;
            EnableHardwareAcceleration = true;
            EnableRecordingCountdown = false;
            RecordMouseCursor = true;
            RecordMouseClicks = false;
            RecordKeyboardStrokes = false;
            HighQualityGif = false;
            KeepStreams = false;
            ForceAudioSync = false;
            AudioEncoding = AudioFormat.aac;
            DefaultRecordingMode = RecordingMode.VideoHd;
            SwitchMicrophoneOn = true;
            PictureInPictureOn = false;
            DefaultAudioSource = string.Empty;
            MinimizeToTaskbarRecordingFullScreen = false;

            // This property is marked JsonIgnore and is never stored, so each new bucket starts
            // with this value.
            IsPrintScreenTemporarilyDisabled = false;
            ShowFloatingIcon = true;
            Log = false;

            OperatingSystem osInfo = System.Environment.OSVersion;
            // True for versions above 6.1: for example 6.2 and 10.0 pass, while 6.1 and 6.0 do
            // not.
            if (osInfo.Version.Major > 6 ||
                (osInfo.Version.Major == 6 && osInfo.Version.Minor > 1))
            {
                PushNotificationMethod = 1;
                UseNewRecordingMethod = true;
            }
            else
            {
                PushNotificationMethod = 0;
                UseNewRecordingMethod = false;
            }

            // These flags reach the file only for internal builds; see the ShouldSerialize methods
            // near the end.
            UseStagingEnvironment = false;
            UseBrarivoPusher = false;
        }

        #region Config options

        /// <summary>
        /// Under Json.NET, JsonRequired makes a missing or null value a deserialization error.
        /// SettingsStorage.GetSettings catches such errors and returns a default bucket instead.
        /// </summary>
        [JsonRequired]
        public string ConfigVer
        {
            get { return _configVersion; }
            set { _configVersion = value; }
        }

        /// <summary>
        /// The stored key is "Unique", not the property name. The setter folds null and empty into
        /// string.Empty, as the other credential strings below do.
        /// </summary>
        [JsonProperty("Unique")]
        public string UniqueId
        {
            get { return _uniqueId; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _uniqueId = string.Empty;
                else
                    _uniqueId = value; ;
            }
        }

        [JsonProperty("Token")]
        public string AuthToken
        {
            get { return _authToken; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _authToken = string.Empty;
                else
                    _authToken = value;
            }
        }

        [JsonProperty("UserName")]
        public string Username
        {
            get { return _userName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _userName = string.Empty;
                else
                    _userName = value;
            }
        }

        [JsonProperty("Hash")]
        public string PasswordHash
        {
            get { return _passwordHash; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _passwordHash = string.Empty;
                else
                    _passwordHash = value;
            }
        }

        /// <summary>
        /// This value is stored under the attribute's key rather than under the name JWTToken.
        /// </summary>
        [JsonProperty("Qelle")]
        public string JWTToken
        {
            get { return _jwtToken; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _jwtToken = string.Empty;
                else
                    _jwtToken = value;
            }
        }

        [JsonProperty("Slack")]
        public string SlIntegrationToken
        {
            get { return _slackToken; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _slackToken = string.Empty;
                else
                    _slackToken = value;
            }
        }

        [JsonProperty("Trello")]
        public string TlIntegrationToken
        {
            get { return _trelloToken; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _trelloToken = string.Empty;
                else
                    _trelloToken = value;
            }
        }

        [JsonProperty("TlUid")]
        public string TlUid
        {
            get { return _trelloUserId; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _trelloUserId = string.Empty;
                else
                    _trelloUserId = value;
            }
        }

        /// <summary>
        /// There is no JsonProperty here, so the stored key is the property name itself.
        /// </summary>
        public string LastWhatsNewShowed
        {
            get { return _lastWhatsNewShowed; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _lastWhatsNewShowed = string.Empty;
                else
                    _lastWhatsNewShowed = value;
            }
        }

        [JsonProperty("PinToTaskbar")]
        public bool PinToTaskbar { get; set; }

        [JsonProperty("Remember")]
        public bool Remember { get; set; }

        [JsonProperty("Notify")]
        public bool Notifications { get; set; }

        [JsonProperty("Upgrade")]
        public bool UpgradeSettings { get; set; }

        [JsonProperty("MenuUpload")]
        public bool MenuUploadEnabled { get; set; }

        [JsonProperty("DropZone")]
        public bool DropzoneEnabled { get; set; }

        [JsonProperty("Launch")]
        public bool IsLaunchAtLoginEnabled { get; set; }

        [JsonProperty("ShowNotifications")]
        public bool IsShowNotificationsEnabled { get; set; }

        [JsonProperty("Sounds")]
        public bool IsPlaySoundsEnabled { get; set; }

        [JsonProperty("AutoPrntScr")]
        public bool IsAutoScreenshotUploadEnabled { get; set; }

        [JsonProperty("AutoUpdateOn")]
        public bool IsAutomaticUpdateEnabled { get; set; }
        #region Launch Viewer
        [JsonProperty("LaunchViewer")]
        public List<LaunchViewerPreference> LaunchViewerUsersPreferences { get; set; }
        #endregion

        #region BrarivoCoach marks
        [JsonProperty("Onboarding")]
        public List<int> OnboardingDoneList { get; set; }

        [JsonProperty("CoachmarkScreenshot")]
        public List<int> CoachmarkScreenshotDoneList { get; set; }

        [JsonProperty("CoachmarkAnnotations")]
        public List<int> CoachmarkAnnotationsDoneList { get; set; }
        #endregion
        /// <summary>
        /// A null value yields Alt+Shift+5. DelayedScreenshotHotKey also uses 5, and
        /// ScreenRecording, StartRecording and FinishRecording all use 6, so these defaults differ
        /// only in their modifiers. Editing one modifier set can leave two actions on the same
        /// combination.
        /// </summary>
        [JsonRequired]
        public Hotkey ScreenshotHotKey
        {
            get { return _screenshotHotKey; }
            set
            {
                if (value == null)
                    _screenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Shift);
                else
                    _screenshotHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey ScreenshotAndAnnotateHotKey
        {
            get { return _screenshotAndAnnotateHotKey; }
            set
            {
                if (value == null)
                    _screenshotAndAnnotateHotKey = new Hotkey(true, Key.A, ModifierKeys.Alt | ModifierKeys.Shift);
                else
                    _screenshotAndAnnotateHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey DelayedScreenshotHotKey
        {
            get { return _delayedScreenshotHotKey; }
            set
            {
                if (value == null)
                    _delayedScreenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
                else
                    _delayedScreenshotHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey WindowScreenshotHotKey
        {
            get { return _windowScreenshotHotKey; }
            set
            {
                if (value == null)
                    _windowScreenshotHotKey = new Hotkey(true, Key.D4, ModifierKeys.Alt | ModifierKeys.Shift);
                else
                    _windowScreenshotHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey ScreenshotAndShareHotKey
        {
            get { return _screenshotAndShareHotKey; }
            set
            {
                if (value == null)
                    _screenshotAndShareHotKey = new Hotkey(true, Key.D7, ModifierKeys.Alt | ModifierKeys.Shift);
                else
                    _screenshotAndShareHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey ScreenRecordingHotKey
        {
            get { return _screenRecordingHotKey; }
            set
            {
                if (value == null)
                    _screenRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Alt | ModifierKeys.Shift);
                else
                    _screenRecordingHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey WebCamHotKey
        {
            get { return _webCamHotKey; }
            set
            {
                if (value == null)
                    _webCamHotKey = new Hotkey(true, Key.D8, ModifierKeys.Alt | ModifierKeys.Shift);
                else
                    _webCamHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey StartRecordingHotKey
        {
            get { return _startRecordingHotKey; }
            set
            {
                // A null value yields Ctrl+Shift+6, which is the same key as the recording and
                // finish defaults but with different modifiers.
                if (value == null)
                    _startRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Control | ModifierKeys.Shift);
                else
                    _startRecordingHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey FinishRecordingHotKey
        {
            get { return _finishRecordingHotKey; }
            set
            {
                if (value == null)
                    _finishRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
                else
                    _finishRecordingHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey UploadClipboardContentHotKey
        {
            get { return _uploadClipboardContentHotKey; }
            set
            {
                if (value == null)
                    _uploadClipboardContentHotKey = new Hotkey(true, Key.U, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
                else
                    _uploadClipboardContentHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey ToggleWindowHotKey
        {
            get { return _toggleWindowHotKey; }
            set
            {
                if (value == null)
                    _toggleWindowHotKey = new Hotkey(true, Key.C, ModifierKeys.Control | ModifierKeys.Shift);
                else
                    _toggleWindowHotKey = value;
            }
        }

        [JsonRequired]
        public Hotkey ExternalAppHotkey
        {
            get { return _externalAppHotkey; }
            set
            {
                if (value == null)
                    _externalAppHotkey = new Hotkey(true, Key.D9, ModifierKeys.Alt | ModifierKeys.Shift);
                else
                    _externalAppHotkey = value;
            }
        }

        [JsonProperty("DisablePlugins")]
        public List<string> DisabledPlugins { get; set; }

        [JsonProperty("AutoDestroy")]
        public CustomAutoDestroy CustomAutoDestroy { get; set; }

        [JsonProperty("CopyToClipboard")]
        public CheckedItem<DropReadyAction> CopyLinkToClipboardType { get; set; }

        [JsonProperty("VideoPath")]
        public CheckedItem<string> SaveVideoRecordingPath { get; set; }

        /// <summary>
        /// The type is nullable: null means no area is stored yet. The constructor sets it to null,
        /// and RestoreDefaults never touches it.
        /// </summary>
        [JsonProperty("LastRecArea")]
        public Rect? LastSelectedRecordingArea { get; set; }

        [JsonProperty("LastRecMode")]
        public RecordingMode LastSelectedRecordingMode { get; set; }

        [JsonProperty("HwAcceleration")]
        public bool EnableHardwareAcceleration { get; set; }

        /// <summary>
        /// Out-of-range values are clamped rather than rejected: 0 is stored as 1, 15 as 10, and 7
        /// stays 7. Out-of-range values read from a file are therefore corrected without any error.
        /// </summary>
        [JsonProperty("Quality")]
        public int RecordingQuality
        {
            get { return _recordingQuality; }
            set
            {
                if (value < 1)
                    _recordingQuality = 1;
                else if (value > 10)
                    _recordingQuality = 10;
                else
                    _recordingQuality = value;
            }
        }

        /// <summary>
        /// No range is enforced here. UseNewRecordingMethod rescales this value by a factor of 3
        /// whenever it changes.
        /// </summary>
        [JsonProperty("Fps")]
        public int RecordingFPS { get; set; }

        [JsonProperty("Timer")]
        public int CountdownTimer { get; set; }

        [JsonProperty("ShowCountdown")]
        public bool EnableRecordingCountdown { get; set; }

        [JsonProperty("RecMouse")]
        public bool RecordMouseCursor { get; set; }

        [JsonProperty("RecClicks")]
        public bool RecordMouseClicks { get; set; }

        [JsonProperty("RecKeys")]
        public bool RecordKeyboardStrokes { get; set; }

        [JsonProperty("HQGif")]
        public bool HighQualityGif { get; set; }

        [JsonProperty("KeepStreams")]
        public bool KeepStreams { get; set; }

        [JsonProperty("ForceAudioSync")]
        public bool ForceAudioSync { get; set; }

        [JsonProperty("AudioEncode")]
        public AudioFormat AudioEncoding { get; set; }

        [JsonProperty("MicrophoneOn")]
        public bool SwitchMicrophoneOn { get; set; }

        [JsonProperty("PiP")]
        public bool PictureInPictureOn { get; set; }

        /// <summary>
        /// Only null is replaced here. An empty string is kept as it is, and empty is also what
        /// RestoreDefaults assigns.
        /// </summary>
        [JsonProperty("DefaultAudio")]
        public string DefaultAudioSource
        {
            get { return _defaultAudioSource; }
            set
            {
                if (value == null)
                    _defaultAudioSource = string.Empty;
                else
                    _defaultAudioSource = value;
            }
        }

        [JsonProperty("UseTaskbarInfo")]
        public bool MinimizeToTaskbarRecordingFullScreen { get; set; }

        [JsonProperty("DefaultRecMode")]
        public RecordingMode DefaultRecordingMode { get; set; }

        /// <summary>
        /// Changing this also changes RecordingFPS. Turning it on triples any rate of 20 or below,
        /// and turning it off divides any rate above 20 by 3 using integer division. For example,
        /// on turns 20 into 60, off turns 60 into 20, and off turns 25 into 8. Assigning the value
        /// it already has, as reading the settings file does, leaves the rate as it is.
        /// </summary>
        [JsonProperty("RecV3")]
        public bool UseNewRecordingMethod
        {
            get { return _useNewRecording; }
            set
            {
                if (_useNewRecording == value)
                    return;
                // The rate is rescaled from whatever RecordingFPS holds at this moment, so the
                // result depends on whether RecordingFPS was assigned before or after this flag.
                // For example, with the flag on and the rate at 60, assigning a rate of 30 and
                // then turning the flag off gives 10. Turning the flag off first and then
                // assigning 30 keeps 30.
                _useNewRecording = value;
                if (value)
                {
                    if (RecordingFPS < 21)
                        RecordingFPS *= 3;
                }
                else
                {
                    if (RecordingFPS > 20)
                        RecordingFPS /= 3;
                }
            }
        }

        #region Proxy configuration

        /// <summary>
        /// Properties in this region have no JsonProperty, so their C# names are the stored keys.
        /// Proxy is typed as the interface, but the constructor creates it as a ProxyConfig.
        /// </summary>
        public IProxyConfig Proxy { get; set; }
        public bool ProxyCustom { get; set; }
        public bool ProxyAuth { get; set; }

        /// <summary>
        /// Like the other two proxy strings, this setter maps only null to an empty string and
        /// keeps an empty string unchanged.
        /// </summary>
        public string ProxyUsername
        {
            get { return _proxyUsertName; }
            set
            {
                if (value == null)
                    _proxyUsertName = string.Empty;
                else
                    _proxyUsertName = value;
            }
        }

        public string ProxyPassword
        {
            get { return _proxyPassword; }
            set
            {
                if (value == null)
                    _proxyPassword = string.Empty;
                else
                    _proxyPassword = value;
            }
        }

        public string ProxyUri
        {
            get { return _proxyUri; }
            set
            {
                if (value == null)
                    _proxyUri = string.Empty;
                else
                    _proxyUri = value;
            }
        }
        public int ProxyPort { get; set; }
        public bool ProxyUseInternetOptions { get; set; }
        #endregion

        #region Non-configurable configuration items
        [JsonIgnore]
        public bool IsPrintScreenTemporarilyDisabled { get; set; }

        /// <summary>
        /// ShowFloatingIcon and Log have no JsonIgnore and no ShouldSerialize method, so they are
        /// stored like the user options despite this region's name.
        /// </summary>
        public bool ShowFloatingIcon { get; set; }

        public bool Log { get; set; }

        /// <summary>
        /// 0 = short polling,
        /// 1 = push notifications
        /// </summary>
        public int PushNotificationMethod { get; set; }

        /// <summary>
        /// This value is written only for internal builds, through ShouldSerializeOverrideUserAgent
        /// below.
        /// </summary>
        public CheckedItem<string> OverrideUserAgent { get; set; }

        /// <summary>
        /// Json.NET calls a public bool method named ShouldSerialize plus a property name to decide
        /// whether to write that property. Returning false omits it, so non-internal builds do not
        /// write this value, although a value already present in the file is still read.
        /// </summary>
        public bool ShouldSerializeOverrideUserAgent()
        {
            return _versionInfo.IsBuildInternal;
        }

        public bool UseStagingEnvironment { get; set; }
        public bool UseBrarivoPusher { get; set; }
        public bool UseAltBrarivoPusherHost { get; set; }

        /// <summary>
        /// The same rule applies to the three connection flags above: each is written only when
        /// IsBuildInternal is true.
        /// </summary>
        public bool ShouldSerializeUseStagingEnvironment()
        {
            return _versionInfo.IsBuildInternal;
        }

        public bool ShouldSerializeUseBrarivoPusher()
        {
            return _versionInfo.IsBuildInternal;
        }

        public bool ShouldSerializeUseAltBrarivoPusherHost()
        {
            return _versionInfo.IsBuildInternal;
        }

        #endregion
        #endregion

        /// <summary>
        /// RestoreDefaults does not set this property, so it keeps whatever value it already holds,
        /// false on a new bucket. It is stored under its own name.
        /// </summary>
        public bool MemoryCheck { get; set; }

    }
}

/*
 * Holds one settings bucket obtained from an ISettingsStorage and exposes each setting as a
 * property that reads and writes straight through to that bucket. ReloadAsync must complete before
 * any property or SaveAsync is used, because _bucket is unassigned until then and every accessor
 * dereferences it. SaveAsync hands that same bucket instance back to storage, so property changes
 * persist only once it is awaited. Only CountdownTimer changes the value on the way in, and
 * IsPrintScreenTemporarilyDisabled lives on the provider itself rather than in the bucket.
 */
using System;
using System.Threading.Tasks;
using BrariVo.Common.Model;
using BrariVo.Data.Core;
using BrariVo.Common.UserInterface;
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using BrariVo.Common.Data;


namespace BrariVo.Common.Configuration
{
    /// <summary>
    /// Implements ISettingsBucket by delegation, so callers can treat the provider as a bucket
    /// while the loaded bucket remains the single backing store.
    /// </summary>
    public class JSONSettingsProvider : ISettingsProvider, ISettingsBucket
    {
        /// <summary>
        /// Not readonly: ReloadAsync replaces it with a fresh instance from storage, and any
        /// reference a caller obtained earlier from this field's contents keeps pointing at the old
        /// bucket.
        /// </summary>
        ISettingsBucket _bucket;
        /// <summary>
        /// Source and destination of the bucket; GetSettings fills _bucket and StoreSettings writes
        /// it back.
        /// </summary>
        readonly ISettingsStorage _storage;
        /// <summary>
        /// Supplies the public version string that ReloadAsync compares with LastWhatsNewShowed.
        /// </summary>
        readonly IVersionInfo _version;

        /// <summary>
        /// Loads nothing; the instance holds no settings until ReloadAsync is awaited.
        /// </summary>
        public JSONSettingsProvider(ISettingsStorage storage, IVersionInfo version)
        {
            _storage = storage;
            _version = version;
        }

        /// <summary>
        /// Returns the storage task directly, so write failures surface to whoever awaits it, not
        /// here.
        /// </summary>
        public Task SaveAsync()
        {
            return _storage.StoreSettings(_bucket);
        }

        /// <summary>
        /// Replaces the whole bucket, discarding any unsaved property changes on the previous one,
        /// then ensures UniqueId is set.
        /// </summary>
        public async Task ReloadAsync()
        {
            _bucket = await _storage.GetSettings();

            // Equals is called on LastWhatsNewShowed, so this step relies on storage returning a
            // bucket where that value is set. The id is regenerated when it is missing, or when
            // the last recorded "what's new" version differs from the running public version, e.g.
            // stored "2.1" against running "2.2".
            if (string.IsNullOrEmpty(_bucket.UniqueId) ||
                !_bucket.LastWhatsNewShowed.Equals(_version.GetPublic()))
            {
                // The new id exists only in memory until SaveAsync is called; without a save, the
                // next reload repeats this check and can produce a different id.
                _bucket.UniqueId = Guid.NewGuid().ToString();
            }
            ServiceLocator.Current.GetInstance<ISettingsProvider>();

        }

        #region Properties

        /// <summary>
        /// Every property in this region except IsPrintScreenTemporarilyDisabled forwards to
        /// _bucket, so reading or writing one before ReloadAsync fails on the null field.
        /// </summary>
        public string ConfigVer
        {
            get { return _bucket.ConfigVer; }
            set { _bucket.ConfigVer = value; }
        }

        /// <summary>
        /// A caller can overwrite the id ReloadAsync generated; the stored value is whatever was
        /// last set before SaveAsync.
        /// </summary>
        public string UniqueId
        {
            get { return _bucket.UniqueId; }
            set { _bucket.UniqueId = value; }
        }

        public string AuthToken
        {
            get { return _bucket.AuthToken; }
            set { _bucket.AuthToken = value; }
        }

        public string Username
        {
            get { return _bucket.Username; }
            set { _bucket.Username = value; }
        }

        public string PasswordHash
        {
            get { return _bucket.PasswordHash; }
            set { _bucket.PasswordHash = value; }
        }

        public string JWTToken
        {
            get { return _bucket.JWTToken; }
            set { _bucket.JWTToken = value; }
        }

        public string SlIntegrationToken
        {
            get { return _bucket.SlIntegrationToken; }
            set { _bucket.SlIntegrationToken = value; }
        }

        public string TlIntegrationToken
        {
            get { return _bucket.TlIntegrationToken; }
            set { _bucket.TlIntegrationToken = value; }
        }

        public string TlUid
        {
            get { return _bucket.TlUid; }
            set { _bucket.TlUid = value; }
        }

        /// <summary>
        /// Read by ReloadAsync as well: once this is set to the current public version and saved,
        /// later reloads under that version keep a non-empty UniqueId unchanged.
        /// </summary>
        public string LastWhatsNewShowed
        {
            get { return _bucket.LastWhatsNewShowed; }
            set { _bucket.LastWhatsNewShowed = value; }
        }

        public bool PinToTaskbar
        {
            get { return _bucket.PinToTaskbar; }
            set { _bucket.PinToTaskbar = value; }
        }

        public bool Remember
        {
            get { return _bucket.Remember; }
            set { _bucket.Remember = value; }
        }

        public bool Notifications
        {
            get { return _bucket.Notifications; }
            set { _bucket.Notifications = value; }
        }

        public bool UpgradeSettings
        {
            get { return _bucket.UpgradeSettings; }
            set { _bucket.UpgradeSettings = value; }
        }

        public bool MenuUploadEnabled
        {
            get { return _bucket.MenuUploadEnabled; }
            set { _bucket.MenuUploadEnabled = value; }
        }

        public bool DropzoneEnabled
        {
            get { return _bucket.DropzoneEnabled; }
            set { _bucket.DropzoneEnabled = value; }
        }

        public bool IsLaunchAtLoginEnabled
        {
            get { return _bucket.IsLaunchAtLoginEnabled; }
            set { _bucket.IsLaunchAtLoginEnabled = value; }
        }

        public bool IsShowNotificationsEnabled
        {
            get { return _bucket.IsShowNotificationsEnabled; }
            set { _bucket.IsShowNotificationsEnabled = value; }
        }

        public bool IsPlaySoundsEnabled
        {
            get { return _bucket.IsPlaySoundsEnabled; }
            set { _bucket.IsPlaySoundsEnabled = value; }
        }

        /// <summary>
        /// The getter returns whatever list the bucket holds, and the setter replaces the bucket's
        /// reference; no copying or validation happens in this layer.
        /// </summary>
        public List<LaunchViewerPreference> LaunchViewerUsersPreferences
        {
            get { return _bucket.LaunchViewerUsersPreferences; }
            set { _bucket.LaunchViewerUsersPreferences = value; }
        }

        public List<int> OnboardingDoneList
        {
            get { return _bucket.OnboardingDoneList; }
            set { _bucket.OnboardingDoneList = value; }
        }

        public List<int> CoachmarkScreenshotDoneList
        {
            get { return _bucket.CoachmarkScreenshotDoneList; }
            set { _bucket.CoachmarkScreenshotDoneList = value; }
        }

        public List<int> CoachmarkAnnotationsDoneList
        {
            get { return _bucket.CoachmarkAnnotationsDoneList; }
            set { _bucket.CoachmarkAnnotationsDoneList = value; }
        }

        public bool IsAutoScreenshotUploadEnabled
        {
            get { return _bucket.IsAutoScreenshotUploadEnabled; }
            set { _bucket.IsAutoScreenshotUploadEnabled = value; }
        }

        public bool IsAutomaticUpdateEnabled
        {
            get { return _bucket.IsAutomaticUpdateEnabled; }
            set { _bucket.IsAutomaticUpdateEnabled = value; }
        }

        /// <summary>
        /// Hotkey properties pass the object through untouched, so a new binding is applied by
        /// assigning a Hotkey and then saving.
        /// </summary>
        public Hotkey ScreenshotHotKey
        {
            get { return _bucket.ScreenshotHotKey; }
            set { _bucket.ScreenshotHotKey = value; }
        }

        public Hotkey ScreenRecordingHotKey
        {
            get { return _bucket.ScreenRecordingHotKey; }
            set { _bucket.ScreenRecordingHotKey = value; }
        }

        public Hotkey ScreenshotAndAnnotateHotKey
        {
            get { return _bucket.ScreenshotAndAnnotateHotKey; }
            set { _bucket.ScreenshotAndAnnotateHotKey = value; }
        }

        public Hotkey WindowScreenshotHotKey
        {
            get { return _bucket.WindowScreenshotHotKey; }
            set { _bucket.WindowScreenshotHotKey = value; }
        }

        public Hotkey UploadClipboardContentHotKey
        {
            get { return _bucket.UploadClipboardContentHotKey; }
            set { _bucket.UploadClipboardContentHotKey = value; }
        }

        public Hotkey ToggleWindowHotKey
        {
            get { return _bucket.ToggleWindowHotKey; }
            set { _bucket.ToggleWindowHotKey = value; }
        }

        public Hotkey ExternalAppHotkey
        {
            get { return _bucket.ExternalAppHotkey; }
            set { _bucket.ExternalAppHotkey = value; }
        }

        public Hotkey ScreenshotAndShareHotKey
        {
            get { return _bucket.ScreenshotAndShareHotKey; }
            set { _bucket.ScreenshotAndShareHotKey = value; }
        }

        public Hotkey DelayedScreenshotHotKey
        {
            get { return _bucket.DelayedScreenshotHotKey; }
            set { _bucket.DelayedScreenshotHotKey = value; }
        }

        public Hotkey WebCamHotKey
        {
            get { return _bucket.WebCamHotKey; }
            set { _bucket.WebCamHotKey = value; }
        }

        public Hotkey StartRecordingHotKey
        {
            get { return _bucket.StartRecordingHotKey; }
            set { _bucket.StartRecordingHotKey = value; }
        }

        public Hotkey FinishRecordingHotKey
        {
            get { return _bucket.FinishRecordingHotKey; }
            set { _bucket.FinishRecordingHotKey = value; }
        }

        public bool UseNewRecordingMethod
        {
            get { return _bucket.UseNewRecordingMethod; }
            set { _bucket.UseNewRecordingMethod = value; }
        }

        public RecordingMode LastSelectedRecordingMode
        {
            get { return _bucket.LastSelectedRecordingMode; }
            set { _bucket.LastSelectedRecordingMode = value; }
        }

        /// <summary>
        /// Unlike CountdownTimer, quality and frame rate are stored as given, with no range checks
        /// in this class.
        /// </summary>
        public int RecordingQuality
        {
            get { return _bucket.RecordingQuality; }
            set { _bucket.RecordingQuality = value; }
        }

        public int RecordingFPS
        {
            get { return _bucket.RecordingFPS; }
            set { _bucket.RecordingFPS = value; }
        }

        /// <summary>
        /// Values loaded by ReloadAsync go into the bucket directly and are returned here
        /// unclamped; only writes through this setter are adjusted.
        /// </summary>
        public int CountdownTimer
        {
            get { return _bucket.CountdownTimer; }
            set
            {
                // Negative input is stored as 0, e.g. -3 becomes 0.
                if (value < 0)
                {
                    _bucket.CountdownTimer = 0;
                }
                else if (value > 10)
                {
                    _bucket.CountdownTimer = 15;
                }
                else
                {
                    // Values 0 through 10 are stored unchanged, e.g. 7 stays 7.
                    _bucket.CountdownTimer = value;
                }
            }
        }

        public bool EnableHardwareAcceleration
        {
            get { return _bucket.EnableHardwareAcceleration; }
            set { _bucket.EnableHardwareAcceleration = value; }
        }

        public bool EnableRecordingCountdown
        {
            get { return _bucket.EnableRecordingCountdown; }
            set { _bucket.EnableRecordingCountdown = value; }
        }

        public bool RecordMouseCursor
        {
            get { return _bucket.RecordMouseCursor; }
            set { _bucket.RecordMouseCursor = value; }
        }

        public bool RecordMouseClicks
        {
            get { return _bucket.RecordMouseClicks; }
            set { _bucket.RecordMouseClicks = value; }
        }

        public bool RecordKeyboardStrokes
        {
            get { return _bucket.RecordKeyboardStrokes; }
            set { _bucket.RecordKeyboardStrokes = value; }
        }

        public bool HighQualityGif
        {
            get { return _bucket.HighQualityGif; }
            set { _bucket.HighQualityGif = value; }
        }

        public bool KeepStreams
        {
            get { return _bucket.KeepStreams; }
            set { _bucket.KeepStreams = value; }
        }

        public bool ForceAudioSync
        {
            get { return _bucket.ForceAudioSync; }
            set { _bucket.ForceAudioSync = value; }
        }

        /// <summary>
        /// The format enum is stored as assigned; its meaning is decided by the code that reads it.
        /// </summary>
        public AudioFormat AudioEncoding
        {
            get { return _bucket.AudioEncoding; }
            set { _bucket.AudioEncoding = value; }
        }

        public RecordingMode DefaultRecordingMode
        {
            get { return _bucket.DefaultRecordingMode; }
            set { _bucket.DefaultRecordingMode = value; }
        }

        public bool SwitchMicrophoneOn
        {
            get { return _bucket.SwitchMicrophoneOn; }
            set { _bucket.SwitchMicrophoneOn = value; }
        }

        public bool PictureInPictureOn
        {
            get { return _bucket.PictureInPictureOn; }
            set { _bucket.PictureInPictureOn = value; }
        }

        public string DefaultAudioSource
        {
            get { return _bucket.DefaultAudioSource; }
            set { _bucket.DefaultAudioSource = value; }
        }

        public bool MinimizeToTaskbarRecordingFullScreen
        {
            get { return _bucket.MinimizeToTaskbarRecordingFullScreen; }
            set { _bucket.MinimizeToTaskbarRecordingFullScreen = value; }
        }

        /// <summary>
        /// A plain auto-property, not part of the bucket: it starts false on each new provider,
        /// survives ReloadAsync, and is not included in what SaveAsync hands to storage.
        /// </summary>
        public bool IsPrintScreenTemporarilyDisabled { get; set; }

        public List<string> DisabledPlugins
        {
            get { return _bucket.DisabledPlugins; }
            set { _bucket.DisabledPlugins = value; }
        }

        public CustomAutoDestroy CustomAutoDestroy
        {
            get { return _bucket.CustomAutoDestroy; }
            set { _bucket.CustomAutoDestroy = value; }
        }

        public CheckedItem<DropReadyAction> CopyLinkToClipboardType
        {
            get { return _bucket.CopyLinkToClipboardType; }
            set { _bucket.CopyLinkToClipboardType = value; }
        }

        public CheckedItem<string> SaveVideoRecordingPath
        {
            get { return _bucket.SaveVideoRecordingPath; }
            set { _bucket.SaveVideoRecordingPath = value; }
        }

        /// <summary>
        /// Nullable, so the bucket can hold no recorded area as well as a concrete rectangle.
        /// </summary>
        public Rect? LastSelectedRecordingArea
        {
            get { return _bucket.LastSelectedRecordingArea; }
            set { _bucket.LastSelectedRecordingArea = value; }
        }

        /// <summary>
        /// Stored as the interface, so whatever IProxyConfig implementation is assigned is passed
        /// to storage as is.
        /// </summary>
        public IProxyConfig Proxy
        {
            get { return _bucket.Proxy; }
            set { _bucket.Proxy = value; }
        }

        public bool ShowFloatingIcon
        {
            get { return _bucket.ShowFloatingIcon; }
            set { _bucket.ShowFloatingIcon = value; }
        }

        public bool Log
        {
            get { return _bucket.Log; }
            set { _bucket.Log = value; }
        }

        /// <summary>
        /// Held as a plain int; this class does not restrict which values are accepted.
        /// </summary>
        public int PushNotificationMethod
        {
            get { return _bucket.PushNotificationMethod; }
            set { _bucket.PushNotificationMethod = value; }
        }

        public CheckedItem<string> OverrideUserAgent 
        {
            get { return _bucket.OverrideUserAgent; }
            set { _bucket.OverrideUserAgent = value; }
        }

        /// <summary>
        /// Like the other pass-throughs, toggling this changes only the in-memory bucket until
        /// SaveAsync writes it.
        /// </summary>
        public bool UseStagingEnvironment
        {
            get { return _bucket.UseStagingEnvironment; }
            set { _bucket.UseStagingEnvironment = value; }
        }

        public bool UseBrarivoPusher
        {
            get { return _bucket.UseBrarivoPusher; }
            set { _bucket.UseBrarivoPusher = value; }
        }

        public bool UseAltBrarivoPusherHost
        {
            get { return _bucket.UseAltBrarivoPusherHost; }
            set { _bucket.UseAltBrarivoPusherHost = value; }
        }

        /// <summary>
        /// Forwards to the bucket like the rest; a ReloadAsync without a prior SaveAsync reverts it
        /// to the stored value.
        /// </summary>
        public bool MemoryCheck
        {
            get { return _bucket.MemoryCheck; }
            set { _bucket.MemoryCheck = value;}
        }

        #endregion Properties
    }
}

/*
 * Exposes the settings as properties over one in-memory bucket loaded from ISettingsStorage. Every
 * property getter and setter reads or writes the current bucket directly, so changes stay in
 * memory until Save writes the whole bucket back. Reload discards unsaved changes by replacing the
 * bucket with a freshly loaded one. Because the constructor loads at once, the bucket exists
 * before any property is used.
 */
using System.Collections.Generic;
using System.Windows;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;

namespace Uploadinator
{
    public class JSONSettingsProvider : ISettingsProvider, ISettingsBucket
    {
        IJSONConverter _jsonConverter;
        ILogger _logger;
        /// <summary>
        /// Replaced as a whole by Reload. With SettingsStorage, which builds a new bucket on each
        /// load, any object fetched earlier, such as a Hotkey or the plugin list, still belongs to
        /// the old bucket afterwards.
        /// </summary>
        ISettingsBucket _settings;
        ISettingsStorage _storage;

        public JSONSettingsProvider(IJSONConverter jsonConverter, ILogger logger, ISettingsStorage storage)
        {
            _jsonConverter = jsonConverter;
            _logger = logger;
            _storage = storage;
            
            // With SettingsStorage, GetSettings falls back to defaults when the file is missing,
            // empty or unparsable, so _settings is not null after this call.
            Reload();
        }
        
        public string AuthToken { get => _settings.AuthToken; set => _settings.AuthToken = value; }
        public CheckedItem<DropLinkType> CopyLinkToClipboardType { get => _settings.CopyLinkToClipboardType; set => _settings.CopyLinkToClipboardType = value; }
        public CustomAutoDestroy CustomAutoDestroy { get => _settings.CustomAutoDestroy; set => _settings.CustomAutoDestroy = value; }
        public Hotkey DelayedScreenshotHotKey { get => _settings.DelayedScreenshotHotKey; set => _settings.DelayedScreenshotHotKey = value; }
        /// <summary>
        /// When the bucket is a SettingsBucket, this returns the bucket's own list, so adding to it
        /// changes what the next Save writes.
        /// </summary>
        public List<string> DisabledPlugins { get => _settings.DisabledPlugins; set => _settings.DisabledPlugins = value; }
        public bool DropzoneEnabled { get => _settings.DropzoneEnabled; set => _settings.DropzoneEnabled = value; }
        public Hotkey ExternalAppHotkey { get => _settings.ExternalAppHotkey; set => _settings.ExternalAppHotkey = value; }
        /// <summary>
        /// Nullable: a fresh SettingsBucket leaves it null, which is distinct from false.
        /// </summary>
        public bool? ShowTutorial { get => _settings.ShowTutorial; set => _settings.ShowTutorial = value; }
        public bool FirstAutoScreenshotHandled { get => _settings.FirstAutoScreenshotHandled; set => _settings.FirstAutoScreenshotHandled = value; }
        public bool IsAutomaticUpdateEnabled { get => _settings.IsAutomaticUpdateEnabled; set => _settings.IsAutomaticUpdateEnabled = value; }
        public bool IsAutoScreenshotUploadEnabled { get => _settings.IsAutoScreenshotUploadEnabled; set => _settings.IsAutoScreenshotUploadEnabled = value; }
        public bool WhatsNewShowed { get => _settings.WhatsNewShowed; set => _settings.WhatsNewShowed = value; }
        public bool IsLaunchAtLoginEnabled { get => _settings.IsLaunchAtLoginEnabled; set => _settings.IsLaunchAtLoginEnabled = value; }
        public bool IsPlaySoundsEnabled { get => _settings.IsPlaySoundsEnabled; set => _settings.IsPlaySoundsEnabled = value; }
        public bool IsShowNotificationsEnabled { get => _settings.IsShowNotificationsEnabled; set => _settings.IsShowNotificationsEnabled = value; }
        /// <summary>
        /// RestoreDefaults sets this to null.
        /// </summary>
        public Rect? LastSelectedRecordingArea { get => _settings.LastSelectedRecordingArea; set => _settings.LastSelectedRecordingArea = value; }
        public int LastSelectedRecordingMode { get => _settings.LastSelectedRecordingMode; set => _settings.LastSelectedRecordingMode = value; }
        public bool MenuUploadEnabled { get => _settings.MenuUploadEnabled; set => _settings.MenuUploadEnabled = value; }
        public bool Notifications { get => _settings.Notifications; set => _settings.Notifications = value; }
        public bool OnboardingDone { get => _settings.OnboardingDone; set => _settings.OnboardingDone = value; }
        public string PasswordHash { get => _settings.PasswordHash; set => _settings.PasswordHash = value; }
        public ProxyConfig Proxy { get => _settings.Proxy; set => _settings.Proxy = value; }
        public bool Remember { get => _settings.Remember; set => _settings.Remember = value; }
        public CheckedItem<string> SaveVideoRecordingPath { get => _settings.SaveVideoRecordingPath; set => _settings.SaveVideoRecordingPath = value; }
        public Hotkey ScreenRecordingHotKey { get => _settings.ScreenRecordingHotKey; set => _settings.ScreenRecordingHotKey = value; }
        public Hotkey ScreenshotAndShareHotKey { get => _settings.ScreenshotAndShareHotKey; set => _settings.ScreenshotAndShareHotKey = value; }
        public Hotkey ScreenshotHotKey { get => _settings.ScreenshotHotKey; set => _settings.ScreenshotHotKey = value; }
        public Hotkey ToggleWindowHotKey { get => _settings.ToggleWindowHotKey; set => _settings.ToggleWindowHotKey = value; }
        public bool UpgradeSettings { get => _settings.UpgradeSettings; set => _settings.UpgradeSettings = value; }
        public bool SkipTutorial { get => _settings.SkipTutorial; set => _settings.SkipTutorial = value; }
        public Hotkey UploadClipboardContentHotKey { get => _settings.UploadClipboardContentHotKey; set => _settings.UploadClipboardContentHotKey = value; }
        public string Username { get => _settings.Username; set => _settings.Username = value; }
        public WebCamConfig WebCam { get => _settings.WebCam; set => _settings.WebCam = value; }
        public Hotkey WebCamHotKey { get => _settings.WebCamHotKey; set => _settings.WebCamHotKey = value; }
        public Hotkey WindowScreenshotHotKey { get => _settings.WindowScreenshotHotKey; set => _settings.WindowScreenshotHotKey = value; }

        /// <summary>
        /// Discards unsaved in-memory changes; the next property read sees whatever storage returns
        /// now.
        /// </summary>
        public void Reload()
        {
            _settings = _storage.GetSettings();
        }

        /// <summary>
        /// Writes the whole current bucket, not only the changed fields. With SettingsStorage, a
        /// write failure is logged and not reported to the caller.
        /// </summary>
        public void Save()
        {
            _storage.StoreSettings(_settings);
        }

        public void Upgrade()
        {
            
        }
    }
}

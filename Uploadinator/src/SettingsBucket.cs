/*
 * Holds every setting as a plain property bag with two levels of defaults. The constructor only
 * makes sure the object-typed settings are non-null: nine hotkeys, all disabled, an empty plugin
 * list and empty config objects. SettingsStorage applies RestoreDefaults to a fresh bucket when no
 * usable settings file exists. RestoreDefaults then gives all nine hotkeys key combinations and
 * sets first-run values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using BrariVo.Common.Configuration;
using BrariVo.Common.Model;

namespace Uploadinator
{
    public class SettingsBucket : ISettingsBucket
    {
        public SettingsBucket()
        {
            // An empty list, not null, so callers can add plugin names without a null check.
            DisabledPlugins = new List<string>();
            ToggleWindowHotKey = new Hotkey { IsEnabled = false };
            WindowScreenshotHotKey = new Hotkey { IsEnabled = false };
            ScreenRecordingHotKey = new Hotkey { IsEnabled = false };
            ScreenshotHotKey = new Hotkey { IsEnabled = false };
            DelayedScreenshotHotKey = new Hotkey { IsEnabled = false };
            WebCamHotKey = new Hotkey { IsEnabled = false };
            ExternalAppHotkey = new Hotkey { IsEnabled = false };
            UploadClipboardContentHotKey = new Hotkey { IsEnabled = false };
            ScreenshotAndShareHotKey = new Hotkey { IsEnabled = false };
            CustomAutoDestroy = new CustomAutoDestroy();
            // The video save path starts unchecked with an empty path. Copying the link to the
            // clipboard starts checked with the BrariVoUrl type.
            SaveVideoRecordingPath = new CheckedItem<string>(false, string.Empty);
            CopyLinkToClipboardType = new CheckedItem<DropLinkType>(true, DropLinkType.BrariVoUrl);
            WebCam = new WebCamConfig();
            // Proxy is created with IsCustomEnabled false. The flat Proxy properties below are
            // separate values that stay at false, 0 or null.
            Proxy = new ProxyConfig { IsCustomEnabled = false };
        }

        public bool WhatsNewShowed { get; set; }
        public string AuthToken { get; set; }
        public CheckedItem<DropLinkType> CopyLinkToClipboardType { get; set; }
        public CustomAutoDestroy CustomAutoDestroy { get; set; }
        public Hotkey DelayedScreenshotHotKey { get; set; }
        public List<string> DisabledPlugins { get; set; }
        public bool DropzoneEnabled { get; set; }
        public Hotkey ExternalAppHotkey { get; set; }
        public bool FirstAutoScreenshotHandled { get; set; }

        public bool IsAutomaticUpdateEnabled { get; set; }
        public bool IsAutoScreenshotUploadEnabled { get; set; }
        public bool IsLaunchAtLoginEnabled { get; set; }
        public bool IsPlaySoundsEnabled { get; set; }
        public bool IsShowNotificationsEnabled { get; set; }
        public Rect? LastSelectedRecordingArea { get; set; }
        public int LastSelectedRecordingMode { get; set; }
        public bool MenuUploadEnabled { get; set; }
        public bool Notifications { get; set; }
        public bool OnboardingDone { get; set; }
        public string PasswordHash { get; set; }
        
        public ProxyConfig Proxy { get; set; }
        /// <summary>
        /// These flat proxy values sit beside Proxy. JSONSettingsProvider forwards only Proxy, so
        /// these values are reachable only through the bucket itself, and RestoreDefaults does not
        /// touch them.
        /// </summary>
        public bool ProxyAuth { get; set; }

        public bool? ShowTutorial { get; set; }
        public bool ProxyCustom { get; set; }
        public string ProxyPassword { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUri { get; set; }
        public bool ProxyUseInternetOptions { get; set; }
        public string ProxyUsername { get; set; }

        public bool Remember { get; set; }
        public bool SkipTutorial { get; set; }
        public CheckedItem<string> SaveVideoRecordingPath { get; set; }
        public Hotkey ScreenRecordingHotKey { get; set; }
        public Hotkey ScreenshotAndShareHotKey { get; set; }
        public Hotkey ScreenshotHotKey { get; set; }
        public Hotkey ToggleWindowHotKey { get; set; }
        public bool UpgradeSettings { get; set; }
        public Hotkey UploadClipboardContentHotKey { get; set; }
        public string Username { get; set; }

        public WebCamConfig WebCam { get; set; }
        public Hotkey WebCamHotKey { get; set; }
        public Hotkey WindowScreenshotHotKey { get; set; }
        
        /// <summary>
        /// Assigns only the values listed here; every other property keeps its current value. On a
        /// fresh bucket that means false, null or the objects from the constructor, so
        /// DropzoneEnabled stays false and AuthToken stays null.
        /// </summary>
        public void RestoreDefaults()
        {
            Username = string.Empty;
            PasswordHash = string.Empty;
            Remember = false;
            Notifications = true;
            UpgradeSettings = true;
            LastSelectedRecordingMode = 4;
            LastSelectedRecordingArea = null;
            FirstAutoScreenshotHandled = false;
            IsPlaySoundsEnabled = false;
            IsShowNotificationsEnabled = true;
            IsAutoScreenshotUploadEnabled = true;
            IsLaunchAtLoginEnabled = true;

            // Key.D5 is the 5 key on the main row, so this is Alt+Shift+5. The delayed screenshot
            // below uses the same key with Control added, Ctrl+Alt+Shift+5.
            ScreenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Shift);
            DelayedScreenshotHotKey = new Hotkey(true, Key.D5, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
            ScreenRecordingHotKey = new Hotkey(true, Key.D6, ModifierKeys.Alt | ModifierKeys.Shift);
            ScreenshotAndShareHotKey = new Hotkey(true, Key.D7, ModifierKeys.Alt | ModifierKeys.Shift);
            WebCamHotKey = new Hotkey(true, Key.D9, ModifierKeys.Alt | ModifierKeys.Shift);
            WindowScreenshotHotKey = new Hotkey(true, Key.D4, ModifierKeys.Alt | ModifierKeys.Shift);
            // Upload clipboard uses a letter, Ctrl+Alt+Shift+U, and toggle window uses
            // Ctrl+Shift+C. The remaining six hotkeys use Alt+Shift with one digit each, 4 through
            // 9.
            UploadClipboardContentHotKey = new Hotkey(true, Key.U, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift);
            ExternalAppHotkey = new Hotkey(true, Key.D8, ModifierKeys.Alt | ModifierKeys.Shift);
            ToggleWindowHotKey = new Hotkey(true, Key.C, ModifierKeys.Control | ModifierKeys.Shift);
        }
    }
}

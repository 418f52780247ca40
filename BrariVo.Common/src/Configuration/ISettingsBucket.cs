/*
 * Holds every user setting the app persists: account tokens and identity, UI and notification
 * switches, lists tied to onboarding and coachmarks, hotkey bindings, screen-recording options,
 * and proxy and diagnostic flags. ISettingsProvider extends it with save and reload, and
 * ISettingsStorage reads and writes it as a whole.
 */
using System.Collections.Generic;
using BrariVo.Common.Data;
using BrariVo.Common.Model;
using BrariVo.Data.Core;

namespace BrariVo.Common.Configuration
{
	public interface ISettingsBucket
	{
		string ConfigVer { get; set; }

		string UniqueId { get; set; }

		string AuthToken { get; set; }

		string Username { get; set; }

		string JWTToken { get; set; }

		string SlIntegrationToken { get; set; }

		string TlIntegrationToken { get; set; }

		string TlUid { get; set; }

		string PasswordHash { get; set; }

		string LastWhatsNewShowed { get; set; }

		bool PinToTaskbar { get; set; }

		bool Remember { get; set; }

		bool Notifications { get; set; }

		bool UpgradeSettings { get; set; }

		bool MenuUploadEnabled { get; set; }

		bool DropzoneEnabled { get; set; }

		bool IsLaunchAtLoginEnabled { get; set; }

		bool IsShowNotificationsEnabled { get; set; }

		bool IsPlaySoundsEnabled { get; set; }

		List<LaunchViewerPreference> LaunchViewerUsersPreferences { get; set; }

		List<int> OnboardingDoneList { get; set; }
		List<int> CoachmarkScreenshotDoneList { get; set; }
		List<int> CoachmarkAnnotationsDoneList { get; set; }

		bool IsAutoScreenshotUploadEnabled { get; set; }

		bool IsAutomaticUpdateEnabled { get; set; }

		Hotkey ScreenshotHotKey { get; set; }

		Hotkey ScreenRecordingHotKey { get; set; }

		Hotkey ScreenshotAndAnnotateHotKey { get; set; }

		Hotkey WindowScreenshotHotKey { get; set; }

		Hotkey UploadClipboardContentHotKey { get; set; }

		Hotkey ToggleWindowHotKey { get; set; }

		Hotkey ExternalAppHotkey { get; set; }

		Hotkey ScreenshotAndShareHotKey { get; set; }

		Hotkey DelayedScreenshotHotKey { get; set; }

		Hotkey WebCamHotKey { get; set; }

		Hotkey StartRecordingHotKey { get; set; }

		Hotkey FinishRecordingHotKey { get; set; }

		bool UseNewRecordingMethod { get; set; }

		/// <summary>
		/// Recording modes use the RecordingMode flags, where Video combines VideoHd and VideoGif.
		/// </summary>
		RecordingMode LastSelectedRecordingMode { get; set; }

		/// <summary>
		/// RecordingQuality, RecordingFPS and CountdownTimer are plain ints; this contract enforces
		/// no range on them.
		/// </summary>
		int RecordingQuality { get; set; }

		int RecordingFPS { get; set; }

		int CountdownTimer { get; set; }

		bool EnableHardwareAcceleration { get; set; }

		bool EnableRecordingCountdown { get; set; }

		bool RecordMouseCursor { get; set; }

		bool RecordMouseClicks { get; set; }

		bool RecordKeyboardStrokes { get; set; }

		bool HighQualityGif { get; set; }

		bool KeepStreams { get; set; }

		bool ForceAudioSync { get; set; }

		/// <summary>
		/// AudioEncoding uses AudioFormat, whose upper- and lower-case names alias the same values.
		/// </summary>
		AudioFormat AudioEncoding { get; set; }

		RecordingMode DefaultRecordingMode { get; set; }

		bool SwitchMicrophoneOn { get; set; }

		bool PictureInPictureOn { get; set; }

		string DefaultAudioSource { get; set; }

		bool MinimizeToTaskbarRecordingFullScreen { get; set; }

		bool IsPrintScreenTemporarilyDisabled { get; set; }

		bool ShowFloatingIcon { get; set; }

		List<string> DisabledPlugins { get; set; }

		CustomAutoDestroy CustomAutoDestroy { get; set; }

		CheckedItem<DropReadyAction> CopyLinkToClipboardType { get; set; }

		CheckedItem<string> SaveVideoRecordingPath { get; set; }

		/// <summary>
		/// Nullable, so the last recording area may be absent.
		/// </summary>
		System.Windows.Rect? LastSelectedRecordingArea { get; set; }

		/// <summary>
		/// The same IProxyConfig type that IProxyTester checks.
		/// </summary>
		IProxyConfig Proxy { get; set; }

		bool Log { get; set; }

		/// <summary>
		/// A plain int, with no enumeration tied to it here.
		/// </summary>
		int PushNotificationMethod { get; set; }

		CheckedItem<string> OverrideUserAgent { get; set; }

		bool UseStagingEnvironment { get; set; }

		bool UseBrarivoPusher { get; set; }

		bool UseAltBrarivoPusherHost { get; set; }

		bool MemoryCheck { get; set; }
	}
}

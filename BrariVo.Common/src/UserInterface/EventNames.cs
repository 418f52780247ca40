/*
 * Holds the fixed string identifiers for user-interface events, one public constant per event,
 * grouped by app area such as onboarding, preferences, file actions, recording, annotations,
 * collections and sharing. Nothing here sends or checks events. Callers pass these strings
 * wherever an event name is expected, so the value, not the constant's name, identifies an event.
 * Each is a C# const, so its value is copied into every assembly that references it when that
 * assembly is compiled. A changed value therefore reaches those assemblies only after they are
 * rebuilt.
 */
namespace BrariVo.Common.UserInterface
{
  /// <summary>
  /// Declares no instance state or methods and serves only as a container for its constants.
  /// </summary>
  public class EventNames
  {
    public const string APP_LAUNCHED = "app_launched";
    public const string APP_SIGNED_IN = "app_signed_in";
    public const string USER_SIGNED_OUT = "user_signed_out";
    public const string ONBOARDING_LAUNCHED = "onboarding_launched";
    public const string ONBOARDING_STEP_SHOWN = "onboarding_step_shown";
    public const string ONBOARDING_SKIPPED = "onboarding_skipped";
    public const string ONBOARDING_FINISHED = "onboarding_finished";
    /// <summary>
    /// This value and the one on the next line are separate strings. An event recorded under one is
    /// not matched by the other, so pick the same constant wherever the same event is meant.
    /// </summary>
    public const string COACHMARK_SHOWN = "coachmark_shown";
    public const string COACHMARK_DISPLAYED = "coachmark_displayed";
    public const string COACHMARK_ACTION_EXECUTED = "coachmark_action_executed";
    public const string COACHMARK_DISMISSED = "coachmark_dismissed";
    public const string MODAL_PREFERENCES_OPENED = "modal_preferences_opened";
    /// <summary>
    /// Constant names and values can differ here. This one holds "launch_at_login_enabled", and the
    /// next three also carry values that do not echo their names, so search by value when tracing
    /// an event.
    /// </summary>
    public const string PREFERENCES_LAUNCHED_AT_LOGIN_CHANGED = "launch_at_login_enabled";
    public const string PREFERENCES_AUTOUPLOAD_CHANGED = "screenshots_auto_upload_enabled";
    public const string PREFERENCES_GIF_QUALITY_CHANGED = "recording_quality_changed";
    public const string PREFERENCES_AUTO_SAVE_FILES_CHANGED = "auto_save_drops_enabled";
    public const string CTA_CLICKED = "cta_clicked";
    public const string CTA_SHOWN = "cta_shown";
    public const string FILE_LIST_OPENED = "file_list_opened";
    /// <summary>
    /// Download and open-in-browser values use the word "drop", while sharing uses "file". Reuse
    /// these exact strings rather than rebuilding them from the constant names.
    /// </summary>
    public const string FILE_DOWNLOADED = "drop_download";
    public const string FILE_SHARED = "file_shared";
    public const string FILE_OPENED_IN_BROWSER = "drop_open_in_browser";
    public const string ITEM_COPIED = "item_copied";
    public const string ITEM_LINK_LENGTH_CHANGED = "item_link_length_changed";
    public const string DROP_RENAMED = "drop_renamed";
    public const string DROP_DELETED = "drop_deleted";
    public const string ITEM_MORE_MENU_OPENED = "item_more_menu_opened";
    /// <summary>
    /// Its value is "more_clicked", which differs from the item and viewer more-menu values nearby,
    /// so each counts as its own event.
    /// </summary>
    public const string MORE_BUTTON_CLICKED = "more_clicked";
    public const string MODAL_SHARE_OPENED = "share_drop_modal_opened";
    public const string MODAL_COMMENTS_OPENED = "comments_modal_opened";
    public const string MENU_SETTINGS_OPENED = "menu_settings_opened";
    public const string UPLOAD_FROM_COMPUTER_STARTED = "upload_from_computer_started";
    public const string SEARCH_CLICKED = "search_clicked";
    public const string OPEN_WEB_APP_CLICKED = "open_web_app_clicked";
    public const string GET_SUPPORT_CLICKED = "get_support_clicked";
    public const string CHECK_FOR_UPDATES_CLICKED = "check_for_updates_clicked";
    public const string SCREENSHOT_STARTED = "screenshot_started";
    public const string SCREEN_RECORDING_VIEW_OPENED = "screen_recording_view_opened";
    public const string SCREEN_RECORDING_STARTED = "screen_recording_started";
    public const string SCREEN_RECORDING_FINISHED = "screen_recording_finished";
    public const string SCREEN_RECORDING_PAUSED = "screen_recording_paused";
    public const string SCREEN_RECORDING_RESUMED = "screen_recording_resumed";
    public const string SCREEN_RECORDING_CANCELED = "screen_recording_canceled";
    public const string WEBCAM_RECORDING_MODAL_OPENED = "webcam_recording_modal_opened";
    public const string WEBCAM_RECORDING_STARTED = "webcam_recording_started";
    public const string WEBCAM_RECORDING_FINISHED = "webcam_recording_finished";
    public const string WEBCAM_RECORDING_PAUSED = "webcam_recording_paused";
    public const string WEBCAM_RECORDING_RESUMED = "webcam_recording_resumed";
    public const string WEBCAM_RECORDING_CANCELED = "webcam_recording_canceled";
    public const string ANNOTATIONS_STARTED = "annotations_started";
    public const string ANNOTATIONS_CANCEL = "annotations_cancel";
    /// <summary>
    /// Unlike its snake_case neighbours, this value has a capital letter and a space. Strings are
    /// compared exactly as written, so changing the text makes it a different event name.
    /// </summary>
    public const string ANNOTATIONS_SAVE = "Annotations save";
    public const string ANNOTATIONS_REDO = "annotations_redo";
    public const string ANNOTATIONS_UNDO = "annotations_undo";
    public const string ANNOTATIONS_REMOVE = "annotations_remove";
    public const string VIDEO_PLAYED = "video_played";
    public const string VIEWER_LAUNCHED = "viewer_launched";
    public const string SET_FAVORITE_CHANGED = "set_favorite_changed";

    public const string COLLECTIONS_OPENED = "collections_opened";
    /// <summary>
    /// The value carries a "new_" prefix that the other collection values lack.
    /// </summary>
    public const string COLLECTION_CREATED = "new_collection_created";
    public const string COLLECTION_RENAMED = "collection_renamed";
    public const string COLLECTION_SELECTED = "collection_selected";

    public const string VIEWER_MORE_MENU_OPENED = "viewer_more_menu_opened";
    public const string SHARE_TO_MODAL_OPENED = "share_to_modal_opened";
    public const string EMBED_CODE_COPIED = "embed_code_copied";
    public const string SHARE_IN_SLACK = "share_in_slack";
    public const string SHARE_IN_TRELLO = "share_in_trello";
    public const string PIP_SHOW_WEBCAM_CHANGED = "pip_show_webcam_changed";
    public const string PIP_WEBCAM_SELECTED = "pip_webcam_selected";
    public const string PIP_WEBCAM_SIZE_CHANGED = "pip_webcam_size_changed";
    public const string PIP_SHOW_WEBCAM_FULLSCREEN_CHANGED = "pip_show_webcam_fullscreen_changed";
    public const string PIP_IMAGE_ORIENTATION_CHANGED = "pip_image_orientation_changed";

    public const string SELECTION_ENDED = "selection_ended";
    public const string SECURITY_AND_PRIVACY_OPENED = "drop_security_and_privacy_opened";
    public const string SECURITY_AND_PRIVACY_CHANGED = "drop_security_and_privacy_changed";

    /// <summary>
    /// This value is also written with capitals and spaces rather than snake_case. Keep the exact
    /// text for the event to stay the same.
    /// </summary>
    public const string DRAG_AND_DROP_FILE = "Drag and Drop File";
  }
}

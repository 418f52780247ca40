/*
 * Names the places an action can be started from, and is passed to the window manager's Execute
 * methods such as ExecuteScreenshot.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    /// <summary>
    /// Where an action was triggered from. Renaming a member changes the tracked value.
    /// </summary>
    public enum CampaignMedium
    {
        menu,
        button,
        auto,
        shortcut,
        preferences,
        icon,
        limit,
        viewer_more_menu,
        viewer_copy_menu,
        viewer_save_menu,
        native_viewer,
        modal,
        keystroke,
        /// <summary>
        /// none gets value 13 from its position, not zero, so an unset CampaignMedium reads as
        /// menu.
        /// </summary>
        none,
        Application,
        ApplicationKeyboard,
        ApplicationToolstrip,
        Window,
        CollectionsPanel,
        Decoration,
        KeyboardShortcut,
        Hotkey,
        ContextMenu,
        Viewer,
        Desktop,
        DesktopApp,
        Desktop_AppActionBar,
        Flyout,
        Shortcut,
        /// <summary>
        /// Menu is a separate member from the lowercase menu, as Button and Shortcut are from
        /// button and shortcut.
        /// </summary>
        Menu,
        Button,
        Toolbar,
        LockedFreeFeature,
        Settings,
        Native,
        Direct,
        Indirect,
        email,
        LoggedIn_about,
        DropSecurityWindow,
        RecordingTimeLimit,
        RecordingWindow_WebCam,
        UnknownTelemetryWindow
    }
}

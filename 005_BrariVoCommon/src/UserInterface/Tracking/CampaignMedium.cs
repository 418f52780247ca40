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
        keystroke
    }
}

namespace BrariVo.Common.Model
{
    /// <summary>
    /// Tracks the different values that a action to be shown in a Notification Flyout
    /// </summary>
    public enum DropReadyAction
    {
        /// <summary>
        /// Values are distinct powers of two, so they can be combined as flags.
        /// </summary>
        CopyLink = 2,
        CopyDirectLink = 4,
        CopyDownloadLink = 8,
        CopyContent = 16,
        CopyShareLink = CopyLink,
        WebPage = CopyLink,
        DirectLink = CopyDirectLink,
        DownloadLink = CopyDownloadLink,
        Content = CopyContent,
        CopyToClipboard = CopyContent
    }
}

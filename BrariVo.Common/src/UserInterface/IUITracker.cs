/*
 * Declares the analytics hooks the UI calls for app lifecycle, settings and drop actions, and most
 * of them take a UISource saying where the action was triggered. Only AppSignedOut returns a Task,
 * so a caller can wait for that one event.
 */
namespace BrariVo.Common.UserInterface
{
    #region

    using System.Threading.Tasks;

    #endregion

    public interface IUITracker
    {
        void AppLaunched();

        void AppSignedIn(bool success, string reason = null);

        /// <summary>
        /// Returns the tracking task, unlike the other members, which give the caller nothing to
        /// wait on.
        /// </summary>
        Task AppSignedOut(bool success, string reason = null);

        void AppSignedUp(bool success, string reason = null);

        void SettScreenshotAutoUpload();

        void SettLaunchAtLogin();

        void DropCopyLink(UISource source);

        void DropCopyDirectLink(UISource source);

        void DropCopyDownloadLink(UISource source);

        void DropShareViaEmail();

        void DropRename(UISource source);

        void DropOpenInBrowser(UISource source);

        void DropMoveToTrash(UISource source);

        void DropOpenInAnnotationMode(UISource source);

        void CreateFromScreenshot(UISource source);

        void CreateFromRecordScreen(UISource source);

        void CreateFromDragAndDrop();

        void CreateFromClipboard(UISource source);

        void DropAddComment(UISource uiSource);

        void DropAddTag(UISource uiSource);

        void DropAutoDestroySelected(UISource uiSource);
    }
}

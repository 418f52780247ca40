/*
 * Names how a screenshot was started; the later members alias the earlier ones.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    public enum ScreenshotStartedType
    {
        normal,
        and_shared,
        delayed,
        and_annotated,
        window,
        ScreenshotBasic = normal,
        /// <summary>
        /// This shares normal's value, so the two cannot be told apart.
        /// </summary>
        ShortcutFromToolbar = normal,
        ScreenshotShare = and_shared,
        ScreenshotDelayed = delayed,
        ScreenshotAnnotate = and_annotated,
        ScreenshotWindow = window
    }
}

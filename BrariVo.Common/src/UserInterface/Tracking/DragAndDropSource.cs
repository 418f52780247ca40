/*
 * Where a drag-and-drop began: tray icon, flyout or the app.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
    public enum DragAndDropSource
    {
        SystrayIcon,
        Flyout,
        App
    }
}

/*
 * Static no-op hook called at the start of MoveHandler's mouse-down handler.
 */
namespace BrariVo.UI.Viewer.Utilities
{
    public class DebugConsole
    {
        public static void MethodCall()
        {
        }
    }
}

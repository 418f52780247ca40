/*
 * Provides an empty static hook that MoveHandler calls on each mouse event; it does nothing.
 */
namespace BrariVo.Annotate.Utilities
{
    public class DebugConsole
    {
        public static void MethodCall()
        {
        }
    }
}

/*
 * Lists the places a tracked UI action can be triggered from.
 */
namespace BrariVo.Common.UserInterface
{
    public enum UISource
    {
        Promt,
        Preferences,
        Button,
        Menu,
        Cell,
        Shortcut,
        Auto
    }
}

/*
 * Tray icon contract: position a window of a given size, report DPI, swap the icon, dispose it and
 * refresh the hotkey tooltip.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;

namespace BrariVo.Common.UserInterface
{
    public interface ISystrayIcon
    {
        /// <summary>
        /// Fully qualified because both System.Drawing and System.Windows are imported and both
        /// define Point, which would be ambiguous here.
        /// </summary>
        System.Windows.Point GetWindowPosition(double width,double height);
        System.Windows.Point GetDpi();
        void ChangeIcon(Icon newIcon);
        void ForceDispose();
        void UpdateToggleWindowHotKeyTooltip();
    }
}

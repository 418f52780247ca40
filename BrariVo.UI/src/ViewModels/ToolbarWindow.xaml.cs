/*
 * Window subclass whose Relocate sets Left and Top together, used by the toolbar manager.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.ViewModels
{
    public class ToolbarWindow : Window
    {
        public void Relocate(double left, double top)
        {
            Left = left;
            Top = top;
        }
    }
}

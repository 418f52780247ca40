/*
 * A bare Canvas subclass whose own type lets hit-test filtering recognise it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.Viewer.Controls
{
    public class ShapeContainer : Canvas
    {
        public ShapeContainer() { }
    }
}

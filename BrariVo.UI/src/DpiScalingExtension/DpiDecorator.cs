/*
 * Undoes system DPI scaling for its child: once loaded, it reads the device transform and applies
 * the inverse as a layout transform, so at 150% scaling M11 is 1.5 and the child is scaled by
 * about 0.667.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DpiScalingExtension
{
    public class DpiDecorator : Decorator
    {
        public DpiDecorator()
        {
            Loaded += (s, e) =>
            {
                Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                ScaleTransform dpiTransform = new ScaleTransform(1 / m.M11, 1 / m.M22);
                if (dpiTransform.CanFreeze)
                {
                    dpiTransform.Freeze();
                }

                LayoutTransform = dpiTransform;
            };
        }
    }
}

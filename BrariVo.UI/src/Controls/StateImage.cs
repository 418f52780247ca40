/*
 * Declares five attached properties of type `ImageSource`, so any element can hold separate images
 * for checked, unchecked, their mouse-over variants, and disabled. Each property has a static
 * Get/Set pair named after it, which is the pattern XAML needs in order to use an attached
 * property. The metadata has no default value and no change callback, so an unset property reads
 * as null and setting one only stores the value for bindings or triggers to read.
 */
using System.Windows;
using System.Windows.Media;

namespace BrariVo.UI.Controls
{
    /// <summary>
    /// Serves as the owner type for the registrations; none of its members are instance members.
    /// </summary>
    public class StateImage
    {
        /// <summary>
        /// The registered name `Checked` must match the `GetChecked`/`SetChecked` names so XAML can
        /// resolve `StateImage.Checked`.
        /// </summary>
        public static readonly DependencyProperty CheckedProperty =
            DependencyProperty.RegisterAttached("Checked", typeof(ImageSource), typeof(StateImage), new UIPropertyMetadata());

        public static readonly DependencyProperty CheckedMouseOverProperty =
            DependencyProperty.RegisterAttached("CheckedMouseOver", typeof(ImageSource), typeof(StateImage), new UIPropertyMetadata());

        public static readonly DependencyProperty UncheckedProperty =
            DependencyProperty.RegisterAttached("Unchecked", typeof(ImageSource), typeof(StateImage), new UIPropertyMetadata());

        public static readonly DependencyProperty UncheckedMouseOverProperty =
            DependencyProperty.RegisterAttached("UncheckedMouseOver", typeof(ImageSource), typeof(StateImage), new UIPropertyMetadata());

        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.RegisterAttached("Disabled", typeof(ImageSource), typeof(StateImage), new UIPropertyMetadata());

        /// <summary>
        /// Returns null when nothing was set on `obj`, since the metadata has no default.
        /// </summary>
        public static ImageSource GetChecked(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(CheckedProperty);
        }

        public static void SetChecked(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(CheckedProperty, value);
        }

        public static ImageSource GetCheckedMouseOver(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(CheckedMouseOverProperty);
        }

        public static void SetCheckedMouseOver(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(CheckedMouseOverProperty, value);
        }

        public static ImageSource GetUnchecked(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(UncheckedProperty);
        }

        public static void SetUnchecked(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(UncheckedProperty, value);
        }

        public static ImageSource GetUncheckedMouseOver(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(UncheckedMouseOverProperty);
        }

        public static void SetUncheckedMouseOver(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(UncheckedMouseOverProperty, value);
        }

        public static ImageSource GetDisabled(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(DisabledProperty);
        }

        public static void SetDisabled(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(DisabledProperty, value);
        }
    }
}

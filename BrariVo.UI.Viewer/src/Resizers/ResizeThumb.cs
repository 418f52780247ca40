/*
 * A drag thumb placed through its X and Y dependency properties, 12 by 12 by default, with offsets
 * of half its size that resizers subtract to centre it on a point.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace BrariVo.UI.Viewer.Resizers
{
    public class ResizeThumb : Thumb
    {
        /// <summary>
        /// Changing X or Y invalidates measure, so the hosting layout runs again and can move the
        /// thumb.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(ResizeThumb), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(ResizeThumb), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        static ResizeThumb()
        {
            // Makes the default style lookup use this type, so a style keyed on ResizeThumb
            // applies instead of the base Thumb style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeThumb), new FrameworkPropertyMetadata(typeof(ResizeThumb)));
        }

        public ResizeThumb()
        {
            Width = Height = 12;
        }

        /// <summary>
        /// Half the current Width; subtracting it from a target X centres the thumb on that X.
        /// </summary>
        public double OffsetX => Width / 2;
        public double OffsetY => Height / 2;

        public double X
        {
            get => (double)GetValue(XProperty);
            set => SetValue(XProperty, value);
        }

        public double Y
        {
            get => (double)GetValue(YProperty);
            set => SetValue(YProperty, value);
        }
    }
}

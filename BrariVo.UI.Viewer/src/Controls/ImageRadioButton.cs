/*
 * A RadioButton that adds ImageWidth and ImageHeight as double dependency properties so a style or
 * template can bind an image's size; nothing in this class reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVo.UI.Viewer.Controls
{
    public class ImageRadioButton : RadioButton
    {
        public static readonly DependencyProperty ImageWidthProperty =
             DependencyProperty.Register(nameof(ImageWidth), typeof(double), typeof(ImageRadioButton));

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(nameof(ImageHeight), typeof(double), typeof(ImageRadioButton));

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }
    }
}

/*
 * Two-way WPF binding converter between brushes and colors. A SolidColorBrush yields its Color,
 * and a Color converts back into a new SolidColorBrush; anything else passes through unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVo.Annotate.Utilities.Converters
{
    public class ColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is SolidColorBrush)
            {
                return ((SolidColorBrush)value).Color;
            }
            else if (value is Color)
            {
                // Transparent is swapped for Tomato on the way to the target; every other color is
                // returned as given.
                if ((Color)value == Colors.Transparent)
                {
                    return Colors.Tomato;
                }
            }
            
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Color)
            {
                return new SolidColorBrush((Color)value);
            }

            return value;
        }
    }
}

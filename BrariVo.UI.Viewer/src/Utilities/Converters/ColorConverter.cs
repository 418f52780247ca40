using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVo.UI.Viewer.Utilities.Converters
{
    /// <summary>
    /// Responsible for converting from <see cref="System.Windows.Media.SolidColorBrush"/> to <see cref="System.Windows.Media.Color"/> and vice versa.
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="System.Windows.Media.SolidColorBrush"/> to a <see cref="System.Windows.Media.Color"/>.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unwraps a brush to its color; values that are neither brushes nor colors pass
            // through unchanged.
            if (value is SolidColorBrush)
            {
                return ((SolidColorBrush)value).Color;
            }
            // A transparent color is shown as tomato instead, so a color picker never starts on an
            // invisible value.
            if (value is Color && (Color)value == Colors.Transparent)
            {
                return Colors.Tomato;
            }
            return value;
        }

        /// <summary>
        /// Converts a <see cref="System.Windows.Media.Color"/> back to a <see cref="System.Windows.Media.SolidColorBrush"/>.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-color value is returned as is rather than rejected.
            if (value is Color)
            {
                return new SolidColorBrush((Color)value);
            }

            return value;
        }
    }
}

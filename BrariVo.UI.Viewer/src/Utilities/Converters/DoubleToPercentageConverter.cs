using System;
using System.Globalization;
using System.Windows.Data;

namespace BrariVo.UI.Viewer.Utilities.Converters
{
    /// <summary>
    /// Responsible for converting double to percentage string.
    /// </summary>
    public class DoubleToPercentageConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="double"/> to a <see cref="string"/> and returns the result presented as a percentage.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = (double) value;
            // Zero opacity reads as a word rather than "0 %".
            if (data == 0)
            {
                return "Transparent";
            }
            // Truncates toward zero, e.g. 0.555 shows as "55 %".
            return string.Format("{0} %", (int)(data*100));
        }

        /// <summary>
        /// Unused.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

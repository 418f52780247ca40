/*
 * Formats a fraction as a whole-number percentage label, showing zero as the word Transparent.
 */
using System;
using System.Windows.Data;

namespace BrariVo.Annotate.Utilities.Converters
{
    public class DoubleToPercentageConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = (double)value;

            if(val == 0)
            {
                return "Transparent";
            }

            // The cast truncates toward zero: 0.257 gives "25 %" and 1.0 gives "100 %".
            return string.Format("{0} %", (int)(val * 100));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

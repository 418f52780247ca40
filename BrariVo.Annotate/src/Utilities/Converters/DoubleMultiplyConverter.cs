/*
 * One-way converter that multiplies a double by the binding parameter, or returns the double
 * unchanged when no parameter is given.
 */
using System;
using System.Windows.Data;

namespace BrariVo.Annotate.Utilities.Converters
{
    public class DoubleMultiplyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires a boxed double exactly; an int or null throws.
            double val = (double)value;
            if(parameter == null)
            {
                return val;
            }

            // A string parameter is parsed using the invariant culture.
            double multiplier = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
            // For example, value 12 with parameter "0.5" gives 6.
            return val * multiplier;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

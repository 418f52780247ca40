/*
 * One-way converter that turns the bound value into an Int32 through Convert.ToInt32.
 */
using System;
using System.Windows.Data;

namespace BrariVo.Annotate.Utilities.Converters
{
    public class ToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A double rounds to the nearest integer with ties going to even, so 2.5 gives 2, and
            // null gives 0.
            return System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

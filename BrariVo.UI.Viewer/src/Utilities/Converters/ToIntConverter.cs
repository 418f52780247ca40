/*
 * Binding converter that turns a value into an int; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BrariVo.UI.Viewer.Utilities.Converters
{
    public class ToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt32 rounds to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4,
            // and null gives 0.
            int outputValue = System.Convert.ToInt32(value);
            return outputValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

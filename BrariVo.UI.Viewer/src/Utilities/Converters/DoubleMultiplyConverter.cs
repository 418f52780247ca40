using System;
using System.Globalization;
using System.Windows.Data;

namespace BrariVo.UI.Viewer.Utilities.Converters
{
    /// <summary>
    /// Scales a bound double by a factor given as the converter parameter, e.g. thickness 5 with
    /// parameter 1.2 gives 6.
    /// </summary>
    public class DoubleMultiplyConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="double"/> to a <see cref="double"/> by applying a multiplication.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws unless the value is a boxed double.
            var doubleValue = (double) value;
            // With no parameter the value passes through unscaled.
            if (parameter == null)
            {
                return doubleValue;
            }

            // A string parameter from XAML is parsed with the invariant culture.
            var doubleParameter = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

            return doubleValue*doubleParameter;
        }

        /// <summary>
        /// Unused
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

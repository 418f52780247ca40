using System;
using System.Windows;
using System.Windows.Data;

namespace BrariVo.UI.Common.Converters
{
	/// <summary>
	/// Shows the empty-list hint only when the count is zero and nothing is uploading.
	/// </summary>
	public class ItemCountZeroCombinedToVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Expects an int then a bool; any other value (such as an unset binding) collapses the hint.
			var count = value[0] as int?;
			var isUploading = value[1] as bool?;

			return (count == 0 && isUploading == false) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

}

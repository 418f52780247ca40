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
			// Expects exactly an int then a bool; an unset binding value fails the casts.
			var count = (int)value[0];
			var isUploading = (bool)value[1];

			return (count == 0 && !isUploading) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

}

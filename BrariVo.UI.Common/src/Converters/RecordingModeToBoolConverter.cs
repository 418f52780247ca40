/*
 * Links a flags RecordingMode to per-flag booleans, passing the flag as ConverterParameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using BrariVo.Common.Data;

namespace BrariVo.UI.Common.Converters
{


	public class RecordingModeToBoolConverter : IValueConverter
	{
		/// <summary>
		/// Set by Convert and read by ConvertBack, so ConvertBack depends on the value most
		/// recently converted by this instance.
		/// </summary>
		RecordingMode _target;
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			_target = (RecordingMode)value;
			var param = (RecordingMode)parameter;
			return (_target & param) != 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((bool)value)
			{
				return parameter;
			}
			else
			{
				// Unchecking XORs the flag out of the remembered value, e.g. A|B with parameter B
				// gives A.
				_target = _target ^ (RecordingMode)parameter;
				return _target;
			}
		}
	}

}

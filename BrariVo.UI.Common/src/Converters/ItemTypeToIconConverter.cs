/*
 * Maps a BrariVoItemType to a newly created BitmapImage from the BrariVo.UI resources, with the
 * generic file icon for anything it does not recognise.
 */
namespace BrariVo.UI.Common.Converters
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Media.Imaging;
	using ZalbeVo;

	public class ItemTypeToIconConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null and values of any other type skip the switch and get the file icon at the end.
			if (value is BrariVoItemType type)
			{
				switch (type)
				{
					// Archive and Other share the generic file icon.
					case BrariVoItemType.Archive:
						// Each conversion builds a new BitmapImage rather than reusing one.
						return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-File24.png"));
					case BrariVoItemType.Audio:
						return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-Music24.png"));
					case BrariVoItemType.Bookmark:
						return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-Bookmark24.png"));
					case BrariVoItemType.Image:
						return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-Image24.png"));
					case BrariVoItemType.Other:
						return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-File24.png"));
					case BrariVoItemType.Text:
						return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-Text24.png"));
					case BrariVoItemType.Video:
						return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-Video24.png"));
					// Enum values without a case also fall through to the file icon below.
					default:
						break;
				}
			}
			return new BitmapImage(new System.Uri("pack://application:,,,/BrariVo.UI;component/Resources/ItemType-File24.png"));
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

}

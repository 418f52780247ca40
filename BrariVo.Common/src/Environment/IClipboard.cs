/*
 * Clipboard contract: async calls set data or a drop's link and read data or an image, while
 * synchronous calls place an image, an image file or a drop's GIF and report success.
 */
using BrariVo.Common.Model;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVo.Common.Environment
{
	public interface IClipboard
	{
		Task<bool> SetClipboard(object data, bool commandMenu);

		Task<bool> SetDropLink(DropItem drop);

		Task<IDataObject> GetDataObject();

		Task<Image> GetImage();

		bool SetClipboardFromImagePath(string imagePath);

		bool SetClipboardFromImage(System.Drawing.Image image);

		bool SetClipboardFromGif(DropItem drop);
	}
}

/*
 * Captures the whole virtual screen, or a rectangle given in doubles, as a bitmap, optionally with
 * the cursor.
 */
using System.Drawing;
using System.Threading.Tasks;

namespace BrariVo.Common.Data
{
	public interface IScreenReader
	{
		Task<Bitmap> CopyVirtualScreen(bool includeCursor);

		Task<Bitmap> CopyFromScreenAsync(double x, double y, double width, double height, bool includeCursor);
	}
}

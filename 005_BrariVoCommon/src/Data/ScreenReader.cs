using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrariVo.Common.RecordingV2;

namespace BrariVo.Common.Data
{
	/// <summary>
	/// Copies screen pixels into a new bitmap on the thread pool. Coordinates are screen pixels,
	/// rounded to whole ones.
	/// </summary>
	public class ScreenReader : IScreenReader
	{
		public Task<Bitmap> CopyVirtualScreen(bool includeCursor)
		{
			var area = SystemInformation.VirtualScreen;
			return CopyFromScreenAsync(area.X, area.Y, area.Width, area.Height, includeCursor);
		}

		public Task<Bitmap> CopyFromScreenAsync(double x, double y, double width, double height, bool includeCursor)
		{
			return Task.Run(() =>
			{
				var bounds = new Rectangle((int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(width), (int)Math.Round(height));
				var bitmap = new Bitmap(bounds.Width, bounds.Height);
				using (var g = Graphics.FromImage(bitmap))
				{
					g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size, CopyPixelOperation.SourceCopy);
					if (includeCursor)
						MouseCursor.Draw(g, p => new Point(p.X - bounds.X, p.Y - bounds.Y));
				}
				return bitmap;
			});
		}
	}
}

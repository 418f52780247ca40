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
				using (var provider = new RegionProvider(bounds, includeCursor))
					return provider.Capture();
			});
		}
	}
}

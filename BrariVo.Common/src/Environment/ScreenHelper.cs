using System;
using System.Drawing;
using System.Windows;
using BrariVo.Common.Model;
using System.Windows.Media;
using System.Runtime.InteropServices;
using SWF = System.Windows.Forms;

namespace BrariVo.Common.Environment
{

	public class ScreenHelper
	{
		public enum DeviceCap
		{
			VERTRES = 10,
			DESKTOPVERTRES = 117,
			LOGPIXELSX = 88,
			LOGPIXELSY = 90,
		}

		[DllImport("gdi32.dll")]
		static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		public enum DpiType
		{
			Effective = 0,
			Angular = 1,
			Raw = 2,
		}

		[DllImport("User32.dll")]
		private static extern IntPtr MonitorFromPoint([In]System.Drawing.Point pt, [In]uint dwFlags);

		[DllImport("Shcore.dll")]
		private static extern IntPtr GetDpiForMonitor([In]IntPtr hmonitor, [In]DpiType dpiType, [Out]out uint dpiX, [Out]out uint dpiY);

		public ScreenInfo GetScreenInfo(Visual visual)
		{
			// The visual must already be shown in a window; otherwise there is no source and
			// reading Handle throws.
			var hwndSource = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(visual);
			return GetScreenInfo(hwndSource.Handle);
		}

		public void GetScalingFactor(out float dpiX, out float dpiY)
		{
			using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				IntPtr desktop = g.GetHdc();
				// 96 DPI is 100% scaling, so 144 gives 1.5.
				dpiX = (float)GetDeviceCaps(desktop, (int) DeviceCap.LOGPIXELSX) / 96f;
				dpiY = (float)GetDeviceCaps(desktop, (int) DeviceCap.LOGPIXELSY) / 96f;
				g.ReleaseHdc();
			}
		}

		public ScreenInfo GetScreenInfo(IntPtr windowHandle)
		{
			var screen    = SWF.Screen.FromHandle(windowHandle);
			// Each orientation step is a quarter turn: 0, 90, 180 or 270 degrees.
			var rotation  = (int) SWF.SystemInformation.ScreenOrientation * 90;
			uint dpiX, dpiY;
			GetDpi(screen, DpiType.Effective, out dpiX, out dpiY);

			// Per-monitor DPI divided by 96 gives the scale, e.g. 120 gives 1.25.
			return new ScreenInfo(screen, dpiX / 96f, dpiY / 96f, rotation);
		}

		public void GetDpi(SWF.Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
		{
			var WindowsVistaOS = new Version(6, 1, 0);
			// Versions up to 6.1.0 use the system-wide DPI instead of per-monitor DPI.
			if (System.Environment.OSVersion.Version <= WindowsVistaOS)
			{
				GetDefaultDpi(out dpiX, out dpiY);
				return;
			}
			// A point one pixel inside the top-left corner is used to select this screen's
			// monitor.
			var point = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
			// Flag 2 is MONITOR_DEFAULTTONEAREST, so a monitor handle is always returned.
			var monitorHandle = MonitorFromPoint(point, 2);
			try
			{ GetDpiForMonitor(monitorHandle, dpiType, out dpiX, out dpiY); }
			catch { GetDefaultDpi(out dpiX, out dpiY); }    // if stuff goes wrong, use the "default".
		}

		private void GetDefaultDpi(out uint dpiX, out uint dpiY)
		{
			using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				IntPtr desktop = g.GetHdc();
				dpiX = (uint) GetDeviceCaps(desktop, (int) DeviceCap.LOGPIXELSX);
				dpiY = (uint) GetDeviceCaps(desktop, (int) DeviceCap.LOGPIXELSY);
				g.ReleaseHdc();
			}
		}
	}
}

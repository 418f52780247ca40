using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Draws the current mouse cursor into a capture.
    /// </summary>
    static class MouseCursor
    {
        private const int CURSOR_SHOWING = 1;
        private const int DI_NORMAL = 3;

        /// <summary>
        /// Transform maps the screen position to the image; null keeps screen coordinates.
        /// </summary>
        public static void Draw(Graphics g, Func<Point, Point> transform = null)
        {
            var info = new CursorInfo { cbSize = Marshal.SizeOf(typeof(CursorInfo)) };
            if (!GetCursorInfo(ref info) || info.flags != CURSOR_SHOWING)
                return;

            var icon = CopyIcon(info.hCursor);
            if (icon == IntPtr.Zero)
                return;

            try
            {
                IconInfo iconInfo;
                if (!GetIconInfo(icon, out iconInfo))
                    return;

                var location = new Point(info.ptScreenPos.X - iconInfo.xHotspot, info.ptScreenPos.Y - iconInfo.yHotspot);
                if (transform != null)
                    location = transform(location);

                var hdc = g.GetHdc();
                try
                {
                    DrawIconEx(hdc, location.X, location.Y, icon, 0, 0, 0, IntPtr.Zero, DI_NORMAL);
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }

                DeleteObject(iconInfo.hbmColor);
                DeleteObject(iconInfo.hbmMask);
            }
            finally
            {
                DestroyIcon(icon);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorInfo(ref CursorInfo pci);

        [DllImport("user32.dll")]
        private static extern IntPtr CopyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        private static extern bool GetIconInfo(IntPtr hIcon, out IconInfo piconinfo);

        [DllImport("user32.dll")]
        private static extern bool DrawIconEx(IntPtr hdc, int x, int y, IntPtr hIcon, int cx, int cy, int step, IntPtr brush, int flags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}

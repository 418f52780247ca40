using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BrariVo.Common.Win32
{
    /// <summary>
    /// user32/gdi32 calls: the low-level mouse hook of GlobalMouseListener and the window lookups
    /// and placement the overlay, flyout and viewer use.
    /// </summary>
    public static class NativeMethods
    {
        public const int WH_MOUSE_LL = 14;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;

        private const uint GA_ROOT = 2;
        private const uint GW_HWNDPREV = 3;

        public delegate int HookProc(int nCode, int wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MouseLLHookStruct
        {
            public Point Point;
            public int MouseData;
            public int Flags;
            public int Time;
            public IntPtr ExtraInfo;
        }

        [Flags]
        public enum SetWindowPos_Cmd : uint
        {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOACTIVATE = 0x0010,
            SHOWWINDOW = 0x0040,
            ASYNCWINDOWPOS = 0x4000
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int UnhookWindowsHookEx(int idHook);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPos_Cmd uFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPhysicalPoint(Point point);

        public static IntPtr WindowFromPhysicalPoint(int x, int y)
        {
            return WindowFromPhysicalPoint(new Point { X = x, Y = y });
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int FormatMessage(int dwFlags, IntPtr lpSource, int dwMessageId, int dwLanguageId, string lpBuffer, int nSize, int arguments);

        /// <summary>
        /// The error of the last call declared with SetLastError, such as SetWindowPos.
        /// </summary>
        public static int GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }

        public static IntPtr GetParentRootWindow(IntPtr hWnd)
        {
            return GetAncestor(hWnd, GA_ROOT);
        }

        /// <summary>
        /// The window just above in z-order.
        /// </summary>
        public static IntPtr GetPrevWindow(IntPtr hWnd)
        {
            return GetWindow(hWnd, GW_HWNDPREV);
        }

        public static System.Drawing.Rectangle GetWindowRectangle(IntPtr hWnd)
        {
            RecordingV3.RECT rect;
            RecordingV2.User32.GetWindowRect(hWnd, out rect);
            return System.Drawing.Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public static string GetTitle(IntPtr hWnd)
        {
            var title = new StringBuilder(GetWindowTextLength(hWnd) + 1);
            GetWindowText(hWnd, title, title.Capacity);
            return title.ToString();
        }

        /// <summary>
        /// True for the desktop itself (the Program Manager and its wallpaper worker windows).
        /// </summary>
        public static bool IsProgramMonitor(IntPtr hWnd)
        {
            var className = new StringBuilder(256);
            GetClassName(hWnd, className, className.Capacity);
            return className.ToString() == "Progman" || className.ToString() == "WorkerW";
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hWnd, uint gaFlags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
    }
}

using System;
using System.Runtime.InteropServices;
using System.Windows;
using BrariVo.Common.Win32;

namespace BrariVo.UI.AppLogic.NotifyIconHelper
{
	/// <summary>
	/// Where the taskbar is, and how big a window is, in screen pixels.
	/// </summary>
	public static class WindowPositioning
	{
		public enum TaskBarAlignment
		{
			Left,
			Top,
			Right,
			Bottom
		}

		public struct TaskBarInfo
		{
			public Rect Position;
			public TaskBarAlignment Alignment;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct APPBARDATA
		{
			public int cbSize;
			public IntPtr hWnd;
			public uint uCallbackMessage;
			public uint uEdge;
			public RECT rc;
			public IntPtr lParam;
		}

		private const uint ABM_GETTASKBARPOS = 5;

		[DllImport("shell32.dll")]
		private static extern IntPtr SHAppBarMessage(uint message, ref APPBARDATA data);

		/// <summary>
		/// The taskbar's rectangle and the screen edge it sits on (ABE_LEFT, TOP, RIGHT, BOTTOM
		/// are 0 to 3, the order of TaskBarAlignment).
		/// </summary>
		public static TaskBarInfo GetTaskBarInfo()
		{
			var data = new APPBARDATA { cbSize = Marshal.SizeOf(typeof(APPBARDATA)) };
			SHAppBarMessage(ABM_GETTASKBARPOS, ref data);
			return new TaskBarInfo
			{
				Position = new Rect(data.rc.Left, data.rc.Top, data.rc.Right - data.rc.Left, data.rc.Bottom - data.rc.Top),
				Alignment = (TaskBarAlignment)data.uEdge
			};
		}

		public static Rect GetWindowSize(IntPtr hwnd)
		{
			var r = NativeMethods.GetWindowRectangle(hwnd);
			return new Rect(r.Left, r.Top, r.Width, r.Height);
		}
	}
}

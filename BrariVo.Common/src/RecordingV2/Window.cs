/*
 * Wraps a native window handle, which is checked when the object is created, and reads the
 * window's visibility, title and screen rectangle through user32 calls. Static members give the
 * desktop, taskbar and foreground windows and list top-level windows, with EnumerateVisible
 * narrowing that list to visible, titled windows whose styles match taskbar-style application
 * windows. Equality and hashing depend only on the handle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BrariVo.Common.RecordingV3;

namespace BrariVo.Common.RecordingV2
{
	public class Window
	{
		private const string DllName = "user32.dll";


		private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		[DllImport(DllName, EntryPoint = "IsWindow")]
		private static extern bool IsWindow(IntPtr hWnd);

		[DllImport(DllName, EntryPoint = "GetDesktopWindow")]
		private static extern IntPtr GetDesktopWindow();

		[DllImport(DllName, EntryPoint = "GetForegroundWindow")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport(DllName, EntryPoint = "EnumWindows")]
		private static extern bool EnumWindows(EnumWindowsProc proc, IntPtr lParam);

		[DllImport(DllName, EntryPoint = "GetWindowText")]
		private static extern int GetWindowText(IntPtr hWnd, [Out] StringBuilder lpString, int nMaxCount);

		[DllImport(DllName, EntryPoint = "GetWindow")]
		private static extern IntPtr GetWindow(IntPtr hWnd, GetWindowEnum uCmd);

		[DllImport(DllName, EntryPoint = "GetWindowTextLength")]
		private static extern int GetWindowTextLength(IntPtr hWnd);

		[DllImport(DllName, EntryPoint = "IsWindowVisible")]
		private static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("dwmapi.dll")]
		private static extern int DwmGetWindowAttribute(IntPtr Window, int Attribute, out bool Value, int Size);

		public static Window DesktopWindow { get; } = new Window(GetDesktopWindow());

		/// <summary>
		/// If FindWindow finds no such window, it returns a zero handle, and the constructor's
		/// check then throws during the class's static initialization.
		/// </summary>
		public static Window Taskbar { get; } = new Window(User32.FindWindow("Shell_TrayWnd", null));

		public Window(IntPtr Handle)
		{
			// The handle is only checked here; the properties call user32 later without checking
			// it again.
			if (!IsWindow(Handle))
				throw new ArgumentException("Not a Window.", nameof(Handle));

			this.Handle = Handle;
		}

		public bool IsVisible
		{
			get
			{
				return IsWindowVisible(Handle);
			}
		}

		public IntPtr Handle { get; }

		public string Title
		{
			get
			{
				// One extra slot is added for the terminating null character. For example, a
				// 5-character title gives a capacity of 6, and GetWindowText copies at most 5
				// characters.
				var sb = new StringBuilder(GetWindowTextLength(Handle) + 1);

				GetWindowText(Handle, sb, sb.Capacity);

				return sb.ToString();
			}
		}

		public Rectangle Rectangle
		{
			get
			{
				// Width and height come from the edges; for example, Left 10 and Right 110 give a
				// width of 100. If the call fails, Rectangle.Empty is returned.
				if (User32.GetWindowRect(Handle, out RECT R))
					return new Rectangle(R.Left, R.Top, R.Right - R.Left, R.Bottom - R.Top);
				else
					return Rectangle.Empty;

			}
		}

		public static Window ForegroundWindow => new Window(GetForegroundWindow());

		public static IEnumerable<Window> Enumerate()
		{
			var list = new List<Window>();

			// Returning true keeps the enumeration going, so the list collects every top-level
			// handle.
			EnumWindows((hWnd, lParam) =>
			{
				var W = new Window(hWnd);
				list.Add(W);
				return true;
			}, IntPtr.Zero);

			return list;
		}

		public static IEnumerable<Window> EnumerateVisible()
		{
			bool DWM;
			// Only windows that are visible and have a non-blank title reach the style checks.
			foreach (var window in Enumerate().Where(W => W.IsVisible && !string.IsNullOrWhiteSpace(W.Title)))
			{
				IntPtr handle = window.Handle;

				// Window is visible and has a title
				if (User32.GetWindowLong(handle, GetWindowLongValue.ExStyle).HasFlag(WindowStyles.AppWindow) //Refer: http://www.codeproject.com/Articles/14588/Extended-FindWindow -- Look for APPWINDOW style
					||
					(GetWindow(handle, GetWindowEnum.Owner) == IntPtr.Zero//Check if it has an ownerwindow  
					 && !User32.GetWindowLong(handle, GetWindowLongValue.ExStyle).HasFlag(WindowStyles.ToolWindow) //It is not a Toolwindow -- ToolWindow STyles have their own area in the TaskBar.
					 && !User32.GetWindowLong(handle, GetWindowLongValue.Style).HasFlag(WindowStyles.Child) // A Child Window can never have a TaskBar
					)
					)
				{
					// Reached by windows with the AppWindow extended style, or by windows that are
					// unowned, not tool windows and not child windows. A window is yielded only
					// when this DWM attribute query returns false; the call's return code is not
					// checked.
					DwmGetWindowAttribute(handle, 14, out DWM, Marshal.SizeOf(typeof(bool)));

					if (!DWM)
					{
						yield return window;
					}
				}
			}
		}

		public override string ToString()
		{
			return Title;
		}

		public override bool Equals(object obj)
		{
			// Two wrappers are equal whenever they hold the same handle, even if they are separate
			// objects.
			return obj is Window W && W.Handle == Handle;
		}

		public override int GetHashCode()
		{
			return Handle.GetHashCode();
		}

		public static bool operator ==(Window W1, Window W2)
		{
			var H1 = W1?.Handle;
			var H2 = W2?.Handle;


			// Two null operands compare equal, a single null operand compares unequal, and
			// otherwise the handles decide.
			if (H1.HasValue != H2.HasValue)
				return false;
			else if (!H1.HasValue)
				return true;
			else
				return H1.GetValueOrDefault() == H2.GetValueOrDefault();
		}

		public static bool operator !=(Window W1, Window W2)
		{
			return !(W1 == W2);
		}
	}
}

using System;

namespace BrariVo.Common.Communication
{
	/// <summary>
	/// Window styles that can be applied to WPF windows
	/// </summary>
	[Flags]
	public enum ExtendedWindowStyleFlags
	{
		/// <summary>
		/// Values are Win32 extended window style bits, combined with bitwise OR.
		/// </summary>
		WS_EX_DLGMODALFRAME = 0x00000001,
		WS_EX_NOPARENTNOTIFY = 0x00000004,
		WS_EX_TOPMOST = 0x00000008,
		WS_EX_ACCEPTFILES = 0x00000010,
		WS_EX_TRANSPARENT = 0x00000020,
		WS_EX_MDICHILD = 0x00000040,
		WS_EX_TOOLWINDOW = 0x00000080,
		WS_EX_WINDOWEDGE = 0x00000100,
		WS_EX_CLIENTEDGE = 0x00000200,
		WS_EX_CONTEXTHELP = 0x00000400,

		WS_EX_RIGHT = 0x00001000,
		/// <summary>
		/// Zero values such as LEFT, LTRREADING and RIGHTSCROLLBAR are defaults; testing for them
		/// with HasFlag is always true.
		/// </summary>
		WS_EX_LEFT = 0x00000000,
		WS_EX_RTLREADING = 0x00002000,
		WS_EX_LTRREADING = 0x00000000,
		WS_EX_LEFTSCROLLBAR = 0x00004000,
		WS_EX_RIGHTSCROLLBAR = 0x00000000,

		WS_EX_CONTROLPARENT = 0x00010000,
		WS_EX_STATICEDGE = 0x00020000,
		WS_EX_APPWINDOW = 0x00040000,

		WS_EX_LAYERED = 0x00080000,

		/// <summary>
		/// Mirroring bits control right-to-left layout of the window and its children.
		/// </summary>
		WS_EX_NOINHERITLAYOUT = 0x00100000, // Disable inheritence of mirroring by children
		WS_EX_LAYOUTRTL = 0x00400000, // Right to left mirroring

		WS_EX_COMPOSITED = 0x02000000,

		WS_EX_NOACTIVATE = 0x08000000
	}
}

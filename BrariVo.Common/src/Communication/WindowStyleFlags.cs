/*
 * Win32 window style bits as unsigned flags, combined with bitwise OR.
 */
using System;

namespace BrariVo.Common.Communication
{
	/// <summary>
	/// Window styles that can be applied to WPF windows
	/// </summary>
	[Flags]
	public enum WindowStyleFlags : uint
	{
		WS_OVERLAPPED = 0x00000000u,

		WS_POPUP = 0x80000000u,
		WS_CHILD = 0x40000000u,
		WS_MINIMIZE = 0x20000000u,
		WS_VISIBLE = 0x10000000u,
		WS_DISABLED = 0x08000000u,
		WS_CLIPSIBLINGS = 0x04000000u,
		WS_CLIPCHILDREN = 0x02000000u,
		WS_MAXIMIZE = 0x01000000u,
		WS_BORDER = 0x00800000u,
		WS_DLGFRAME = 0x00400000u,
		WS_VSCROLL = 0x00200000u,
		WS_HSCROLL = 0x00100000u,
		WS_SYSMENU = 0x00080000u,
		WS_THICKFRAME = 0x00040000u,
		WS_GROUP = 0x00020000u,
		WS_TABSTOP = 0x00010000u,

		/// <summary>
		/// WS_MINIMIZEBOX shares the value of WS_GROUP and WS_MAXIMIZEBOX that of WS_TABSTOP, so a
		/// combined value cannot tell these pairs apart.
		/// </summary>
		WS_MINIMIZEBOX = 0x00020000u,
		WS_MAXIMIZEBOX = 0x00010000u
	}
}

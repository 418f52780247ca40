/*
 * Sequential layout of the Win32 RECT, storing edges rather than size: width is Right minus Left,
 * height is Bottom minus Top.
 */
using System.Runtime.InteropServices;

namespace BrariVo.Common.RecordingV3
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}

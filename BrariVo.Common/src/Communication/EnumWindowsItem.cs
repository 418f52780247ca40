using System;

namespace BrariVo.Common.Communication
{
    /// <summary>
    /// One window found by EnumWindows.
    /// </summary>
    public class EnumWindowsItem
    {
        public EnumWindowsItem(IntPtr hWnd)
        {
            Handle = hWnd;
        }

        public IntPtr Handle { get; private set; }
    }
}

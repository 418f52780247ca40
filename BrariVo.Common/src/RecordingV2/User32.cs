/*
 * P/Invoke bindings to user32.dll for finding a window by class name or title, reading its style
 * values, and getting its rectangle.
 */
using System;

using System.Runtime.InteropServices;
using BrariVo.Common.RecordingV3;

namespace BrariVo.Common.RecordingV2
{
    static class User32
    {
        const string DllName = "user32.dll";
        
        [DllImport(DllName, EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// nIndex picks Style or ExStyle; the result comes back typed as WindowStyles.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetWindowLong")]
        public static extern WindowStyles GetWindowLong(IntPtr hWnd, GetWindowLongValue nIndex);

        /// <summary>
        /// Fills rect with the window bounds in screen coordinates; a false return means the call
        /// failed and rect should not be used.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetWindowRect")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
    }
}

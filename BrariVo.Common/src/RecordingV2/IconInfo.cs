/*
 * Sequential layout mirroring Win32 ICONINFO: an icon flag, the cursor hotspot, and mask and color
 * bitmap handles.
 */
using System;
using System.Runtime.InteropServices;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// The IconInfo structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct IconInfo
    {
        /// <summary>
        /// A C# bool field marshals as a 4-byte Win32 BOOL by default, matching the native field
        /// size.
        /// </summary>
        public bool fIcon;

        public Int32 xHotspot;

        public Int32 yHotspot;

        public IntPtr hbmMask;

        public IntPtr hbmColor;
    }
}

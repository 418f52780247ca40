using System;

using System.Runtime.InteropServices;
using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// The CursorInfo structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CursorInfo
    {
        /// <summary>
        /// The size, in bytes, of the structure.  This member must be set to sizeof(CURSORINFO).
        /// </summary>
        public Int32 cbSize;                
        
        /// <summary>
        /// The cursor state.
        /// </summary>
        public Int32 flags;                
        
        /// <summary>
        /// A handle to the cursor.
        /// </summary>
        public IntPtr hCursor;   
             
        /// <summary>
        /// A POINT structure that receives the screen coordinates of the cursor.
        /// </summary>
        public Point ptScreenPos;             
    }
}

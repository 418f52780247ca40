using System.Runtime.InteropServices;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// A simple struct to hold image data, in BGRA format.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PixelData
    {
        /// <summary>
        /// The field order gives the BGRA byte order in memory, so it must stay as it is.
        /// </summary>
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;
    }
}

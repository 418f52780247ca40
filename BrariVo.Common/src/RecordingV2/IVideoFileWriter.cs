using System;

using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Frames are written one at a time; disposing the writer finishes the file.
    /// </summary>
    public interface IVideoFileWriter : IDisposable
    {
        /// <summary>
        /// Write a single frame to the file
        /// </summary>
        /// <param name="Image">The image</param>
        void WriteFrame(Bitmap Image);
    }
}

using System;
using System.Linq;

using System.Drawing;
using System.Windows;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Provides images from some screen content source. This class can be inherited to implement different image sources.
    /// This class is the basic implementation of an image provider, and provides facilities for capturing an image and retrieving the dimensions of the source.
    /// </summary>
    public interface IImageProvider : IDisposable
    {
        /// <summary>
        /// A callback that retrieves a single image from the content source. One should not assume their exist other calls to this function 
        /// and as such use the same data  to retrieve multiple images as the images might not be produced in the same order as they are needed.
        /// </summary>
        /// <returns>A structure containing image data.</returns>
        Bitmap Capture();

        /// <summary>
        /// The height of the image that is produced by the capture stream.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// The width of the image produced by the capture stream.
        /// </summary>
        int Width { get; }
    }

}

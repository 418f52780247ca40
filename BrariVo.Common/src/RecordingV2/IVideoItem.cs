using System;
using System.ComponentModel;
using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// The base interface for a video content source.
    /// </summary>
    public interface IVideoItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The visible name of the content source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Retrieves an image provider that captures the contents of said source.
        /// </summary>
        IImageProvider GetImageProvider(bool IncludeCursor, out Func<Point, Point> Transform);
    }
}

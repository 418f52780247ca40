/*
 * Video writer factory: reports the file extension and creates a writer for a file name, frame
 * rate, quality and image source.
 */
namespace BrariVo.Common.RecordingV2
{
    public interface IVideoWriterItem
    {
        string Extension { get; }
        IVideoFileWriter GetVideoFileWriter(string FileName, int FrameRate, int VideoQuality, IImageProvider ImageProvider);
    }
}

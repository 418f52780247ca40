/*
 * Video writer kinds; FFMpeg is the only member, so it is also the default.
 */
namespace BrariVo.Common.RecordingV2
{
    public enum VideoWriterKind
    {
        FFMpeg
    }
}

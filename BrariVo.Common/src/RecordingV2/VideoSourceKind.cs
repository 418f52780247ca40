/*
 * Kinds of video source: a window, a whole screen or a region.
 */
namespace BrariVo.Common.RecordingV2
{
    public enum VideoSourceKind
    {
        Window,
        Screen,
        Region
    }
}

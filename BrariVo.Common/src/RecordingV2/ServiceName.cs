/*
 * Names of capture actions: screenshots of several kinds, recording and pause.
 */
namespace BrariVo.Common.RecordingV2
{
    public enum ServiceName
    {
        ScreenShot,
        Recording,
        Pause,
        DesktopScreenShot,
        ActiveScreenShot
    }
}

/*
 * Recorder states; Recording is 0, so an unset value reads as Recording.
 */
namespace BrariVo.Common.RecordingV2
{
    public enum RecorderState
    {
        Recording,
        Paused,
        NotRecording
    }
}

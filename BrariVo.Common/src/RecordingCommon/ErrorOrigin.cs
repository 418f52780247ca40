/*
 * Recording stages where an error can arise, numbered from 0; the verb aliases and PipMode reuse
 * the values of the first five names.
 */
namespace BrariVo.Common.RecordingCommon
{
    public enum ErrorOrigin
    {
        Starting,
        Pausing,
        Finishing,
        Cancelling,
        InnerRecording,
        Start = Starting,
        Pause = Pausing,
        Finish = Finishing,
        Cancel = Cancelling,
        PipMode = InnerRecording
    }
}

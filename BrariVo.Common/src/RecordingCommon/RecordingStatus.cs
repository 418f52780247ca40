namespace BrariVo.Common.RecordingCommon
{
    /// <summary>
    /// Members carry implicit values in declaration order, so inserting one shifts every later
    /// value.
    /// </summary>
    public enum RecordingStatus
    {
        /// <summary>
        /// Recorder has been initialized and is ready for recording
        /// </summary>
        Ready,

        /// <summary>
        /// Recorder is currently recording
        /// </summary>
        Recording,

        /// <summary>
        /// Recorder is currently paused
        /// </summary>
        Paused,

        /// <summary>
        /// The recorder has encountered a unrecoverable error. Any data recorded before the error should be intact,
        /// however the recording must stop.
        /// </summary>
        ErrorOcurred,

        /// <summary>
        /// The recording is stopped and the file has been finalized.
        /// </summary>
        Stopped
    }
}

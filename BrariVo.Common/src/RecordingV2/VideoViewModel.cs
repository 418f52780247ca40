namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// The chosen video source and writer of a recording. Init picks the writer; FFmpeg is the
    /// only kind.
    /// </summary>
    class VideoViewModel : RecordingCommon.NotifyPropertyChanged
    {
        public IVideoItem SelectedVideoSource { get; set; }

        public IVideoWriterItem SelectedVideoWriter { get; private set; }

        public void Init()
        {
            SelectedVideoWriter = new FFMpegItem();
        }
    }
}

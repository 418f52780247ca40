using System;
using System.Drawing;

namespace BrariVo.Common.RecordingCommon
{
    /// <summary>
    /// The recorder calls back into its owner for errors and audio state.
    /// </summary>
    public interface IRecorderOwner
    {
        void NotifyAndHandleException(Exception exception, ErrorOrigin origin);
        bool IsAudioReady { get; set; }
        float AudioVolume { get; set; }
    }

    /// <summary>
    /// This is a façade that provides a common interface for both V1 (Avi) and V3 recorders.
    /// </summary>
    public interface IRecorder
    {
        /// <summary>
        /// Reports elapsed recording time.
        /// </summary>
        event EventHandler<EventArgs<TimeSpan>> ProgressChanged;

        string ScreenName { get; set; }

        string OutputPath { get; set; }
        string FileName { get; set; }
        string VideoExtension { get; set; }

        string AudioExtension { get; set; }

        /// <summary>
        /// Will record only the specified rectangle region of the screen, relative to the top-left of the screen.
        /// Fullscreen must be false.
        /// </summary>
        Rectangle SelectedRegion { get; set; }

        /// <summary>
        /// Will record the entire screen.
        /// Fullscreen and region must be false.
        /// </summary>
        bool Fullscreen { get; set; }

        /// <summary>
        /// Record as a GIF. Quality must be set to 0.
        /// </summary>
        bool IsGif { get; set; }

        /// <summary>
        /// Specify a frame rate. Max 30.
        /// </summary>
        uint FPS { get; set; }

        /// <summary>
        /// The recording quality, from 0 to 100
        /// </summary>
        uint Quality { get; set; }

        /// <summary>
        /// Whether or not to record audio from the selected source.
        /// </summary>
        bool IncludeAudio { get; set; }

        /// <summary>
        /// The audio source to record on.
        /// </summary>
        Data.AudioSource AudioSource { get; set; }

        /// <summary>
        /// If specified, the cursor image will be recorded into the video.
        /// </summary>
        bool CaptureMouse { get; set; }

        /// <summary>
        /// V3 Only.
        /// Whether or not to attempt to use hardware acceleration. Experimental.
        /// </summary>
        bool UseHardwareAcceleration { get; set; }

        /// <summary>
        /// V3 Only.
        /// Whether or not to generate a log of low-level events. Used for diagnostics.
        /// </summary>
        bool EnableLog { get; set; }
        /// <summary>
        /// V3 Only.
        /// The file where to log debug information. Only used when EnableLog is true.
        /// </summary>
        string LogFile { get; set; }

        /// <summary>
        /// This property is for internal use by the recorder. Do not set this manually.
        /// </summary>
        RecordingStatus Status { get; set; }

        /// <summary>
        /// The current recording progress. Do not access until Init() has been called.
        /// </summary>
        TimeSpan TimeSpan { get; }
        /// <summary>
        /// Prepare the recorder for operation. No thumbnails can be accesed until this is called.
        /// </summary>
        void Init();
        /// <summary>
        /// Start recording. The recorder must be initialized first by calling Init().
        /// </summary>
        void Start();
        /// <summary>
        /// Pause the recording. Does not dispose the resources.
        /// </summary>
        void Pause();
        /// <summary>
        /// Resume recording. The recorder must be paused first be calling Pause().
        /// </summary>
        void Resume();
        /// <summary>
        /// Stop recording and dispose all resources.
        /// </summary>
        void Dispose();
    }
}

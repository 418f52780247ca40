using System;
using System.Collections.Generic;

namespace BrariVo.Common.RecordingV2.MediaInfo
{
    /// <summary>
    /// One stream's fields as read from "key=value" probe output. Fields marked Video or Audio
    /// apply only to that stream type. Ratios such as frame rate and time base are kept as the raw
    /// strings.
    /// </summary>
    public class FFmpegStreamInfo
    {
        /// <summary>
        /// Stream Index ( Get by "index=" )
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Codec Name ( Get by "codec_name=" )
        /// </summary>
        public string CodecName { get; set; }

        /// <summary>
        /// Codec Name Long ( Get inside "()" in first Stream-Line )
        /// </summary>
        public string CodecNameLong { get; set; }

        /// <summary>
        /// Codec Type ( Get by "codec_type=" )
        /// </summary>
        public string CodecType { get; set; }

        /// <summary>
        /// Codec Time Base ( Get by "codec_time_base=" )
        /// </summary>
        public string CodecTimeBase { get; set; }

        /// <summary>
        /// Codec Tag String ( Get by "code_tag_string=" )
        /// </summary>
        public string CodecTagString { get; set; }

        /// <summary>
        /// Codec Tag ( Get by "codec_tag=" )
        /// </summary>
        public string CodecTag { get; set; }

        /// <summary>
        /// Video: Width ( Get by "width=" )
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Video: Height ( Get by "height=" )
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Video: Sample Aspect Ratio ( Get by "sample_aspect_ratio=" )
        /// </summary>
        public string SampleAspectRatio { get; set; }

        /// <summary>
        /// Video: Display Aspect Ratio( Get by "display_aspect_ratio=" )
        /// </summary>
        public string DisplayAspectRation { get; set; }

        /// <summary>
        /// Video: Pixel Format( Get by RegExp "pix_fmt=(\w*?)," )
        /// </summary>
        public string PixelFormat { get; set; }

        /// <summary>
        /// Video: Frame Rate( Get by "r_frame_rate=" )
        /// </summary>
        public string FrameRate { get; set; }

        /// <summary>
        /// Video: Frame Count ( Get by "nb_frames=" )
        /// </summary>
        public long FrameCount { get; set; }

        /// <summary>
        /// Audio: Sample Rate( Get by "sample_rate=" )
        /// </summary>
        public string SampleRate { get; set; }

        /// <summary>
        /// Audio: Channels ( Get by "channels=" )
        /// </summary>
        public int Channels { get; set; }

        /// <summary>
        /// Audio: Channels Layout ( Get by "channel_layout=" )
        /// </summary>
        public string ChannelLayout { get; set; }

        /// <summary>
        /// Start Time ( Get by "start_time=" )
        /// </summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// Duration ( Get by "duration=" )
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Other Values not in that struct defined.
        /// </summary>
        public List<KeyValuePair<string, string>> OtherValues { get; set; }

        /// <summary>
        /// Create new stream info.
        /// </summary>
        public FFmpegStreamInfo()
        {
            // OtherValues starts as an empty list, never null, so keys with no matching property
            // can be added without a null check. A list of pairs, unlike a dictionary, keeps
            // duplicate keys and their order.
            OtherValues = new List<KeyValuePair<string, string>>();
        }
    }
}

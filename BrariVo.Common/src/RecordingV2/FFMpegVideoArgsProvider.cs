/*
 * Callback that builds the FFmpeg video argument string for a given video quality value.
 */
using System;

namespace BrariVo.Common.RecordingV2
{
    public delegate String FFMpegVideoArgsProvider(int VideoQuality);
}

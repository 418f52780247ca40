using BrariVo.Common.Data;
using System;
using System.Collections.Generic;
using CSCore.CoreAudioAPI;
using System.Linq.Expressions;
using BrariVo.Common.V2;
using CSCore.SoundIn;
using CSCore.Streams;
using CSCore;
using NLog;
using CSCore.Codecs.WAV;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Lifecycle mirrors the recorder: initialize a source, then Start, Pause or Resume, and Stop.
    /// </summary>
    interface IAudioRecorder
    {
        string OutputFile { get; set; }

        List<AudioSource> AudioSources { get; }

        event EventHandler<EventArgs<bool>> AudioReadyChanged;
        event EventHandler<EventArgs<float>> DeviceVolumeChanged;

        /// <summary>
        /// Errors arrive as an event rather than being thrown from the calls.
        /// </summary>
        event Action<Exception> ErrorOccured;

        void FetchAudioSources();
        void InitializeAudioSource(AudioSource source);
        void Start();
        void Pause();
        void Resume();
        void Stop();

        void Dispose();
    }
}

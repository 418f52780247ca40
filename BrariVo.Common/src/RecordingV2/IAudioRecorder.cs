/*
 * Audio recording contract: fetch the available sources, initialize one, then start, pause, resume
 * and stop writing to OutputFile, with events for readiness, device volume and errors.
 */
using BrariVo.Common.Data;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using NLog;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Declared with no access modifier, so the interface is internal to this assembly.
    /// </summary>
    interface IAudioRecorder
    {
        string OutputFile { get; set; }

        List<AudioSource> AudioSources { get; }

        event EventHandler<EventArgs<bool>> AudioReadyChanged;
        event EventHandler<EventArgs<float>> DeviceVolumeChanged;

        /// <summary>
        /// A plain Action rather than an EventHandler, so handlers receive only the exception and
        /// no sender.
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

/*
 * Minimal disposable recorder with Start, Stop and an error event that passes only the exception.
 */
using System;

namespace BrariVo.Common.RecordingV2
{
    public interface IRecorder : IDisposable
    {
        void Start();

        void Stop();

        event Action<Exception> ErrorOccured;
    }
}

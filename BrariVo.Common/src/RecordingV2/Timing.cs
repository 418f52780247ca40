using System;
using System.Diagnostics;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Recording clock: paused time does not count.
    /// </summary>
    class Timing
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public void Start() => _stopwatch.Start();

        public void Pause() => _stopwatch.Stop();

        public void Stop() => _stopwatch.Stop();
    }
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using BrariVo.Common.RecordingV2;
using Xunit;

namespace BrariVo.Tests.Common
{
    /// <summary>
    /// RecordingV2's Recorder, made as RecordingViewModel.Start makes it (it is internal, so it is
    /// made through reflection), with an image provider slower than the frame rate: the writer still
    /// gets the frames of the time recorded, and none while paused.
    /// </summary>
    public class RecorderFrameCountTests
    {
        const int Fps = 20;

        class SlowProvider : IImageProvider
        {
            public Bitmap Capture()
            {
                Thread.Sleep(120);
                return new Bitmap(Width, Height);
            }

            public int Height => 2;

            public int Width => 2;

            public void Dispose() { }
        }

        class CountingWriter : IVideoFileWriter
        {
            public int Frames;

            public void WriteFrame(Bitmap image) => Interlocked.Increment(ref Frames);

            public void Dispose() { }
        }

        [Fact]
        public void SlowCaptures_GiveTheFramesOfTheTimeRecorded_AndNoneWhilePaused()
        {
            var writer = new CountingWriter();
            var type = typeof(IRecorder).Assembly.GetType("BrariVo.Common.RecordingV2.Recorder");
            var recorder = (IRecorder)Activator.CreateInstance(type, writer, new SlowProvider(), Fps);
            var recorded = new Stopwatch();

            recorded.Start(); recorder.Start();
            Thread.Sleep(1000);
            recorder.Stop(); recorded.Stop();
            Thread.Sleep(300); // the capture under way when paused ends
            int atPause = writer.Frames;
            Thread.Sleep(500);
            Assert.Equal(atPause, writer.Frames);

            recorded.Start(); recorder.Start();
            Thread.Sleep(500);
            recorder.Stop(); recorded.Stop();
            recorder.Dispose();

            // 1.5 s at 20 FPS: 30 frames (the frame under way when stopped is the one more allowed).
            long expected = recorded.ElapsedMilliseconds * Fps / 1000;
            Assert.InRange(writer.Frames, expected, expected + 2);
        }
    }
}

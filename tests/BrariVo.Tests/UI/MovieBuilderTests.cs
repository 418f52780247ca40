using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrariVo.Common;
using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Tests.Common;
using BrariVo.UI.ViewModels;
using Xunit;

namespace BrariVo.Tests.UI
{
    /// <summary>
    /// MovieBuilder as ScreenRecordingViewModel uses it, on a 1-second video stream and audio
    /// stream made here with ffmpeg (as the recorder leaves them: .m4v and .wav).
    /// </summary>
    public class MovieBuilderTests : IDisposable
    {
        readonly TempFolder _dir = new TempFolder("brarivo-movie-");
        readonly string _video;
        readonly string _audio;
        readonly MovieBuilder _builder = new MovieBuilder(new VSLogger(), new FileNameGenerator());

        public MovieBuilderTests()
        {
            _video = Path.Combine(_dir.Path, "stream.m4v");
            _audio = Path.Combine(_dir.Path, "stream.wav");
            Run("ffmpeg", $"-y -f lavfi -i testsrc=size=101x57:rate=10 -t 1 -c:v mpeg4 \"{_video}\"");
            Run("ffmpeg", $"-y -f lavfi -i sine=frequency=440:duration=1 \"{_audio}\"");
        }

        public void Dispose() => _dir.Dispose();

        static string Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(info))
            {
                var error = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, error.Result);
                return output;
            }
        }

        static string Streams(string file) =>
            Run("ffprobe", $"-v error -show_entries stream=codec_type,codec_name,width,height -of csv=p=0 \"{file}\"").Replace("\r", "").Trim();

        [Fact]
        public async Task ToMp4_MuxesVideoAndAudio_IntoH264AndAac_OfEvenSize_NamedAsADrop()
        {
            var output = await _builder.ToMp4(_video, _audio, 0, 96, 101, 57, true, new CancellationTokenSource());

            Assert.Equal(_dir.Path, Path.GetDirectoryName(output));
            Assert.StartsWith("Screen Recording ", Path.GetFileName(output));
            Assert.EndsWith(".mp4", output);
            var streams = Streams(output).Split('\n');
            Assert.Contains("h264,video,100,56", streams);
            Assert.Contains("aac,audio", streams);
        }

        [Fact]
        public async Task ToGif_HighQuality_UsesAPaletteAndReportsProgressToTheEnd()
        {
            int last = -1;
            var progress = new SyncProgress(v => last = v);
            var item = new DropItemInProgress { CancelToken = new CancellationTokenSource() };

            var output = await _builder.ToGif(true, _video, "Screen Recording", 5, 50, 28, item, progress, 0, 96, false);

            Assert.EndsWith(".gif", output);
            Assert.Equal("gif,video,50,28", Streams(output));
            Assert.True(File.Exists(_builder.PalettePath));
            Assert.Equal(100, last);
        }

        [Fact]
        public async Task CancelledOrFailedWork_GivesAnEmptyPath()
        {
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            Assert.Equal(string.Empty, await _builder.ToMp4(_video, null, 0, 96, 100, 56, false, cancelled));

            var missing = Path.Combine(_dir.Path, "missing.m4v");
            Assert.Equal(string.Empty, await _builder.ToGif(false, missing, "Screen Recording", 5, 50, 28, null, null, 0, 96, false));
            Assert.Empty(Directory.GetFiles(_dir.Path, "*.gif"));
        }

        [Fact]
        public async Task SetDropFileName_MovesTheRecordingToItsDropName()
        {
            var output = await _builder.SetDropFileName(_video);

            Assert.False(File.Exists(_video));
            Assert.True(File.Exists(output));
            Assert.StartsWith("Screen Recording ", Path.GetFileName(output));
            Assert.EndsWith(".m4v", output);
        }

        /// <summary>
        /// Reports on the calling thread, so the last value is known when the await returns.
        /// </summary>
        class SyncProgress : IProgress<int>
        {
            readonly Action<int> _report;
            public SyncProgress(Action<int> report) => _report = report;
            public void Report(int value) => _report(value);
        }
    }
}

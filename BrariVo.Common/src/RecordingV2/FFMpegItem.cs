using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// H.264 through FFmpeg: ffmpeg.exe beside the program, or ffmpeg on the PATH.
    /// </summary>
    class FFMpegItem : IVideoWriterItem
    {
        /// <summary>
        /// Quality 0..100 maps to x264's CRF 51..0 (100 gives 0, 70 gives 15).
        /// </summary>
        public static FFMpegVideoArgsProvider ArgsProvider = quality =>
            $"-vcodec libx264 -preset ultrafast -crf {(100 - quality) * 51 / 100} -pix_fmt yuv420p";

        public string Extension => ".mp4";

        public IVideoFileWriter GetVideoFileWriter(string FileName, int FrameRate, int VideoQuality, IImageProvider ImageProvider)
        {
            return new FFMpegWriter(FileName, FrameRate, ArgsProvider(VideoQuality), ImageProvider.Width, ImageProvider.Height);
        }

        /// <summary>
        /// Sends each frame as raw BGRA pixels to FFmpeg's standard input.
        /// </summary>
        class FFMpegWriter : IVideoFileWriter
        {
            private readonly Process _process;
            private readonly Stream _input;
            private readonly int _width;
            private readonly int _height;

            public FFMpegWriter(string fileName, int frameRate, string videoArgs, int width, int height)
            {
                _width = width;
                _height = height;
                var local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
                var info = new ProcessStartInfo(File.Exists(local) ? local : "ffmpeg",
                    $"-hide_banner -loglevel error -y -f rawvideo -pix_fmt bgra -s {width}x{height} -r {frameRate} -i - {videoArgs} \"{fileName}\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true
                };
                _process = Process.Start(info);
                _input = _process.StandardInput.BaseStream;
            }

            public void WriteFrame(Bitmap Image)
            {
                var data = Image.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    var row = new byte[_width * 4];
                    for (int y = 0; y < _height; y++)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                        _input.Write(row, 0, row.Length);
                    }
                }
                finally
                {
                    Image.UnlockBits(data);
                }
            }

            public void Dispose()
            {
                _input.Close();
                _process.WaitForExit();
                _process.Dispose();
            }
        }
    }
}

namespace BrariVo.UI.ViewModels
{
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Threading.Tasks;
	using BrariVo.Common;
	using BrariVo.Common.Environment;
	using BrariVo.Common.Model;

	/// <summary>
	/// Turns the recorder's raw streams into the file that is uploaded: an MP4 (video plus the
	/// optional audio stream) or a GIF, with FFmpeg. FFmpeg is ffmpeg.exe beside the program, or
	/// ffmpeg on the PATH. Every method returns the output path, or an empty string when the work
	/// was cancelled or FFmpeg failed.
	/// </summary>
	public class MovieBuilder
	{
		private static readonly Regex DurationRegex = new Regex(@"Duration: (\d+:\d+:\d+\.\d+)");
		private static readonly Regex TimeRegex = new Regex(@"time=(\d+:\d+:\d+\.\d+)");

		private readonly ILogger _logger;
		private readonly IFileNameGenerator _fileNames;

		public MovieBuilder(ILogger logger, IFileNameGenerator fileNames)
		{
			_logger = logger;
			_fileNames = fileNames;
		}

		/// <summary>
		/// The palette image of the last high-quality GIF; the caller deletes it.
		/// </summary>
		public string PalettePath { get; private set; }

		private static string FFmpegPath
		{
			get
			{
				var local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
				return File.Exists(local) ? local : "ffmpeg";
			}
		}

		/// <summary>
		/// Gives a finished recording its drop name, in the same folder and with the same extension.
		/// </summary>
		public Task<string> SetDropFileName(string videoFile)
		{
			return Task.Run(() =>
			{
				var output = GetOutputPath(videoFile, "Screen Recording", Path.GetExtension(videoFile));
				File.Move(videoFile, output);
				return output;
			});
		}

		/// <summary>
		/// Encodes the video stream (and the audio stream, when given) to H.264/AAC MP4 of the
		/// recorded size rounded down to even numbers. The streams are already upright and in screen
		/// pixels, so orientation and dpiX change nothing here. forceAudioSync stretches or pads the
		/// audio to the video's timestamps.
		/// </summary>
		public async Task<string> ToMp4(string videoFile, string audioFile, int orientation, double dpiX, int width, int height,
			bool forceAudioSync, CancellationTokenSource cancel)
		{
			var output = GetOutputPath(videoFile, "Screen Recording", ".mp4");
			var args = $"-y -i \"{videoFile}\"";
			if (!string.IsNullOrEmpty(audioFile))
				args += $" -i \"{audioFile}\"";
			args += $" -vf \"scale=trunc({width}/2)*2:trunc({height}/2)*2\" -c:v libx264 -preset veryfast -pix_fmt yuv420p";
			if (!string.IsNullOrEmpty(audioFile))
				args += " -c:a aac" + (forceAudioSync ? " -af aresample=async=1" : "") + " -shortest";
			args += $" -movflags +faststart \"{output}\"";

			return await RunFFmpeg(args, cancel?.Token ?? CancellationToken.None, null) ? output : string.Empty;
		}

		/// <summary>
		/// Converts the video stream to a GIF of the given width and frame rate. A high-quality GIF
		/// is made in two passes through a palette built from the video (kept at PalettePath);
		/// otherwise FFmpeg's default palette is used. Progress is reported in percent; the item's
		/// CancelToken stops the conversion. The streams are already upright and in screen pixels,
		/// so orientation, dpiX and fullscreen change nothing here.
		/// </summary>
		public async Task<string> ToGif(bool highQuality, string videoFile, string title, int fps, int width, int height,
			DropItemInProgress item, IProgress<int> progress, int orientation, double dpiX, bool fullscreen)
		{
			var token = item?.CancelToken?.Token ?? CancellationToken.None;
			var output = GetOutputPath(videoFile, title, ".gif");
			var filter = $"fps={fps},scale={width}:-1:flags=lanczos";

			if (!highQuality)
			{
				return await RunFFmpeg($"-y -i \"{videoFile}\" -vf \"{filter}\" \"{output}\"", token, progress) ? output : string.Empty;
			}

			PalettePath = Path.Combine(Path.GetDirectoryName(videoFile), Path.GetFileNameWithoutExtension(videoFile) + "_palette.png");
			if (!await RunFFmpeg($"-y -i \"{videoFile}\" -vf \"{filter},palettegen\" \"{PalettePath}\"", token, null))
				return string.Empty;

			return await RunFFmpeg($"-y -i \"{videoFile}\" -i \"{PalettePath}\" -lavfi \"{filter} [x]; [x][1:v] paletteuse\" \"{output}\"", token, progress)
				? output
				: string.Empty;
		}

		private string GetOutputPath(string videoFile, string title, string extension)
		{
			var name = Path.GetFileName(_fileNames.GetRecordingName(title, extension.TrimStart('.')));
			if (!name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				name += extension;
			return Path.Combine(Path.GetDirectoryName(videoFile), name);
		}

		/// <summary>
		/// Runs FFmpeg and reads its log for the input's duration and the time done so far. True
		/// only when FFmpeg exits with 0 before the token is cancelled.
		/// </summary>
		private Task<bool> RunFFmpeg(string args, CancellationToken token, IProgress<int> progress)
		{
			return Task.Run(() =>
			{
				var info = new ProcessStartInfo(FFmpegPath, "-hide_banner -nostdin " + args)
				{
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardError = true,
					RedirectStandardOutput = true
				};
				var log = new System.Text.StringBuilder();
				var duration = TimeSpan.Zero;
				try
				{
					using (var process = new Process { StartInfo = info })
					{
						process.ErrorDataReceived += (s, e) =>
						{
							if (e.Data == null)
								return;
							log.AppendLine(e.Data);
							var match = DurationRegex.Match(e.Data);
							if (match.Success && duration == TimeSpan.Zero)
								duration = TimeSpan.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
							match = TimeRegex.Match(e.Data);
							if (match.Success && progress != null && duration > TimeSpan.Zero)
							{
								var done = TimeSpan.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
								progress.Report((int)Math.Min(100, done.TotalMilliseconds * 100 / duration.TotalMilliseconds));
							}
						};
						process.Start();
						process.BeginErrorReadLine();
						process.BeginOutputReadLine();
						using (token.Register(() => { try { process.Kill(); } catch (InvalidOperationException) { } }))
						{
							process.WaitForExit();
						}
						if (token.IsCancellationRequested)
							return false;
						if (process.ExitCode != 0)
						{
							_logger.Error("FFmpeg failed (" + process.ExitCode + "): " + log);
							return false;
						}
						progress?.Report(100);
						return true;
					}
				}
				catch (Exception ex)
				{
					_logger.Error("Unable to run FFmpeg", ex, true);
					return false;
				}
			});
		}
	}
}

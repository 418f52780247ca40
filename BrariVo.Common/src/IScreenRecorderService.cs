/*
 * Recording service without audio options that exposes frame count, frames per second and elapsed
 * time; Finish completes asynchronously with a string.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVo.Common
{
	public interface IScreenRecorderService : IDisposable
	{
		void Cancel();

		Task<string> Finish();

		long FrameCount { get; }

		int FramesPerSecond { get; }

		void Start(Rect area, VideoQuality quality, double dpiX, double dpiY);

		TimeSpan TimeElapsed { get; }

		Progress<TimeSpan> Progress { get; }

		bool IsPaused { get; }

		void Pause();

		void Resume();
	}
}

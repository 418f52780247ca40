/*
 * Records a screen rectangle at a VideoQuality using the given DPI values, optionally with audio;
 * Finish returns a string, Cancel returns nothing, and Progress reports elapsed time.
 */
using BrariVo.Common.Data;
using System;
using System.Collections.Generic;
using System.Windows;

namespace BrariVo.Common
{
	public interface IScreenRecorder : IDisposable
	{
		bool IsAudioAvailable { get; }

		bool IsPaused { get; }

		Progress<TimeSpan> Progress { get; }

		void Start(Rect area, VideoQuality quality, double dpiX, double dpiY, bool recordAudio);

		void Cancel();

		string Finish();

		void Pause();

		void Resume();

		List<AudioSource> AvailableAudioSources();

		void SetAudioSource(int device);
	}
}

/*
 * Audio capture contract: DataAvailable delivers NAudio wave buffers described by Format, and
 * SetAudioSource picks a device by int index from the listed sources.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVo.Common.Data
{
	public interface IAudioReader : IDisposable
	{
		event EventHandler<WaveInEventArgs> DataAvailable;

		Task Start();

		Task Stop();

		WaveFormat Format { get; }

		bool IsAudioAvailable { get; }

		List<AudioSource> GetAvailableAudioSources();

		void SetAudioSource(int device);
	}
}

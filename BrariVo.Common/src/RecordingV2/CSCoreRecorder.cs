using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using BrariVo.Common.Data;

using CSCore;
using CSCore.CoreAudioAPI;
using CSCore.Streams;
using CSCore.Win32;
using CSCore.SoundIn;
using CSCore.Codecs.WAV;

/// <summary>
/// Section dedicated to the Audio Recorder implementation.
/// Based upon the CSCore Audio Recording Library documentation code sample at: http://filmstudio.github.io/CSCore/Documentation/recording-sound.html?highlight=record
/// </summary>
namespace BrariVo.Common.RecordingV2
{
	/// <summary>
	/// Captures one audio endpoint to a WAV file. Capture runs from device selection until Stop.
	/// Start, Pause and Resume only decide whether captured data goes to the file or is thrown
	/// away, so level reporting continues while not recording.
	/// </summary>
	public class CSCoreRecorder : IAudioRecorder, IDisposable
	{
		private readonly List<AudioSource> _audioSources = new List<AudioSource>();

		public List<AudioSource> AudioSources => _audioSources;

		private WasapiCapture _capSoundIn;
		private WasapiLoopbackCapture _loopSoundIn;
		private SoundInSource _soundInSource;
		private IWaveSource _channelSource;
		private IWriteable _writer;
		private IWriteable _dummyWriter;
		private byte[] _buffer;
		private Stream _dummyOutput;

		private bool _isCaptureDevice;
		private bool _record;

		public string OutputFile { get; set; }

		public DataFlow DeviceFlow { get; set; } = DataFlow.Capture;

		private MMDevice SelectedDevice { get; set; }

		public event EventHandler<EventArgs<bool>> AudioReadyChanged;

		public event EventHandler<EventArgs<float>> DeviceVolumeChanged;

		public event Action<Exception> ErrorOccured;

		/// <summary>
		/// Ids follow the enumeration order of active endpoints for DeviceFlow, starting at 0.
		/// </summary>
		public void FetchAudioSources()
		{
			var devices = new MMDeviceEnumerator().EnumAudioEndpoints(DeviceFlow, DeviceState.Active);
			var index = 0;
			foreach (var device in devices)
			{
				_audioSources.Add(new AudioSource
				{
					DeviceId = index,
					DeviceName = device.FriendlyName,
					AudioDevice = device,
					SampleRate = device.DeviceFormat.SampleRate
				});

				index++;
			}
		}

		/// <summary>
		/// Declared async void, so the caller regains control at the first await, before the device
		/// is ready, and cannot observe exceptions. Failures are reported through ErrorOccured and
		/// readiness through AudioReadyChanged.
		/// </summary>
		public async void InitializeAudioSource(AudioSource source)
		{
			try
			{
				// Selecting the device already in use changes nothing and raises no events.
				if (SelectedDevice != null && source != null && source.AudioDevice == SelectedDevice)
					return;

				AudioReadyChanged?.Invoke(this, new EventArgs<bool>(false));

				// temporarily stopping audio events in case it was already set up
				// when this was being done, user was hearing local audio upon stopping microphone capture
				// now we wait a second and proceed
				if (SelectedDevice != null)
				{
					Stop();
					await PutTaskDelay(1000);
				}

				// A null source deselects the device and reports ready with no capture running.
				if (source == null)
				{
					SelectedDevice = null;
					AudioReadyChanged?.Invoke(this, new EventArgs<bool>(true));
					return;
				}

				SelectedDevice = (MMDevice)source.AudioDevice;

				_isCaptureDevice = SelectedDevice.DataFlow == DataFlow.Capture;
				if (_isCaptureDevice)
				{
					_capSoundIn = new WasapiCapture();
					_capSoundIn.Device = SelectedDevice;
					_capSoundIn.Initialize();

					_soundInSource = new SoundInSource(_capSoundIn);
				}
				else
				{
					_loopSoundIn = new WasapiLoopbackCapture();
					_loopSoundIn.Device = SelectedDevice;
					_loopSoundIn.Initialize();

					_soundInSource = new SoundInSource(_loopSoundIn);
				}

				var format = WaveFormatFromBlob(SelectedDevice.PropertyStore[new PropertyKey(
					new Guid(0xf19f064d, 0x82c, 0x4e27, 188, 0x73, 0x68, 130, 0xa1, 0xbb, 0x8e, 0x4c),
					0)].BlobValue);

				// Only this format's channel count is used. Devices with more than two channels
				// are still reduced to stereo, and only mono stays mono.
				if (format.Channels > 1)
					_channelSource = _soundInSource.ToStereo();
				else
					_channelSource = _soundInSource.ToMono();

				_writer = new WaveWriter(OutputFile, _channelSource.WaveFormat);
				// The buffer holds one second of converted audio. For example, 48000 Hz, 2
				// channels and 16 bits give 192000 bytes.
				_buffer = new byte[_channelSource.WaveFormat.BytesPerSecond];

				//dummy writer and output stream
				//this is necessary to capture so that peak levels reported while the audio is not being recorded
				//(avoids unnecessary code in SoundInSource_DataAvailable)
				_dummyOutput = new MemoryStream();
				_dummyWriter = new WaveWriter(_dummyOutput, _channelSource.WaveFormat);

				_soundInSource.DataAvailable += SoundInSource_DataAvailable;

				if (_isCaptureDevice)
				{
					_capSoundIn.Start();
				}
				else
				{
					_loopSoundIn.Start();
				}
				AudioReadyChanged?.Invoke(this, new EventArgs<bool>(true));
			}
			catch (Exception e)
			{
				// Tears down whatever was built before the failure, so the next call starts from
				// an empty state.
				Stop();
				SelectedDevice = null;
				ErrorOccured?.Invoke(e);
			}
		}

		private void SoundInSource_DataAvailable(object sender, CSCore.SoundIn.DataAvailableEventArgs e)
		{
			try
			{
				// bytesRead may be less than the buffer length, so only that many bytes are
				// written.
				var bytesRead = _channelSource.Read(_buffer, 0, _buffer.Length);

				// While paused, audio is drained into the dummy stream and is missing from the
				// file, so the file holds the recorded spans back to back.
				if (_record)
					_writer.Write(_buffer, 0, bytesRead);
				else // this is necessary to capture peak value data even while not recording
				{
					_dummyWriter.Write(_buffer, 0, bytesRead);

					// sadly writting the WavWriter in .Net only has .Dispose() as a way to adjust itself
					// this file/stream will never close, so we need to use its Length property to play around
					// this avoids infinite file size growth when not recording 
					if (_dummyOutput.Length > 1000000)
					{
						_dummyOutput.SetLength(0);
					}
				}

				//calculate peak and return in event
				using (var meter = AudioMeterInformation.FromDevice(SelectedDevice))
				{
					var peak = meter.PeakValue;

					DeviceVolumeChanged?.Invoke(this, new EventArgs<float>(peak));
				}
			}
			catch (Exception ex)
			{
				// Errors are reported to the host rather than thrown out of the capture callback.
				ErrorOccured?.Invoke(ex);
			}
		}

		public void Start()
		{
			_record = true;
		}

		public void Pause()
		{
			_record = false;
		}

		public void Resume()
		{
			_record = true;
		}

		public void Stop()
		{
			try
			{
				// Capture is stopped before the source is unsubscribed and disposed, so no
				// callback reads from a disposed chain.
				if (_capSoundIn != null)
				{
					_capSoundIn.Stop();
					_capSoundIn.Dispose();
					_capSoundIn = null;
				}

				if (_loopSoundIn != null)
				{
					_loopSoundIn.Stop();
					_loopSoundIn.Dispose();
					_loopSoundIn = null;
				}

				if (_soundInSource != null)
				{
					_soundInSource.DataAvailable -= SoundInSource_DataAvailable;
					_soundInSource.Dispose();
					_soundInSource = null;
				}

				if (_channelSource != null)
				{
					_channelSource.Dispose();
					_channelSource = null;
				}

				// The WAV file on disk is only complete once its writer is disposed.
				if (_writer != null)
				{
					if (_writer is IDisposable)
						((IDisposable)_writer).Dispose();

					_writer = null;
				}

				if (_dummyWriter != null)
				{
					if (_dummyWriter is IDisposable)
						((IDisposable)_dummyWriter).Dispose();

					_dummyWriter = null;
					_dummyOutput.Close();
					_dummyOutput.Dispose();
				}
			}
			// safe stop in case we get here out of order during shutdowns
			catch
			{
				// The WAV writer is still released so the file on disk is completed.
				try
				{
					if (_writer is IDisposable)
						((IDisposable)_writer).Dispose();
				}
				catch
				{
				}

				_writer = null;
			}

			SelectedDevice = null;
		}

		private static WaveFormat WaveFormatFromBlob(Blob blob)
		{
			// A 40-byte blob is read with the extensible layout and any other length with the
			// plain one. Both are returned as WaveFormat.
			if (blob.Length == 40)
				return (WaveFormat)Marshal.PtrToStructure(blob.Data, typeof(WaveFormatExtensible));
			else
				return (WaveFormat)Marshal.PtrToStructure(blob.Data, typeof(WaveFormat));
		}

		private async Task PutTaskDelay(int waitTime)
		{
			await Task.Delay(waitTime);
		}

		#region IDisposable Support

		private bool disposedValue = false;

		protected virtual void Dispose(bool disposing)
		{
			// Calls after the first do nothing.
			if (!disposedValue)
			{
				if (disposing)
				{
					if (_capSoundIn != null)
					{
						_capSoundIn.Stop();
						_capSoundIn.Dispose();
						_capSoundIn = null;
					}

					if (_loopSoundIn != null)
					{
						_loopSoundIn.Stop();
						_loopSoundIn.Dispose();
						_loopSoundIn = null;
					}

					if (_soundInSource != null)
					{
						_soundInSource.DataAvailable -= SoundInSource_DataAvailable;
						_soundInSource.Dispose();
						_soundInSource = null;
					}

					if (_channelSource != null)
					{
						_channelSource.Dispose();
						_channelSource = null;
					}

					if (_writer != null)
					{
						if (_writer is IDisposable)
							((IDisposable)_writer).Dispose();

						_writer = null;
					}

					if (_dummyWriter != null)
					{
						if (_dummyWriter is IDisposable)
							((IDisposable)_dummyWriter).Dispose();

						_dummyWriter = null;
					}
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}
}

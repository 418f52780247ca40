/*
 * Captures audio from a chosen WASAPI capture endpoint into a WAV file and tracks the device's
 * peak level. FetchAudioSources lists the active capture devices. InitializeAudioSource stops any
 * earlier capture, loads the device's default format, and builds a WasapiCapture with the
 * configured share mode and sample type. It then opens a WaveFileWriter on OutputFile and starts
 * capturing at once. After that, Start, Pause and Resume only toggle whether incoming buffers
 * reach the file, while peak updates keep flowing. Stop detaches the data handler and asks capture
 * to stop, and OnRecordingStopped then disposes the capture and the writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVo.Common.Data;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace BrariVo.Common.RecordingV2
{
    public class NAudioRecorder : IAudioRecorder
    {
        #region Properties

        private readonly List<AudioSource> _audioSources = new List<AudioSource>();
        /// <summary>
        /// Device currently opened for capture; InitializeAudioSource compares it by reference to
        /// skip reopening the same device.
        /// </summary>
        private MMDevice selectedDevice;

        public List<AudioSource> AudioSources
        {
            get => _audioSources;
        }
        
        public string OutputFile { get; set; }

        private float peak;

        public float Peak
        {
            get => peak;
            set
            {
                if (peak != value)
                {
                    peak = value;
                }
            }
        }

        private int sampleRate;

        public int SampleRate
        {
            get => sampleRate;
            set
            {
                if (sampleRate != value)
                {
                    sampleRate = value;
                }
            }
        }

        private int bitDepth;

        public int BitDepth
        {
            get => bitDepth;
            set
            {
                if (bitDepth != value)
                {

                    bitDepth = value;
                }
            }
        }

        private int channelCount;

        public int ChannelCount
        {
            get => channelCount;
            set
            {
                if (channelCount != value)
                {
                    channelCount = value;
                }
            }
        }

        /// <summary>
        /// Bit depth applies only to the integer PCM sample type (index 1); index 0 is IEEE float.
        /// </summary>
        public bool IsBitDepthConfigurable => SampleTypeIndex == 1;

        private int sampleTypeIndex;

        public int SampleTypeIndex
        {
            get => sampleTypeIndex;
            set
            {
                if (sampleTypeIndex != value)
                {
                    sampleTypeIndex = value;
                    // Changing the sample type resets the bit depth to 16 for PCM or 32 for float.
                    // GetDefaultRecordingFormat sets BitDepth right after this, so the device's
                    // own bits per sample win there.
                    BitDepth = sampleTypeIndex == 1 ? 16 : 32;
                }
            }
        }

        private int shareModeIndex;

        /// <summary>
        /// 0 selects shared mode and any other value exclusive mode; the value is read only when a
        /// capture is created.
        /// </summary>
        public int ShareModeIndex
        {
            get => shareModeIndex;
            set
            {
                if (shareModeIndex != value)
                {

                    shareModeIndex = value;
                }
            }
        }

        private float recordLevel;
        private WasapiCapture capture;

        public float RecordLevel
        {
            get => recordLevel;
            set
            {
                if (recordLevel != value)
                {
                    recordLevel = value;

                    // The level is pushed to the device only while a capture exists; before that
                    // the value is just stored.
                    if (capture != null)
                    {
                        selectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar = value;
                    }
                }
            }
        }

        private WaveFileWriter writer;
        /// <summary>
        /// Taken from the constructing thread; CaptureOnDataAvailable posts each Peak update
        /// through it.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;


        #endregion

        public event EventHandler<EventArgs<bool>> AudioReadyChanged;

        public event EventHandler<EventArgs<float>> DeviceVolumeChanged;

        public event Action<Exception> ErrorOccured;

        public NAudioRecorder()
        {
            synchronizationContext = SynchronizationContext.Current;
        }


        /// <summary>
        /// Adds one AudioSource per active capture endpoint, numbered from 0 in enumeration order.
        /// A temporary WasapiCapture is opened only to read the device's default sample rate. The
        /// list is not cleared first, so a second call appends the devices again.
        /// </summary>
        public void FetchAudioSources()
        {
            var deviceEnumerator = new MMDeviceEnumerator();
            var devices = deviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();
            var deviceId = 0;

            foreach (var item in devices)
            {
                var sampleRate = 0;

                using (var waveIn = new WasapiCapture(item))
                {
                    sampleRate = waveIn.WaveFormat.SampleRate;
                }

                _audioSources.Add(new AudioSource()
                {
                    DeviceId = deviceId,
                    DeviceName = item.DeviceFriendlyName,
                    AudioDevice = item,
                    SampleRate = sampleRate
                });

                deviceId++;
            }

        }
        private bool _record;
        private bool stopping;

        public async void InitializeAudioSource(AudioSource source)
        {
            // Because the method is async void, every failure is caught here and reported through
            // ErrorOccured rather than thrown to the caller.
            try
            {

                // Selecting the device that is already open does nothing, so the running capture
                // and file stay untouched.
                if (selectedDevice != null && source != null && source.AudioDevice == selectedDevice)
                {
                    return;
                }

                // Listeners see false for the whole switch, and true once the new capture runs or
                // no device is chosen.
                AudioReadyChanged?.Invoke(this, new EventArgs<bool>(false));

                if (selectedDevice != null)
                {
                    Stop();
                    // Stop returns before the device has stopped; the one-second wait leaves time
                    // for OnRecordingStopped to dispose the old capture and writer before new ones
                    // are made.
                    await PutTaskDelay(1000);
                }

                if (source == null)
                {
                    selectedDevice = null;
                    AudioReadyChanged?.Invoke(this, new EventArgs<bool>(true));

                    return;
                }

                selectedDevice = (MMDevice)source.AudioDevice;

                // Overwrites SampleTypeIndex, SampleRate, BitDepth and ChannelCount with the
                // device's defaults, and the capture format below is built from those values.
                GetDefaultRecordingFormat(selectedDevice);

                capture = new WasapiCapture(selectedDevice);

                capture.ShareMode = ShareModeIndex == 0 ? AudioClientShareMode.Shared : AudioClientShareMode.Exclusive;

                // For example, a device defaulting to 48000 Hz float stereo yields
                // CreateIeeeFloatWaveFormat(48000, 2); a PCM default uses new WaveFormat(rate,
                // bitDepth, channels).
                capture.WaveFormat = SampleTypeIndex == 0 ?
                                     WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channelCount) :
                                     new WaveFormat(sampleRate, bitDepth, channelCount);

                // capture is already set at this point, so if the stored level differs, the setter
                // writes the same value back to the device.
                RecordLevel = selectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar;

                // The writer uses the capture's own format so that raw buffers can be written to
                // it unchanged.
                writer = new WaveFileWriter(OutputFile, capture.WaveFormat);

                capture.DataAvailable += CaptureOnDataAvailable;
                capture.RecordingStopped += OnRecordingStopped;
                capture.StartRecording();

                AudioReadyChanged?.Invoke(this, new EventArgs<bool>(true));
            }
            catch (Exception e)
            {
                ErrorOccured?.Invoke(e);
            }
        }

        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            // Buffers that arrive while not recording are discarded, not queued.
            if (_record)
            {
                writer.Write(waveInEventArgs.Buffer, 0, waveInEventArgs.BytesRecorded);
            }

            // MasterPeakValue is read and stored on the context's thread, while
            // DeviceVolumeChanged is raised on the capture callback thread.
            synchronizationContext.Post(s =>
            {
                Peak = selectedDevice.AudioMeterInformation.MasterPeakValue;
            }, null);

            OnVolumeChanged();
        }

        private void OnVolumeChanged()
        {
            DeviceVolumeChanged?.Invoke(this, new EventArgs<float>(Peak));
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

            // The stopping flag ignores calls made while OnRecordingStopped is cleaning up.
            // RecordingStopped stays attached, so cleanup still runs after StopRecording.
            if (!stopping && capture != null)
            {
                capture.DataAvailable -= CaptureOnDataAvailable;
                capture?.StopRecording();

            }
        }

        private void GetDefaultRecordingFormat(MMDevice value)
        {
            using (var waveIn = new WasapiCapture(value))
            {
                // Any encoding other than IEEE float is treated as PCM (index 1).
                SampleTypeIndex = waveIn.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat ? 0 : 1;
                SampleRate = waveIn.WaveFormat.SampleRate;
                BitDepth = waveIn.WaveFormat.BitsPerSample;
                ChannelCount = waveIn.WaveFormat.Channels;

            }
        }

        /// <summary>
        /// Runs after capture ends, whether Stop requested it or the device failed; in the failure
        /// case the error arrives in e.Exception.
        /// </summary>
        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {

            stopping = true;

            if (capture != null)
            {
                capture.Dispose();
                capture = null;
            }

            if (writer != null)
            {

                writer.Dispose();
                writer = null;
            }

            if (e.Exception != null)
            {
                ErrorOccured?.Invoke(e.Exception);
            }

            stopping = false;
        }

        private async Task PutTaskDelay(int waitTime)
        {
            await Task.Delay(waitTime);
        }


        /// <summary>
        /// Only requests a stop; the capture and the writer are released later in
        /// OnRecordingStopped.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}

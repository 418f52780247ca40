/*
 * Drives an input level meter by recording the selected WASAPI capture device in shared mode. Each
 * captured buffer posts to the constructing thread's synchronization context, which copies the
 * device's peak meter value into the owner's AudioVolume. SwitchAudioSource or
 * InitializeAudioSource stops any previous capture, reads the device's default format into the
 * format properties, builds a matching capture and starts it. Stop and OnRecordingStopped together
 * tear that capture down and dispose it. Active capture endpoints are enumerated lazily into a
 * cached list of AudioSource entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace BrariVo.Common.RecordingCommon
{
    public class AudioLevelViewModel : RecordingViewModelBase
    {
        #region <<< Private fields>>>

        private IRecorderOwner _owner;
        private ILogger _logger;

        private MMDevice selectedDevice;
        private int sampleRate;
        private int bitDepth;
        private int channelCount;
        private int sampleTypeIndex;
        private float recordLevel;

        private WasapiCapture capture;
        /// <summary>
        /// Captured in the constructor. CaptureOnDataAvailable posts through it, so the object must
        /// be created on a thread that has a SynchronizationContext.
        /// </summary>
        private SynchronizationContext synchronizationContext;

        /// <summary>
        /// True while OnRecordingStopped is disposing a capture, so a Stop call made during that
        /// time does nothing.
        /// </summary>
        private bool stopping;
        private List<AudioSource> _audioSources = new List<AudioSource>();

        #endregion <<< Private fields>>>

        #region <<< Constructors>>>

        public AudioLevelViewModel(IRecorderOwner owner, ILogger logger)
        {
            _owner = owner;
            _logger = logger;
            synchronizationContext = SynchronizationContext.Current;
        }

        #endregion <<< Constructors>>>

        #region <<< Public Properties>>>

        public AudioSource AudioSource { get; private set; }

        public void SwitchAudioSource(AudioSource source)
        {
            AudioSource = source;
            InitializeAudioSource(source);
        }

        public int SampleRate
        {
            get { return sampleRate; }
            set
            {
                if (sampleRate != value)
                {
                    sampleRate = value;
                }
            }
        }
        public int BitDepth
        {
            get { return bitDepth; }
            set
            {
                if (bitDepth != value)
                {
                    bitDepth = value;
                }
            }
        }
        public int ChannelCount
        {
            get { return channelCount; }
            set
            {
                if (channelCount != value)
                {
                    channelCount = value;
                }
            }
        }
        public bool IsBitDepthConfigurable
        {
            get { return SampleTypeIndex == 1; }
        }
        /// <summary>
        /// 0 means IEEE float and 1 means integer PCM, matching how InitializeAudioSource builds
        /// the WaveFormat. A change resets BitDepth to 16 for PCM or 32 for float.
        /// </summary>
        public int SampleTypeIndex
        {
            get { return sampleTypeIndex; }
            set
            {
                if (sampleTypeIndex != value)
                {
                    sampleTypeIndex = value;
                    BitDepth = sampleTypeIndex == 1 ? 16 : 32;
                }
            }
        }

        public float RecordLevel
        {
            get { return recordLevel; }
            set
            {
                if (recordLevel != value)
                {
                    recordLevel = value;
                    // The device volume is written only while a capture exists;
                    // MasterVolumeLevelScalar uses a 0.0 to 1.0 scale.
                    if (capture != null)
                    {
                        selectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar = value;
                    }
                }
            }
        }

        #endregion <<< Public Properties>>>

        #region <<< Public Functions>>>

        /// <summary>
        /// async void, so callers cannot await it; every exception is caught and logged inside.
        /// </summary>
        public async void InitializeAudioSource(AudioSource source)
        {
            try
            {
                if (selectedDevice != null && source != null && source.AudioDevice == selectedDevice)
                {
                    // same, do nothing
                    return;
                }
                // reset volume to 0
                _owner.AudioVolume = 0;

                // The previous capture is stopped and given 100 ms before a new one is created.
                // Its RecordingStopped may still arrive later, which OnRecordingStopped handles.
                if (selectedDevice != null)
                {
                    Stop();
                    await Task.Delay(100);
                }
                if (source == null)
                {
                    // none selected
                    selectedDevice = null;
                    _owner.AudioVolume = 0;
                    return;
                }
                selectedDevice = (MMDevice)source.AudioDevice;
                // Fills SampleTypeIndex, SampleRate, BitDepth and ChannelCount from the device's
                // default format. For example, a float 48000 Hz stereo device gives index 0 and
                // CreateIeeeFloatWaveFormat(48000, 2).
                GetDefaultRecordingFormat(selectedDevice);

                capture = new WasapiCapture(selectedDevice) { ShareMode = AudioClientShareMode.Shared };

                capture.WaveFormat = SampleTypeIndex == 0 ?
                    WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channelCount) :
                    new WaveFormat(sampleRate, bitDepth, channelCount);
                // Set after capture exists, so the setter writes the value back to the device, but
                // only if it differs from the field's previous value.
                RecordLevel = selectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar;
                capture.DataAvailable += CaptureOnDataAvailable;
                capture.RecordingStopped += OnRecordingStopped;
                capture.StartRecording();
                _owner.AudioVolume = 0;
            }
            catch (Exception ex)
            {
                _logger.Error("Error on audio device init ", ex, false);
            }
        }

        /// <summary>
        /// Ignores the buffer contents and reads the device's peak meter instead; the post moves
        /// the AudioVolume update onto the captured context.
        /// </summary>
        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            synchronizationContext.Post(s =>
            {
                _owner.AudioVolume = selectedDevice.AudioMeterInformation.MasterPeakValue;
            }, null);
        }

        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            stopping = true;
            // Falls back to the field when the sender is not a WasapiCapture. The field is cleared
            // only if it still refers to the stopped instance, so a capture already created for a
            // newer device stays in place.
            var stoppedCapture = sender as WasapiCapture ?? capture;
            if (stoppedCapture != null)
            {
                stoppedCapture.Dispose();
                if (ReferenceEquals(capture, stoppedCapture))
                {
                    capture = null;
                }
            }
            stopping = false;
        }

        public void Stop()
        {
            // Only DataAvailable is unsubscribed; RecordingStopped stays attached so
            // OnRecordingStopped can dispose the capture once it stops.
            if (!stopping && capture != null)
            {
                capture.DataAvailable -= CaptureOnDataAvailable;

                capture?.StopRecording();
            }
        }

        /// <summary>
        /// A temporary capture is opened only to read its default WaveFormat and is disposed at
        /// once. SampleTypeIndex is set first because its setter overwrites BitDepth; the next
        /// lines then replace it with the device's actual bits per sample, e.g. 24 for a 24-bit PCM
        /// device.
        /// </summary>
        private void GetDefaultRecordingFormat(MMDevice value)
        {
            using (var capture = new WasapiCapture(value))
            {
                SampleTypeIndex = capture.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat ? 0 : 1;
                SampleRate = capture.WaveFormat.SampleRate;
                BitDepth = capture.WaveFormat.BitsPerSample;
                ChannelCount = capture.WaveFormat.Channels;
            }
        }
        #endregion <<< Public Functions>>>

        public bool IsAudioAvailable
        {
            // Reading this triggers device enumeration on first use through AvailableAudioSources.
            get { return AvailableAudioSources.Count > 0; }
        }

        public List<AudioSource> AvailableAudioSources
        {
            get
            {
                // Enumeration runs only while the cache is empty, so an empty result, including
                // one left by a failure, is retried on the next read. Devices added later are not
                // picked up once the list has entries.
                if (_audioSources.Count == 0)
                {
                    try
                    {
                        var enumerator = new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                        var resultSet = enumerator.ToArray();
                        var idx = 0;
                        foreach (var item in resultSet)
                        {
                            int channels = 1;
                            int frequency = 0;
                            int rate = 0;
                            // Each device is briefly opened for its default format. SampleRate
                            // receives AverageBytesPerSecond, e.g. 384000 for 48000 Hz stereo
                            // 32-bit float, and DeviceId is the position in the enumeration.
                            using (var capture = new WasapiCapture(item))
                            {
                                channels = capture.WaveFormat.Channels;
                                frequency = capture.WaveFormat.SampleRate;
                                rate = capture.WaveFormat.AverageBytesPerSecond;

                            }
                            _audioSources.Add(new AudioSource()
                            {
                                DeviceId = idx,
                                DeviceName = item.DeviceFriendlyName,
                                AudioDevice = item,
                                Channels = channels,
                                Frequency = frequency,
                                SampleRate = rate,
                            });
                            idx++;
                        }
                    }
                    catch
                    {
                        // Any exception discards the partially built list, so callers see either
                        // every active device or none.
                        _audioSources.Clear();
                    }
                }
                return _audioSources;
            }
        }
    }
}

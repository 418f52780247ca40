/*
 * Drives a native screen recorder through P/Invoke calls into DXRecorder.dll and adds elapsed-time
 * progress reporting on the managed side. Callers set the public capture options, then call Init
 * to create the 250 ms timer and the stopwatch, then Start, optionally Pause and Resume, and end
 * with StopRecording or Cancel. Start turns the selected region or chosen screen into
 * monitor-local coordinates, picks supported audio settings and hands everything to the native
 * StartRecording. A native call that returns zero counts as success; any other code becomes a
 * BrariVoScreenRecordingException and leaves Status unchanged.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using BrariVo.Common.Data;
using BrariVo.Common.RecordingCommon;
using ZalbeVo;

namespace BrariVo.Common.RecordingV3
{
    public class RecordingViewModel : RecordingViewModelBase, IDisposable, IRecorder
    {
        /// <summary>
        /// The entry points below use the Cdecl convention, and CharSet.Unicode marshals these
        /// strings as UTF-16; the capture region goes to the native side by reference as a RECT.
        /// </summary>
        [DllImport("DXRecorder.dll", EntryPoint = "StartRecording", CallingConvention = CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int StartRecording(string pName, string outputPath, out RECT region, uint fps, uint bitrate, uint quality, bool captureAudio, uint audioDevice, uint audioChannels, uint audioFrequency, uint audioBitrate, bool captureMouse, bool hardwareAcceleration, bool enableLog, string logFilename);

        [DllImport("DXRecorder.dll", EntryPoint = "PauseRecording", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PauseRecording();

        [DllImport("DXRecorder.dll", EntryPoint = "ResumeRecording", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ResumeRecording();

        [DllImport("DXRecorder.dll", EntryPoint = "FinishRecording", CallingConvention = CallingConvention.Cdecl)]
        private static extern int FinishRecording(bool bCancel);

        [DllImport("DXRecorder.dll", EntryPoint = "GetAudioDeviceNames", CallingConvention = CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int GetAudioDeviceNames(out IntPtr addresses, out uint count);

        [DllImport("DXRecorder.dll", EntryPoint = "MuteAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern int MuteAudio(bool bMute);

        [DllImport("DXRecorder.dll", EntryPoint = "GetVideoTime", CallingConvention = CallingConvention.Cdecl)]
        private static extern long GetVideoTime();

        [DllImport("DXRecorder.dll", EntryPoint = "IsRecording", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsRecording();

        [DllImport("DXRecorder.dll", EntryPoint = "IsPaused", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsPaused();

        [DllImport("DXRecorder.dll", EntryPoint = "IsAudioMuted", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsAudioMuted();

        /// <summary>
        /// Raised from the System.Timers.Timer callback, which has no SynchronizingObject here, so
        /// handlers run on a thread-pool thread and must marshal to the UI themselves.
        /// </summary>
        public event EventHandler<EventArgs<TimeSpan>> ProgressChanged;

        public RecordingStatus Status { get; set; }
        
        public string ScreenName { get; set; }

        private Rectangle _selectedRegion;
        /// <summary>
        /// Video bitrate for the native encoder; only the SelectedRegion setter derives it, so it
        /// stays zero unless a region is assigned before Start.
        /// </summary>
        private uint Bitrate;
        /// <summary>
        /// Audio settings passed to StartRecording; Start fills them only when IncludeAudio is true
        /// and AudioSource is set, otherwise they keep earlier or default zero values.
        /// </summary>
        private uint AudioDevice;
        private uint AudioChannels;
        private uint AudioFrequency;
        private uint AudioBitrate;


        public string OutputPath { get; set; }
        public string FileName { get; set; }
        public string VideoExtension { get; set; }
        public string AudioExtension { get; set; }

        public Rectangle SelectedRegion
        {
            get
            {
                return _selectedRegion;
            }
            set
            {
                _selectedRegion = value;
                // Scales with region area, three per pixel: a 1920×1080 selection gives
                // 1920*1080*3 = 6,220,800. A negative width or height makes Convert.ToUInt32 throw
                // OverflowException.
                Bitrate = Convert.ToUInt32(value.Width * value.Height * 3);
            }
        }
        public bool Fullscreen { get; set; }
        public bool IsGif { get; set; }
        public uint FPS { get; set; }
        public uint Quality { get; set; }
        public bool IncludeAudio { get; set; }
        public AudioSource AudioSource { get; set; }
        public bool CaptureMouse { get; set; }
        public bool UseHardwareAcceleration { get; set; }
        public bool EnableLog { get; set; }
        public string LogFile { get; set; }

        private System.Timers.Timer _timer;
        private Stopwatch _time;

        /// <summary>
        /// Must run before Start, Pause or Resume, because they call _time without a null check.
        /// The 250 ms interval makes ProgressChanged fire about four times a second while the timer
        /// runs.
        /// </summary>
        public void Init()
        {
            _timer = new Timer(250);
            _timer.Elapsed += TimerOnElapsed;
            _time = new Stopwatch();
        }

        /// <summary>
        /// Reports the stopwatch reading, so paused spans are excluded; the TimeSpan property reads
        /// the native clock instead.
        /// </summary>
        private void TimerOnElapsed(Object Sender, ElapsedEventArgs Args)
        {
            ProgressChanged?.Invoke(this, new EventArgs<TimeSpan>(_time.Elapsed));
        }

        /// <summary>
        /// SetClosestSupportedFormat snaps the requested audio values onto these lists.
        /// </summary>
        private int[] supportedSampleRates = { 44100, 48000 };
        private int[] supportedBitRates = { 96000, 128000, 160000, 192000 };

        /// <summary>
        /// For each list on its own, it keeps the entry with the smallest absolute distance to the
        /// request, and because the comparison is strict a tie keeps the earlier entry. For
        /// example, 112000 is 16000 away from both 96000 and 128000, so AudioBitrate stays 96000,
        /// while 47000 picks 48000 for AudioFrequency.
        /// </summary>
        private void SetClosestSupportedFormat(int srcBitRate, int srcSampleRate)
        {
            int closestBitRateDelta = Math.Abs(supportedBitRates[0] - srcBitRate);
            AudioBitrate = Convert.ToUInt32(supportedBitRates[0]);
            for (int i = 1; i < supportedBitRates.Length; i++)
            {
                if (Math.Abs(supportedBitRates[i] - srcBitRate) < closestBitRateDelta)
                {
                    closestBitRateDelta = Math.Abs(supportedBitRates[i] - srcBitRate);
                    AudioBitrate = Convert.ToUInt32(supportedBitRates[i]);
                }
            }

            int closestSamplerateDelta = Math.Abs(supportedSampleRates[0] - srcSampleRate);
            AudioFrequency = Convert.ToUInt32(supportedSampleRates[0]);
            for (int i = 1; i < supportedSampleRates.Length; i++)
            {
                if (Math.Abs(supportedSampleRates[i] - srcSampleRate) < closestSamplerateDelta)
                {
                    closestSamplerateDelta = Math.Abs(supportedSampleRates[i] - srcSampleRate);
                    AudioFrequency = Convert.ToUInt32(supportedSampleRates[i]);
                }
            }
        }

        public void Start()
        {
            // Stopping before starting resets the 250 ms countdown even when the timer is already
            // enabled.
            _timer?.Stop();
            _timer?.Start();
            // Stopwatch.Start continues from the existing elapsed value rather than resetting it.
            _time.Start();

            // Defaults to the selection in virtual-screen coordinates; if no screen in the loop
            // matches, these go to the native call unchanged.
            RECT r = new RECT
            {
                Left = _selectedRegion.Left,
                Top = _selectedRegion.Top,
                Right = _selectedRegion.Right,
                Bottom = _selectedRegion.Bottom
            };
            // A separate copy, so the monitor offset below is applied without touching
            // _selectedRegion.
            var region = Rectangle.FromLTRB(_selectedRegion.Left, _selectedRegion.Top, _selectedRegion.Right, _selectedRegion.Bottom);

            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                // Full-screen capture ignores the selection and uses the whole bounds of the
                // screen whose device name equals ScreenName, with origin 0,0.
                if (Fullscreen)
                {
                    if (screen.DeviceName.Equals(ScreenName))
                    {
                        r = new RECT { Left = 0, Top = 0, Right = screen.Bounds.Width, Bottom = screen.Bounds.Height };
                    }
                }
                else
                {
                    // A monitor is used only when it holds both the top-left corner and the whole
                    // selection; a selection spanning two monitors matches neither and keeps its
                    // original coordinates.
                    if (screen.Bounds.Contains(new Point(r.Left, r.Top)))
                    {
                        // does the bounds of the monitor contain the selected portion of the screen
                        if (screen.Bounds.Contains(region))
                        {
                            // does the bounds of the monitor contain the selected portion of the screen
                            region.X -= screen.Bounds.X;
                            region.Y -= screen.Bounds.Y;
                            // The result is monitor-local: on a monitor at X=1920, a 400×300
                            // selection with Left=2000 and Top=100 becomes a RECT from 80,100 to
                            // 480,400.
                            r = new RECT { Left = region.Left, Top = region.Top, Right = region.Right, Bottom = region.Bottom };
                        }
                    }
                }
            }

            if (IncludeAudio && AudioSource != null)
            {
                AudioDevice = Convert.ToUInt32(AudioSource.DeviceId);
                AudioChannels = Convert.ToUInt32(AudioSource.Channels);
                SetClosestSupportedFormat(AudioSource.SampleRate, AudioSource.Frequency);
            }
            // FileName and VideoExtension are joined directly, so the extension needs its own dot,
            // as in "clip" + ".mp4".
            var path = Path.Combine(OutputPath, FileName + VideoExtension);
            // Status becomes Recording only when this returns zero.
            int result = StartRecording(ScreenName, path, out r, FPS, Bitrate, Quality, IncludeAudio, AudioDevice, AudioChannels, AudioFrequency, AudioBitrate, CaptureMouse, UseHardwareAcceleration, EnableLog, LogFile);
            if (result == 0)
            {
                Status = RecordingStatus.Recording;
            }
            else
            {
                // The inner exception carries no native detail; only the step name in the message
                // tells failures apart.
                throw new BrariVoScreenRecordingException("Record Exception on Start", new System.Exception());
            }
        }

        /// <summary>
        /// The timer and stopwatch stop before the native call, so the shown time freezes even if
        /// PauseRecording then fails and throws.
        /// </summary>
        public void Pause()
        {
            _timer?.Stop();
            _time.Stop();
            int result = PauseRecording();
            if (result == 0)
            {
                Status = RecordingStatus.Paused;
            }
            else
            {
                throw new BrariVoScreenRecordingException("Record Exception on Pause", new System.Exception());
            }
        }

        /// <summary>
        /// The stopwatch resumes from its paused reading, so the reported elapsed time excludes the
        /// pause.
        /// </summary>
        public void Resume()
        {
            _timer?.Start();
            _time.Start();
            int result = ResumeRecording();
            if (result == 0)
            {
                Status = RecordingStatus.Recording;
            }
            else
            {
                throw new BrariVoScreenRecordingException("Record Exception on Resume", new System.Exception());
            }
        }

        /// <summary>
        /// Passes bCancel true, where StopRecording passes false. The timer teardown runs only
        /// after a zero result, because a failure throws first.
        /// </summary>
        public void Cancel()
        {
            int result = FinishRecording(true);
            if (result == 0)
            {
                Status = RecordingStatus.Stopped;
            }
            else
            {
                throw new BrariVoScreenRecordingException("Record Exception on Cancel", new System.Exception());
            }
            // With the handler removed, a later Start raises no progress events until Init is
            // called again. _timer is dereferenced here without a null check, so Init must have
            // run.
            _timer.Elapsed -= TimerOnElapsed;
            _timer?.Stop();
            _time.Stop();
        }

        public void StopRecording()
        {
            int result = FinishRecording(false);
            if (result == 0)
            {
                Status = RecordingStatus.Stopped;
            }
            else
            {
                throw new BrariVoScreenRecordingException("Record Exception on Stop", new System.Exception());
            }
            _timer.Elapsed -= TimerOnElapsed;
            _timer?.Stop();
            _time.Stop();
        }

        /// <summary>
        /// Calls the extern MuteAudio(bool) overload and discards its native result code, so a
        /// failure goes unreported.
        /// </summary>
        public void MuteAudio()
        {
            MuteAudio(true);
        }

        public void UnmuteAudio()
        {
            MuteAudio(false);
        }

        /// <summary>
        /// Reads the native video clock on every access and treats the value as 100-nanosecond
        /// TimeSpan ticks.
        /// </summary>
        public TimeSpan TimeSpan => TimeSpan.FromTicks(GetVideoTime());

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Only the timer is released; disposing never calls FinishRecording, and the finalizer
        /// path with disposing false releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if(_timer != null)
                    {
                        _timer.Stop();
                        _timer.Close();
                        _timer = null;
                    }
                }

                disposedValue = true;
            }
        }

        ~RecordingViewModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

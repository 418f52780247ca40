namespace BrariVo.Common.Data
{
    /// <summary>
    /// Describes one audio input device for binding; the device object is held as a plain object so
    /// this type needs no audio library reference.
    /// </summary>
    public class AudioSource
    {
        private int _deviceId;
        private string _deviceName;

        /// <summary>
        /// The bindable corresponding ID
        /// </summary>
        public int DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        /// <summary>
        /// The bindable corresponding device name
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }



        /// <summary>
        /// The object which contains the AudioDevice
        /// </summary>
        public object AudioDevice { get; set; }

        /// <summary>
        /// Nothing here checks these values, so zero or negative numbers pass through unchanged.
        /// </summary>
        public int SampleRate { get; set; }

        public int Channels { get; set; }

        public int Frequency { get; set; }
    }
}

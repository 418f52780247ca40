// Plain stand-in for AForge.Video.DirectShow's VideoCaptureDevice and VideoCapabilities: a webcam
// opened by its moniker. No camera is driven: the device reports no resolutions and sends no frames.
using System.Drawing;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public class VideoCapabilities
    {
        public VideoCapabilities(Size frameSize)
        {
            FrameSize = frameSize;
        }

        public Size FrameSize { get; }
    }

    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
        }

        public VideoCapabilities[] VideoCapabilities { get; } = new VideoCapabilities[0];

        public VideoCapabilities VideoResolution { get; set; }

        public event NewFrameEventHandler NewFrame;

        public void Start()
        {
        }

        public void SignalToStop()
        {
        }
    }
}

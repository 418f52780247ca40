using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// The whole screen named ScreenName (else SelectedScreenArea, else every screen). Hardware
    /// accelerated capture is not available here: asking for it throws NotSupportedException,
    /// on which the recorder falls back to this plain capture.
    /// </summary>
    class FullScreenItem : RecordingCommon.NotifyPropertyChanged, IVideoItem
    {
        public bool UseHardwareAcceleration { get; set; }

        public string ScreenName { get; set; }

        public Rectangle SelectedScreenArea { get; set; }

        public string Name => "FullScreen";

        public IImageProvider GetImageProvider(bool IncludeCursor, out Func<Point, Point> Transform)
        {
            if (UseHardwareAcceleration)
                throw new NotSupportedException("Hardware accelerated capture is not available.");

            var screen = Screen.AllScreens.FirstOrDefault(x => x.DeviceName == ScreenName);
            var bounds = screen != null ? screen.Bounds
                : !SelectedScreenArea.IsEmpty ? SelectedScreenArea
                : SystemInformation.VirtualScreen;

            Transform = P => new Point(P.X - bounds.X, P.Y - bounds.Y);
            return new RegionProvider(bounds.Even(), IncludeCursor);
        }

        public override string ToString() => Name;
    }
}

using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Captures a fixed-size screen rectangle whose location can move between frames.
    /// </summary>
    class RegionProvider : IImageProvider
    {
        private Rectangle _region;
        private readonly bool _includeCursor;

        public RegionProvider(Rectangle region, bool includeCursor)
        {
            _region = region;
            _includeCursor = includeCursor;
        }

        public int Height => _region.Height;

        public int Width => _region.Width;

        public void UpdateLocation(Point location)
        {
            _region.Location = location;
        }

        public Bitmap Capture()
        {
            var bitmap = new Bitmap(_region.Width, _region.Height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(_region.Location, Point.Empty, _region.Size, CopyPixelOperation.SourceCopy);
                if (_includeCursor)
                    MouseCursor.Draw(g, p => new Point(p.X - _region.X, p.Y - _region.Y));
            }
            return bitmap;
        }

        public void Dispose()
        {
        }
    }
}

using System;
using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Draws the overlays (clicks, keystrokes) onto every frame of the wrapped provider.
    /// </summary>
    class OverlayedImageProvider : IImageProvider
    {
        private readonly IImageProvider _imageProvider;
        private readonly Func<Point, Point> _transform;
        private readonly IOverlay[] _overlays;

        public OverlayedImageProvider(IImageProvider imageProvider, Func<Point, Point> transform, params IOverlay[] overlays)
        {
            _imageProvider = imageProvider;
            _transform = transform;
            _overlays = overlays;
        }

        public int Height => _imageProvider.Height;

        public int Width => _imageProvider.Width;

        public Bitmap Capture()
        {
            var bitmap = _imageProvider.Capture();
            using (var g = Graphics.FromImage(bitmap))
            {
                foreach (var overlay in _overlays)
                    overlay.Draw(g, _transform);
            }
            return bitmap;
        }

        public void Dispose()
        {
            _imageProvider.Dispose();
            foreach (var overlay in _overlays)
                overlay.Dispose();
        }
    }
}

/*
 * Captures images of a fixed screen rectangle through a RegionProvider sized to the Even() form of
 * that rectangle, and reports that adjusted size as Height and Width.
 */
using System.Drawing;
using BrariVo.Common.RecordingCommon;

namespace BrariVo.Common.RecordingV2
{
    class StaticRegionProvider : IImageProvider
    {
        public Rectangle _selection;
        private readonly RegionProvider _regionProvider;

        public StaticRegionProvider(Rectangle area, bool IncludeCursor)
        {
            _selection = area;
            // The Even() result sets both the captured and the reported size, while the unadjusted
            // rectangle is kept for its location.
            var evenRect = _selection.Even();
            Height = evenRect.Height;
            Width = evenRect.Width;
            _regionProvider = new RegionProvider(evenRect, IncludeCursor);
        }

        public Bitmap Capture()
        {
            // The location is re-applied before every capture, always from the unadjusted
            // selection.
            _regionProvider.UpdateLocation(_selection.Location);
            return _regionProvider.Capture();
        }

        public int Height { get; }
        public int Width { get; }

        public void Dispose()
        {
            _regionProvider.Dispose();
        }
    }
}

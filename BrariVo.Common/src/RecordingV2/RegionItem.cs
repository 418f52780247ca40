/*
 * Screen-region video source: it returns a StaticRegionProvider for Selection and a transform that
 * maps screen points into the region's own coordinates.
 */
using System;
using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    class RegionItem : RecordingCommon.NotifyPropertyChanged, IVideoItem
    {
        public Rectangle Selection { get; set; }

        public IImageProvider GetImageProvider(bool IncludeCursor, out Func<Point, Point> Transform)
        {
            // Selection is read each time the transform runs, not when it is created; for example,
            // with Selection at (100, 50), the point (130, 70) maps to (30, 20).
            Transform = P =>
            {
                var loc = Selection.Location;
                return new Point(P.X - loc.X, P.Y - loc.Y);
            };
            return new StaticRegionProvider(Selection, IncludeCursor);
        }

        public string Name => "RegionSelector";

        public static RegionItem Instance { get; } = new RegionItem();

        public override string ToString() => Name;
    }
}

/*
 * Disposable overlay drawn onto a frame's Graphics; PointTransform defaults to null so callers may
 * omit it.
 */
using System;

using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    public interface IOverlay : IDisposable
    {
        void Draw(Graphics g, Func<Point, Point> PointTransform = null);
    }
}

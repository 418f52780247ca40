using System;
using System.Windows;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Utilities;
using Xunit;

namespace BrariVo.Tests.Viewer
{
    public class GeometryTests
    {
        [Fact]
        public void BezierSpline_ThreeKnots_GiveSmoothControlPoints()
        {
            BezierSpline.GetCurveControlPoints(new[] { new Point(0, 0), new Point(1, 1), new Point(2, 0) }, out var first, out var second);

            AssertPoints(new[] { new Point(1 / 3.0, 0.5), new Point(4 / 3.0, 1) }, first);
            AssertPoints(new[] { new Point(2 / 3.0, 1), new Point(5 / 3.0, 0.5) }, second);
        }

        [Fact]
        public void BezierSpline_TwoKnots_GiveAStraightLineAtThirds()
        {
            BezierSpline.GetCurveControlPoints(new[] { new Point(0, 0), new Point(3, 6) }, out var first, out var second);

            AssertPoints(new[] { new Point(1, 2) }, first);
            AssertPoints(new[] { new Point(2, 4) }, second);
        }

        [Fact]
        public void BezierSpline_RejectsMissingOrSingleKnots()
        {
            Assert.Throws<ArgumentNullException>(() => BezierSpline.GetCurveControlPoints(null, out _, out _));
            Assert.Throws<ArgumentException>(() => BezierSpline.GetCurveControlPoints(new[] { new Point(1, 1) }, out _, out _));
        }

        [Fact]
        public void PerpendicularDistance_IsTheHeightOverTheLine()
        {
            Assert.Equal(3, PointCollectionSimplifier.PerpendicularDistance(new Point(0, 0), new Point(4, 0), new Point(2, 3)), 10);
            Assert.Equal(3, PointCollectionSimplifier.PerpendicularDistance(new Point(0, 0), new Point(4, 0), new Point(9, -3)), 10);
            Assert.Equal(0, PointCollectionSimplifier.PerpendicularDistance(new Point(0, 0), new Point(2, 2), new Point(5, 5)), 10);
        }

        private static void AssertPoints(Point[] expected, Point[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i].X, actual[i].X, 10);
                Assert.Equal(expected[i].Y, actual[i].Y, 10);
            }
        }
    }
}

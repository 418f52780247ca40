/*
 * Turns a freehand stroke into a shape that can be dragged but not resized. Create moves the
 * points so that the bounds' top-left corner becomes the origin and divides them by the current
 * scale. InitializeFromPoints then builds a smoothed path from those points, places the shape from
 * the bounds, and adds a transparent copy of the path that HitTestCore tests against. GeneratePath
 * reduces the points with Douglas-Peucker at tolerance 3 and joins what remains with Bezier
 * segments. Initialize is empty, so the shape has no content until InitializeFromPoints runs.
 */
using BrariVo.Annotate.Adorners;
using BrariVo.Annotate.Controls;
using BrariVo.Annotate.Decorators;
using BrariVo.Annotate.Resizers;
using BrariVo.Annotate.Services;
using BrariVo.Annotate.Utilities;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BrariVo.Annotate.Shapes {
    public class FreeDrawShape : ShapeBox   {
        /// <summary>
        /// A transparent copy of the stroke's geometry. HitTestCore reports a hit on the shape only
        /// when this path is hit, so clicks count on the drawn line and not on the empty space
        /// inside its bounds.
        /// </summary>
        private Path _clickablePath;
        public FreeDrawShape(AnnotatingContext context) : base(context) {
            IsResizable = false;
            IsDraggable = true;
        }

        public override Tools.ToolKey Key {
            get { return Tools.ToolKey.Brush; }
        }

        public override ResizerBase Resizer {
            get { return new RectangleResizer(this); }
        }

        public override void Initialize() {

        }

        public void InitializeFromPoints(PointCollection points, Rect bounds) {
            this.Background = null;
            var path = GeneratePath(points);
            // The bounds are given in Board coordinates, so both corners are translated into
            // Container coordinates before they become Start and End.
            Start = Board.TranslatePoint(bounds.TopLeft, Container);
            End = Board.TranslatePoint(bounds.BottomRight, Container);
            var grid = new Grid();
            Content = grid;
            grid.Background = null;
            grid.Children.Add(path);
            // Clearing Fill makes the stroke the only visible part. This matters because the
            // figure is open, and a fill would paint the area between the curve's ends.
            path.Fill = null;
            // Clone gives the hit-test path its own geometry instance, separate from the one the
            // visible path uses.
            var clickableData = path.Data.Clone();
            _clickablePath = new Path() { Data = clickableData, Stroke = Brushes.Transparent, StrokeThickness = 1 };
            grid.Children.Add(_clickablePath);

            grid.Effect = GetDefaultEffect();
            ApplyStyleBinding(LineBrushProperty, path, Path.StrokeProperty);
            ApplyStyleBinding(LineThicknessProperty, path, Path.StrokeThicknessProperty);

        }

        public static Path GeneratePath(PointCollection points) {
            // A collection of two or fewer points produces no path, and null is returned.
            if (points.Count <= 2) return null;

            // A tolerance of 3 is in the same units as the points, which here are already divided
            // by the scale. This drops points that lie within about 3 units of the simplified
            // line.
            var simple = PointCollectionSimplifier.DouglasPeuckerReduction(points.ToList(), 3);

            Point[] firstControlPoints;
            Point[] secondControlPoints;
            BezierSpline.GetCurveControlPoints(simple.ToArray(), out firstControlPoints, out secondControlPoints);

            var pathSegmentCollection = new PathSegmentCollection();

            // The loop reads simple[i + 1], so it relies on the control-point arrays holding one
            // entry fewer than the simplified points, that is, one pair for each segment between
            // neighbouring points.
            for (int i = 0; i < firstControlPoints.Length; i++) {
                var firstControlPoint = firstControlPoints[i];
                var secondControlPoint = secondControlPoints[i];
                var endingPoint = simple[i + 1];

                pathSegmentCollection.Add(new BezierSegment(firstControlPoint, secondControlPoint, endingPoint, true));
            }
            // The figure starts at the first simplified point and is left open, which is what an
            // unclosed stroke needs.
            var firstFigure = new PathFigure(simple[0], pathSegmentCollection, false);

            var geometry = new PathGeometry(new PathFigure[] { firstFigure });
            return new Path() { Data = geometry };
        }

        public static FreeDrawShape Create(AnnotatingContext context, PointCollection points, Rect bounds) {
            var scaleService = context.DiContainer.Resolve<IScaleService>();
            //Scale to correct points
            var scaledPoints = new PointCollection();
            // Point is a struct, so sp is a modifiable copy. For example, with bounds at (100,50)
            // and a scale of 2, the point (140,90) becomes (40,40) and then (20,20).
            foreach (var drawPoint in points) {
                var sp = drawPoint;
                sp.X -= bounds.X;
                sp.Y -= bounds.Y;
                sp.X /= scaleService.Current;
                sp.Y /= scaleService.Current;
                scaledPoints.Add(sp);
            }

            var shape = new FreeDrawShape(context);
            shape.InitializeFromPoints(scaledPoints, bounds);

            return shape;
        }

        /// <summary>
        /// WPF's default hit test on the whole content is replaced by a test against the
        /// transparent path. Any hit is reported as a hit on this shape at the same point.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters) {
            var result = VisualTreeHelper.HitTest(_clickablePath, hitTestParameters.HitPoint);
            if (result != null) {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }
            return null;
        }
    }

}

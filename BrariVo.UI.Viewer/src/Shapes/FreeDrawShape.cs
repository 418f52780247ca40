/*
 * Builds a draggable freehand shape from recorded points. Create moves the points so the top-left
 * of the bounds becomes the origin and divides them by the scale. InitializeFromPoints then
 * smooths the points into a Bezier path and places the shape at the bounds. Only a transparent
 * copy of the curve counts as a hit, so clicks register near the stroke rather than anywhere in
 * the box.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using BrariVo.UI.Viewer.Resizers;
using System.Windows;
using BrariVo.UI.Viewer.Services;
using Unity;
using System.Windows.Shapes;
using System.Linq;
using BrariVo.UI.Viewer.Utilities;
using BrariVo.UI.Viewer.Tools;

namespace BrariVo.UI.Viewer.Shapes
{
	public class FreeDrawShape : ShapeBox
	{
		public FreeDrawShape( AnnotatingContext context ) : base( context )
		{
			IsResizable = false;
			IsDraggable = true;
		}

		public override ToolKey Key => ToolKey.Brush;

		public override ResizerBase Resizer => new RectangleResizer( this );

		public override void Initialize()
		{
		}

		public void InitializeFromPoints( PointCollection points, Rect bounds )
		{
			Background = null;

			Path path = GeneratePath( points );

			Start = Board.TranslatePoint( bounds.TopLeft, Container );
			End = Board.TranslatePoint( bounds.BottomRight, Container );

			Grid root = new Grid();
			Content = root;

			root.Background = null;

			root.Children.Add( path );

			path.Fill = null;

			// The cloned geometry, drawn with a transparent 1-unit stroke, serves only for hit
			// testing in HitTestCore.
			Geometry geometry = path.Data.Clone();

			_clickablePath = new Path()
			{
				Data = geometry,
				Stroke = Brushes.Transparent,
				StrokeThickness = 1
			};

			root.Children.Add( _clickablePath );

			root.Effect = GetDefaultEffect();

			ApplyStyleBinding( LineBrushProperty, path, Shape.StrokeProperty );
			ApplyStyleBinding( LineThicknessProperty, path, Shape.StrokeThicknessProperty );
		}

		public static Path GeneratePath( PointCollection points )
		{
			// A curve needs at least three points; fewer yield null, which callers treat as no
			// shape.
			if ( points.Count <= 2 )
			{
				return null;
			}

			// Douglas-Peucker reduction with tolerance 3 drops points that deviate little from the
			// line through their neighbours.
			PointCollection simplified = PointCollectionSimplifier.DouglasPeuckerReduction( points.ToList(), 3 );

			BezierSpline.GetCurveControlPoints( simplified.ToArray(), out Point[] b1, out Point[] b2 );

			PathSegmentCollection segments = new PathSegmentCollection();
			
			for ( int i = 0; i < b1.Length; ++i )
			{
				// Segment i runs to simplified point i + 1 using the two control points at index
				// i; the figure starts at point 0 and is left open.
				segments.Add( new BezierSegment( b1[i], b2[i], simplified[i + 1], true ) );
			}

			PathFigure figure = new PathFigure( simplified[0], segments, false );

			PathGeometry geometry = new PathGeometry( new PathFigure[] { figure } );

			return new Path()
			{
				Data = geometry
			};
		}

		public static FreeDrawShape Create( AnnotatingContext context, PointCollection points, Rect bounds )
		{
			IScaleService scaleService = context.DiContainer.Resolve<IScaleService>();

			PointCollection scaledPoints = new PointCollection();

			foreach ( Point point in points )
			{
				Point scaledPoint = point;

				// For example, point (50, 40) with bounds at (6, 16) and scale 2 becomes (22, 12).
				scaledPoint.X -= bounds.X;
				scaledPoint.Y -= bounds.Y;

				scaledPoint.X /= scaleService.Current;
				scaledPoint.Y /= scaleService.Current;

				scaledPoints.Add( scaledPoint );
			}

			FreeDrawShape result = new FreeDrawShape( context );
			result.InitializeFromPoints( scaledPoints, bounds );
			return result;
		}

		private Path _clickablePath;

		protected override HitTestResult HitTestCore( PointHitTestParameters hitTestParameters )
		{
			if ( VisualTreeHelper.HitTest( _clickablePath, hitTestParameters.HitPoint ) != null )
			{
				return new PointHitTestResult( this, hitTestParameters.HitPoint );
			}
			else
			{
				return null;
			}
		}
	}
}

/*
 * Records one freehand stroke and turns it into a separate FreeDrawShape. Initialize puts a
 * transparent canvas the size of the board in place and gives it mouse capture. Moving the mouse
 * with the left button held adds points to a single polyline. Mouse up unhooks all three handlers,
 * so each instance handles one stroke. On release the points become a path, which is measured and
 * passed to FreeDrawShape.Create, and then Finish removes the temporary canvas shapes and reports
 * that drawing is complete.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BrariVo.UI.Viewer.Resizers;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Shapes
{
	public class FreeDrawCanvasShape : ShapeBox
	{
		public FreeDrawCanvasShape( AnnotatingContext context ) : base( context )
		{
			IsDraggable = false;
			IsHoverable = false;
		}

		public override ToolKey Key => ToolKey.Brush;

		public override ResizerBase Resizer => new NoResizer( this );

		private Canvas _innerBoard;

		public override void Initialize()
		{
			// Any element still holding capture is released first so the new canvas can take it.
			if ( Mouse.Captured != null )
			{
				Mouse.Captured.ReleaseMouseCapture();
			}

			Grid root = new Grid();

			// A transparent background, unlike a null one, lets the canvas receive mouse events
			// over its empty area.
			_innerBoard = new Canvas
			{
				Background = Brushes.Transparent,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch,
			};

			_innerBoard.CaptureMouse();

			_innerBoard.SetBinding( WidthProperty, new Binding( "ActualWidth" ) { Source = Board } );
			_innerBoard.SetBinding( HeightProperty, new Binding( "ActualHeight" ) { Source = Board } );

			_innerBoard.MouseDown += Element_MouseDown;
			_innerBoard.MouseMove += Element_MouseMove;
			_innerBoard.MouseUp += Element_MouseUp;

			root.Children.Add( _innerBoard );

			Content = root;
		}

		private void Element_MouseDown( object sender, MouseButtonEventArgs e )
		{
			Canvas element = (Canvas) sender;
			element.CaptureMouse();
		}

		private void Element_MouseMove( object sender, MouseEventArgs e )
		{
			Canvas element = (Canvas) sender;

			if ( e.LeftButton == MouseButtonState.Pressed )
			{
				Polyline polyline;
				if ( element.Children.Count == 0 )
				{
					polyline = new Polyline();
					ApplyStyleBinding( LineBrushProperty, polyline, Shape.StrokeProperty );
					ApplyStyleBinding( LineThicknessProperty, polyline, Shape.StrokeThicknessProperty );
					// The thickness is multiplied by the current scale, so at a scale of 2 a
					// thickness of 3 draws a 6-unit stroke while the user drags.
					polyline.StrokeThickness = LineThickness * Context.Scale.Current;
					element.Children.Add( polyline );
				}

				// Every move reuses the first child, because a polyline is only added when the
				// canvas has no children.
				polyline = (Polyline) element.Children[0];

				Point point = e.GetPosition( element );
				polyline.Points.Add( point );
			}
		}

		private void Element_MouseUp( object sender, MouseButtonEventArgs e )
		{
			Canvas element = (Canvas) sender;

			element.ReleaseMouseCapture();
			element.MouseDown -= Element_MouseDown;
			element.MouseMove -= Element_MouseMove;
			element.MouseUp -= Element_MouseUp;

			if ( element.Children.Count > 0 )
			{
				Polyline polyline = (Polyline)element.Children[0];
				element.Children.Remove( polyline );

				Path path = FreeDrawShape.GeneratePath( polyline.Points );

				// GeneratePath returns null for two or fewer points, such as a click without a
				// drag, and then no shape is created.
				if ( path == null )
				{
					Finish();
					return;
				}

				ApplyStyleBinding( LineBrushProperty, path, Shape.StrokeProperty );
				ApplyStyleBinding( LineThicknessProperty, path, Shape.StrokeThicknessProperty );
				// The path is added to the container and laid out only to measure its rendered
				// bounds, and then it is removed again.
				Container.Children.Add( path );
				Container.UpdateLayout();

				Rect bounds = VisualTreeHelper.GetDescendantBounds( path );

				Container.Children.Remove( path );

				// The bounds are widened by the line thickness, e.g. bounds (10, 20, 100, 50) with
				// thickness 4 become (6, 16, 112, 62).
				Rect rr = new Rect( bounds.X - LineThickness, bounds.Y - LineThickness, bounds.Width + LineThickness * 3, bounds.Height + LineThickness * 3 );

				FreeDrawShape result = FreeDrawShape.Create( Context, polyline.Points, rr );

				result.LineBrush = LineBrush;
				result.LineThickness = LineThickness;
				Container.Children.Add( result );
			}

			Finish();
		}

		private void Finish()
		{
			Board.Children.Remove( this );
			Board.Children.Remove( _innerBoard );

			// ToList copies the matches first so the container can be changed while looping.
			foreach ( FreeDrawCanvasShape element in Container.Children.OfType<FreeDrawCanvasShape>().ToList() )
			{
				Container.Children.Remove( element );
			}

			OnDrawingComplete();
		}
	}
}

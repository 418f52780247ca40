/*
 * Pen tool overlay that records one stroke and hands it off as a FreeDrawShape. Initialize covers
 * the board with a transparent canvas that takes mouse capture, and each mouse move with the left
 * button down appends a point to a single Polyline. On mouse up the handlers are detached and the
 * points become a Path, whose measured bounds size a new FreeDrawShape added to Container. Finish
 * then removes the overlay pieces and signals OnDrawingComplete.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BrariVo.Annotate.Filters;
using BrariVo.Annotate.Resizers;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using System.Linq;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace BrariVo.Annotate.Shapes
{
    /// <summary>
    /// A canvas shape that is an overlay on top of the main image that allows the user to draw 
    /// an unlimited ink path on top of it. Used for the Free Draw tool.
    /// </summary>
    public class FreeDrawCanvasShape : ShapeBox
    {
        /// <summary>
        /// Input surface sized to the board; its first child is the live Polyline.
        /// </summary>
        Canvas _innerBoard;

        public FreeDrawCanvasShape(AnnotatingContext context) : base(context)
        {
            IsDraggable = false;
            IsHoverable = false;
        }

        public override ToolKey Key => ToolKey.Brush;

        /// <summary>
        /// No resizing allowed on this
        /// </summary>
        public override ResizerBase Resizer => new NoResizer(this);

        public override void Initialize()
        {
            // Any element still holding capture is released so the canvas can take it.
            if(Mouse.Captured != null)
            {
                Mouse.Captured.ReleaseMouseCapture();
            }

            Grid root = new Grid();

            _innerBoard = new Canvas();
            // A transparent rather than null background keeps the empty canvas hit-testable, so it
            // receives mouse events over its whole area.
            _innerBoard.Background = Brushes.Transparent;
            _innerBoard.HorizontalAlignment = HorizontalAlignment.Stretch;
            _innerBoard.VerticalAlignment = VerticalAlignment.Stretch;
            _innerBoard.CaptureMouse();

            // canvas size follows the board's actual size
            BindingOperations.SetBinding(_innerBoard, WidthProperty, new Binding("ActualWidth") { Source = Board });
            BindingOperations.SetBinding(_innerBoard, HeightProperty, new Binding("ActualHeight") { Source = Board });
            _innerBoard.MouseDown += Element_MouseDown;
            _innerBoard.MouseMove += Element_MouseMove;
            _innerBoard.MouseUp += Element_MouseUp;

            root.Children.Add(_innerBoard);
            Content = root;
        }

        private void Element_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var grid = (Canvas)sender;
            // Capturing on press keeps moves coming to the canvas even when the pointer leaves it.
            grid.CaptureMouse();
        }

        private void Element_MouseMove(object sender, MouseEventArgs e)
        {
            var grid = (Canvas)sender;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Polyline polyline;
                // The polyline is created on the first pressed move, so a click without movement
                // leaves the canvas empty and mouse up adds no shape.
                if (grid.Children.Count == 0)
                {
                    polyline = new Polyline();
                    ApplyStyleBinding(LineBrushProperty, polyline, Shape.StrokeProperty);
                    ApplyStyleBinding(LineThicknessProperty, polyline, Shape.StrokeThicknessProperty);
                    
                    // Thickness is multiplied by the current scale; e.g. 3 at scale 2 draws 6.
                    polyline.StrokeThickness = LineThickness * Context.Scale.Current;
                    grid.Children.Add(polyline);
                }

                polyline = (Polyline)grid.Children[0];
                Point p = e.GetPosition(grid);
                polyline.Points.Add(p);
            }
        }

        private void Element_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Canvas grid = (Canvas)sender;
            grid.ReleaseMouseCapture();

            // Detaching the handlers makes each canvas take only one stroke.
            grid.MouseDown -= Element_MouseDown;
            grid.MouseMove -= Element_MouseMove;
            grid.MouseUp -= Element_MouseUp;

            if (grid.Children.Count > 0)
            {
                Polyline canvasShape = (Polyline)grid.Children[0];

                grid.Children.Remove(canvasShape);

                Path path = FreeDrawShape.GeneratePath(canvasShape.Points);
                if(path == null)
                {
                    Finish();
                    return;
                }

                ApplyStyleBinding(LineBrushProperty, path, Shape.StrokeProperty);
                ApplyStyleBinding(LineThicknessProperty, path, Shape.StrokeThicknessProperty);

                // The path is added and laid out only to measure its bounds, then removed again.
                Container.Children.Add(path);
                Container.UpdateLayout();
                Rect bounds = VisualTreeHelper.GetDescendantBounds(path);
                Container.Children.Remove(path);

                // Bounds are moved back by one thickness and grown by three; e.g. bounds (10, 20,
                // 100, 50) with thickness 4 give (6, 16, 112, 62).
                Rect startEnd = new Rect(bounds.X - LineThickness, bounds.Y - LineThickness, bounds.Width + LineThickness * 3, bounds.Height + LineThickness * 3);

                // The new shape gets the raw points and that rectangle, then copies this overlay's
                // brush and thickness.
                FreeDrawShape freeDraw = FreeDrawShape.Create(Context, canvasShape.Points, startEnd);
                freeDraw.LineBrush = LineBrush;
                freeDraw.LineThickness = LineThickness;
                Container.Children.Add(freeDraw);
            }

            Finish();
        }

        void Finish()
        {
            Board.Children.Remove(this);
            Board.Children.Remove(_innerBoard);

            // ToList takes a snapshot so Children is not changed while it is being enumerated.
            foreach (var shape in Container.Children.OfType<FreeDrawCanvasShape>().ToList())
            {
                Container.Children.Remove(shape);
            }

            OnDrawingComplete();
        }
    }
}

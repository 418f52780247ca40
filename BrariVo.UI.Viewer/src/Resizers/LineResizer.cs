/*
 * Drags the two ends of a line shape. The element is placed on the canvas at the start point, its
 * content is stretched to the line's length and its rotation transform is set to the line's angle.
 * While either end thumb is dragged, the mouse position relative to the element's visual parent
 * becomes that end, the other end stays fixed, and both thumbs are repositioned.
 */
using BrariVo.UI.Viewer.Shapes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVo.UI.Viewer.Resizers
{
    public class LineResizer : ResizerBase<LineShapeBase>
    {
        private IInputElement _parent;
        private ResizeThumb _startThumb = null;
        private ResizeThumb _endThumb = null;

        public LineResizer(LineShapeBase element) : base(element)
        {
            // Captured once at construction, so all mouse positions are read relative to the
            // parent the element had at that moment.
            _parent = (IInputElement)VisualTreeHelper.GetParent(Element);
        }

        public override void Apply(Point startDrag, Point endDrag)
        {
            Element.Start = startDrag;
            Element.End = endDrag;
            var content = Element.Content as FrameworkElement;
            Canvas.SetLeft(Element, startDrag.X);
            // Shifting up by half the height makes the line's middle row pass through the start
            // point.
            Canvas.SetTop(Element, startDrag.Y - (Element.ActualHeight / 2));
            // Example: start (0,0) and end (30,40) give a width of 50.
            content.Width = Point.Subtract(endDrag, startDrag).Length;
            var angle = CalculateAngle(startDrag, endDrag);
            (Element.RenderTransform as RotateTransform).Angle = angle;
        }

        /// <summary>
        /// Angle in degrees from the positive X axis, clockwise on screen because Y grows downward:
        /// (0,0) to (0,10) gives 90, and (0,0) to (-10,0) gives 180.
        /// </summary>
        protected double CalculateAngle(Point start, Point end)
        {
            var p0 = new Vector(start.X, start.Y);
            var p1 = new Vector(end.X, end.Y);
            var v = (p1 - p0);
            return Math.Atan2(v.Y, v.X) * 180.0 / Math.PI;
        }

        public override ResizeThumb[] GetThumbs()
        {
            // Fresh thumbs replace any earlier ones on every call, so callers must use the
            // returned array rather than keep old instances.
            _startThumb = InitalizeThumb(_startThumb, Cursors.SizeNWSE, Start_DragDelta, DragStarted, DragCompleted);
            _endThumb = InitalizeThumb(_endThumb, Cursors.SizeNESW, End_DragDelta, DragStarted, DragCompleted);
            return new ResizeThumb[] { _startThumb, _endThumb };
        }

        private void DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            Element.ResizeStarted();
        }

        private void End_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ResizeThumb item = (ResizeThumb)sender;
            Point mouse = Mouse.GetPosition(_parent);
            // The end follows the mouse while the start stays where it is.
            Apply(Element.Start, mouse);
            RefreshThumbPositions();
        }

        private void Start_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ResizeThumb item = (ResizeThumb)sender;
            var translated = new Point(Element.Start.X + e.HorizontalChange, Element.Start.Y + e.VerticalChange);
            Point mouse = Mouse.GetPosition(_parent);
            // The start follows the mouse while the end stays where it is.
            Apply(mouse, Element.End);
            RefreshThumbPositions();
        }

        public override void RefreshThumbPositions()
        {
            // The start thumb sits left of the start point, by its own width plus 5; Y centres it
            // using OffsetX, which equals OffsetY for the square default size.
            var p = new Point(-(_startThumb.Width + 5), (Element.ActualHeight / 2) - _startThumb.OffsetX);
            _startThumb.X = p.X;
            _endThumb.Y = _startThumb.Y = p.Y;
            // The end thumb is placed at the line's length plus 5, measured along the line.
            _endThumb.X = Point.Subtract(Element.End, Element.Start).Length + 5;
        }
    }
}

/*
 * Resizes a shape box with four corner thumbs. When a drag starts, the box's canvas rectangle is
 * recorded. Each drag delta moves the dragged corner in parent coordinates and pairs it with the
 * opposite corner of that recorded rectangle. Normalising the pair means that dragging past the
 * opposite side flips the box instead of giving it a negative size. Apply writes the result to the
 * canvas position and size, and the thumbs then move to the new corners.
 */
using BrariVo.UI.Viewer.Shapes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVo.UI.Viewer.Resizers
{
    public class RectangleResizer : ResizerBase<ShapeBox>
    {
        protected ResizeThumb _topLeft;
        protected ResizeThumb _topRight;
        protected ResizeThumb _bottomLeft;
        protected ResizeThumb _bottomRight;
        /// <summary>
        /// The box as it was when the current drag began; the corner opposite the dragged thumb
        /// stays fixed at this rectangle for the whole drag.
        /// </summary>
        protected Rect _dragStartSelection;

        public RectangleResizer(ShapeBox element) : base(element)
        {
        }

        public override void Apply(Point startDrag, Point endDrag)
        {
            Element.Start = startDrag;
            Element.End = endDrag;
            // Start and End keep the raw points, but placement and size come from the normalised
            // rectangle.
            var r = CalculateRect(startDrag.X, endDrag.X, startDrag.Y, endDrag.Y);
            Canvas.SetLeft(Element, r.X);
            Canvas.SetTop(Element, r.Y);
            Element.Width = r.Width;
            Element.Height = r.Height;
        }

        public override ResizeThumb[] GetThumbs()
        {
            _topLeft = InitalizeThumb(_topLeft, Cursors.SizeNWSE, TopLeft_DragDelta, DragStarted, DragCompleted);
            _topRight = InitalizeThumb(_topRight, Cursors.SizeNESW, TopRight_DragDelta, DragStarted, DragCompleted);
            _bottomLeft = InitalizeThumb(_bottomLeft, Cursors.SizeNESW, BottomLeft_DragDelta, DragStarted, DragCompleted);
            _bottomRight = InitalizeThumb(_bottomRight, Cursors.SizeNWSE, BottomRight_DragDelta, DragStarted, DragCompleted);

            return new ResizeThumb[] { _topLeft, _topRight, _bottomLeft, _bottomRight };
        }

        protected virtual void DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Must run before any delta, because every corner handler anchors on this rectangle;
            // it reads the canvas Left and Top, so the element needs them set.
            _dragStartSelection = new Rect(Canvas.GetLeft(Element), Canvas.GetTop(Element), Element.Width, Element.Height);
            Element.ResizeStarted();
        }

        protected virtual void BottomRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Example: a box at (10,10) sized 50 by 30 and dragged by (+20,-40) gives p = (80,0);
            // anchoring at (10,10) yields the rectangle (10,0) to (80,10), so the box has flipped
            // above its old top.
            var p = TranslatePointToParent(Element.Width, Element.Height, e.HorizontalChange, e.VerticalChange);
            var r = CalculateRect(p.X, _dragStartSelection.Left, p.Y, _dragStartSelection.Top);
            Apply(r.TopLeft, r.BottomRight);
            RefreshThumbPositions();
        }

        private void BottomLeft_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The bottom-left corner moves while the top-right of the starting box stays put.
            var p = TranslatePointToParent(0, Element.Height, e.HorizontalChange, e.VerticalChange);
            var r = CalculateRect(p.X, _dragStartSelection.Right, p.Y, _dragStartSelection.Top);
            Apply(r.TopLeft, r.BottomRight);
            RefreshThumbPositions();
        }

        private void TopRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The top-right corner moves while the bottom-left of the starting box stays put.
            var p = TranslatePointToParent(Element.Width, 0, e.HorizontalChange, e.VerticalChange);
            var r = CalculateRect(p.X, _dragStartSelection.Left, p.Y, _dragStartSelection.Bottom);
            Apply(r.TopLeft, r.BottomRight);
            RefreshThumbPositions();
        }

        private void TopLeft_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Same as the four-argument overload, with the change added afterwards; this is
            // anchored at the starting bottom-right.
            var p = TranslatePointToParent(0, 0);
            p.X += e.HorizontalChange;
            p.Y += e.VerticalChange;

            var r = CalculateRect(p.X, _dragStartSelection.Right, p.Y, _dragStartSelection.Bottom);
            Apply(r.TopLeft, r.BottomRight);
            RefreshThumbPositions();
        }

        private Point TranslatePointToParent(double x, double y)
        {
            var p = Element.TranslatePoint(new Point(x, y), (UIElement)Element.Parent);
            return p;
        }

        protected Point TranslatePointToParent(double x, double y, double horizontalChange, double verticalChange)
        {
            var p = Element.TranslatePoint(new Point(x, y), (UIElement)Element.Parent);
            p.X += horizontalChange;
            p.Y += verticalChange;
            return p;
        }

        public override void RefreshThumbPositions()
        {
            // Each thumb is centred on its corner by subtracting half its size; all four use the
            // top-left thumb's offsets, which holds while every thumb has the same size.
            _topLeft.X = 0 - _topLeft.OffsetX;
            _topLeft.Y = 0 - _topLeft.OffsetY;

            _topRight.Y = 0 - _topLeft.OffsetY;
            _topRight.X = Element.Width - _topLeft.OffsetX;

            _bottomLeft.X = 0 - _topLeft.OffsetX;
            _bottomLeft.Y = Element.Height - _topLeft.OffsetY;

            _bottomRight.X = Element.Width - _topLeft.OffsetX;
            _bottomRight.Y = Element.Height - _topLeft.OffsetY;
        }

        public void RemoveThumbs()
        {
        }

        protected Rect CalculateRect(Point start, Point end)
        {
            return CalculateRect(start.X, end.X, start.Y, end.Y);
        }

        protected Rect CalculateRect(double x1, double x2, double y1, double y2)
        {
            // Min and max make the argument order irrelevant: (50, 10, 5, 20) gives a rectangle at
            // (10,5) sized 40 by 15.
            return new Rect(new Point(Math.Min(x1, x2), Math.Min(y1, y2)), new Point(Math.Max(x2, x1), Math.Max(y2, y1)));
        }
    }
}

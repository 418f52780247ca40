/*
 * Turns left-button drags over a source element into rectangle-selection events. The layer listens
 * on EventSource, itself by default, through attached Mouse handlers. Mouse down captures the
 * mouse and records the start point. Mouse move updates the end point and, once the drag is large
 * enough, switches to drawing and raises DragResize. Mouse up raises DragEnd with the rectangle
 * between the two points and clears them. The three handlers share _dragStart, _dragEnd and
 * _isMouseDown, so they rely on arriving in down, move, up order.
 */
namespace BrariVo.UI.Viewer.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    /// <summary>
    /// Represents a layer with ability to draggable mouse selection.
    /// </summary>
    public class DraggableLayer : Canvas
    {
        /// <summary>
        /// Both points are in this layer's coordinates, even when EventSource is another element,
        /// because every position is read with GetPosition(this).
        /// </summary>
        private Point? _dragStart = null;
        private Point? _dragEnd = null;
        /// <summary>
        /// True only between a left-button down and the next left-button up; mouse moves while it
        /// is false are ignored.
        /// </summary>
        private bool _isMouseDown = false;
        private bool _isDrawing = false;
        private bool _isMoving = false;

        public DraggableLayer()
        {
            this.SizeChanged += DraggableLayer_SizeChanged;
            // Assigning here runs OnEventSourceChanged, so the layer listens to its own mouse
            // events until another source is set.
            EventSource = this;
        }

        private void DraggableLayer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeChanged(e);
        }
        /// <summary>
        /// Empty hook that subclasses can override to react when the layer's size changes.
        /// </summary>
        protected virtual void OnSizeChanged(SizeChangedEventArgs e)
        {

        }
        public event EventHandler<Point> DragStart;
        public event EventHandler<Rect> DragEnd;
        public event EventHandler<DragResizeEventArgs> DragResize;

        public DependencyObject EventSource
        {
            get { return (DependencyObject)GetValue(EventSourceProperty); }
            set { SetValue(EventSourceProperty, value); }
        }

        public static readonly DependencyProperty EventSourceProperty =
            DependencyProperty.Register(nameof(EventSource), typeof(DependencyObject), typeof(DraggableLayer), 
                new PropertyMetadata(OnEventSourceChanged));
        
        /// <summary>
        /// Detaches the three handlers from the old source before attaching them to the new one, so
        /// the layer stops hearing the old source. Setting null only detaches.
        /// </summary>
        private static void OnEventSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = (DraggableLayer)d;
            if (e.OldValue != null)
            {
                var oldSource = (DependencyObject)e.OldValue;
                Mouse.RemoveMouseDownHandler(oldSource, sender.HandleMouseDown);
                Mouse.RemoveMouseMoveHandler(oldSource, sender.HandleMouseMove);
                Mouse.RemoveMouseUpHandler(oldSource, sender.HandleMouseUp);
            }

            if (e.NewValue != null)
            {
                var newSource = (DependencyObject)e.NewValue;
                Mouse.AddMouseDownHandler(newSource, sender.HandleMouseDown);
                Mouse.AddMouseMoveHandler(newSource, sender.HandleMouseMove);
                Mouse.AddMouseUpHandler(newSource, sender.HandleMouseUp);
            }
        }
        /// <summary>
        /// Gets/Sets value that indicates if the selector is drawing a selection.
        /// </summary>
        public virtual bool IsDrawing {
            get { return _isDrawing; }
            protected set
            {
                _isDrawing = value;
                // Leaving the drawing state sets the cursor to Arrow even if IsMoving is still
                // true, since both setters write the same Cursor.
                this.Cursor = _isDrawing ? Cursors.Cross : Cursors.Arrow;
            }
        }
        /// <summary>
        /// Gets/Sets value that indicates if the selector is moving the rectangle.
        /// </summary>
        public virtual bool IsMoving {
            get { return _isMoving; }
            set {
                _isMoving = value;
                this.Cursor = _isMoving? Cursors.SizeAll: Cursors.Arrow;
            }
        }
        /// <summary>
        /// Gets a value that determines the layer is busy
        /// </summary>
        public bool IsBusy { get { return IsDrawing || IsMoving; } }
        /// <summary>
        /// Gets the selected area.
        /// </summary>
        private Rect? Area
        {
            // Rect(Point, Point) orders the corners, so a drag up and to the left from (50,50) to
            // (10,20) gives X=10, Y=20, Width=40, Height=30.
            get
            {
                if (_dragStart == null && _dragEnd == null)
                    return null;
                else
                    return new Rect(_dragStart.Value, _dragEnd.Value);
            }
        }

        /// <summary>
        /// Raised when the drag operation has started.
        /// </summary>
        /// <param name="start">The start point of the drag.</param>
        protected virtual void OnDragStart(Point? start)
        {
            if (start == null)
                return;

            // Raised on every left-button press, before it is known whether the gesture becomes a
            // drag.
            DragStart?.Invoke(this, start.Value);
        }

        /// <summary>
        /// Raised when the drag operation has ended.
        /// </summary>
        /// <param name="area">The selected area.</param>
        protected virtual void OnDragEnd(Rect? area)
        {
            if (area == null)
                return;

            DragEnd?.Invoke(this, area.Value);
        }

        /// <summary>
        /// Raised when the dragging has moved.
        /// </summary>
        /// <param name="start">The start point of the drag.</param>
        /// <param name="end">The end point of the drag.</param>
        /// <param name="proportional">Indicates if the draging operation needs to keep rectangle ratio.</param>
        protected virtual void OnDragResize(Point start, Point end, bool proportional)
        {
            DragResize?.Invoke(this, new DragResizeEventArgs(start, end, proportional));
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses that leave the left button up are ignored, so only the left button starts a
            // gesture.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // Capture keeps mouse input directed to the layer, even when the pointer leaves it,
            // until the release on mouse up.
            this.CaptureMouse();
            _dragStart = e.GetPosition(this);
            _isMouseDown = true;
            // Marks the press handled so elements further along the route do not also react to it.
            e.Handled = true;
            OnDragStart(_dragStart);
        }

        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A button release while the left button is still down is ignored.
            if (e.LeftButton != MouseButtonState.Released)
                return;

            this.ReleaseMouseCapture();
            _isMouseDown = false;
            // IsMoving is cleared on every left release, whoever set it.
            if (IsMoving)
                IsMoving = false;

            // DragEnd is raised only if the move handler reached the drawing state. A plain click,
            // or a drag under the size threshold, produces no selection. When IsDrawing is true,
            // _dragEnd has been set.
            if (IsDrawing)
            {
                var rect = new Rect(_dragStart.Value, _dragEnd.Value);
                IsDrawing = false;
                OnDragEnd(rect);
            }

            // Clearing both points gives the next press a fresh start.
            _dragStart = _dragEnd = null;
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseDown)
                return;
            // The Pressed check skips moves where the left button is no longer down even though
            // _isMouseDown is still set.
            if (_dragStart != null && e.LeftButton == MouseButtonState.Pressed)
            {
                _dragEnd = e.GetPosition(this);
                var p1 = _dragStart.Value;
                var p2 = _dragEnd.Value;
                // Holding either Shift key asks listeners to keep the rectangle's proportions; the
                // layer only passes the flag on.
                var proportional = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                var rect = RectExtension.CalculateRect(this, p1, p2);
                if (rect.IsEmpty)
                    return;
                // Drawing starts only once width or height reaches 10. A 5 by 12 rectangle passes
                // because its height reaches 10, while a 6 by 8 one returns. Once IsDrawing is
                // true, later small moves return early without resetting it.
                if (rect.Width < 10 && rect.Height < 10)
                    return;
                IsDrawing = true;
                OnDragResize(p1, p2, proportional);
                // Forces a layout pass so changes made by DragResize listeners are arranged before
                // the next move.
                this.UpdateLayout();
            }
        }
    }
}

/*
 * Turns mouse input on a drawing layer into creating, hovering over and selecting annotation
 * shapes held in a ShapeContainer canvas. When a drag is resized for the first time, a shape is
 * created from the selected tool. Later resizes feed it points in container coordinates, and the
 * drag end finishes it. The Text tool instead creates and opens a text shape as soon as the drag
 * starts. Hover and selection come from point hit tests on the container, which collect unlocked
 * ShapeBox visuals into one reused list, and tool changes clear the selection. A static list of
 * weak references lets one class-wide ShapeBox click handler reach the board that holds the
 * clicked shape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BrariVo.UI.Viewer.Adorners;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Tools;
using BrariVo.UI.Viewer.Utilities;
using BrariVo.UI.Viewer.ViewModels;
using BrariVo.UI.Viewer.Services;
using Unity;

namespace BrariVo.UI.Viewer.Controls
{
    public class DrawingBoard : DraggableLayer
    {
        // dependency properties
        public static readonly DependencyProperty ToolsServiceProperty = DependencyProperty.Register(nameof(ToolsService), typeof(ToolsViewModel), typeof(DrawingBoard),
            new PropertyMetadata(OnToolsServiceChanged));

        /// <summary>
        /// A change is routed to AttachOrDettachSelectionHandler, so the board listens to
        /// SelectionChanged on only the service currently set.
        /// </summary>
        public static readonly DependencyProperty SelectionServiceProperty = DependencyProperty.Register(nameof(SelectionService), typeof(SelectionService),
                typeof(DrawingBoard), new PropertyMetadata(OnSelectionServiceChanged));

        /// <summary>
        /// Handed to every HoverAdorner the board creates.
        /// </summary>
        public static readonly DependencyProperty DIContainerProperty = DependencyProperty.Register(nameof(DIContainer), typeof(IUnityContainer),
            typeof(DrawingBoard), new PropertyMetadata(null));


        /// <summary>
        /// On each change, ShapeContainerChanged builds a MoveHandler for the new container value.
        /// </summary>
        public static readonly DependencyProperty ShapeContainerProperty = DependencyProperty.Register(nameof(ShapeContainer), typeof(ShapeContainer),
            typeof(DrawingBoard), new PropertyMetadata(ShapeContainerChanged));

        /// <summary>
        /// Supplies the Overlay shown for the crop tool and the StyleService notified when a drawn
        /// shape is finished.
        /// </summary>
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register(nameof(Context), typeof(AnnotatingContext),
            typeof(DrawingBoard), new PropertyMetadata(null));

        // fields
        private ShapeBox _box;
        /// <summary>
        /// Shape that currently carries the hover adorner, so the next mouse move or selection
        /// change can remove it.
        /// </summary>
        private ShapeBox _lastMouseOver;
        /// <summary>
        /// One buffer reused by every hit test: each call to GetHitBoxTestResult clears it, so a
        /// list returned earlier changes under its caller.
        /// </summary>
        private readonly List<ShapeBox> _hitTestResult = new List<ShapeBox>();
        /// <summary>
        /// Weak references let boards be garbage-collected even though this static list outlives
        /// them; dead entries are pruned on each shape click.
        /// </summary>
        private static readonly List<WeakReference<DrawingBoard>> _boards = new List<WeakReference<DrawingBoard>>();

        // constructors
        static DrawingBoard()
        {
            // A class handler fires for every ShapeBox click in the application, and it is passed
            // on to the board that holds the clicked shape.
            EventManager.RegisterClassHandler(typeof(ShapeBox), ShapeBox.ClickEvent,
                new MouseButtonEventHandler(OnAnyShapeClicked));
        }

        public DrawingBoard()
        {
            // Registers the board so the class-wide click handler can route clicks to it.
            _boards.Add(new WeakReference<DrawingBoard>(this));

            this.EventSource = this;
        }

        private static void OnAnyShapeClicked(object sender, MouseButtonEventArgs e)
        {
            // Drops references whose board has already been collected.
            _boards.RemoveAll(x => !x.TryGetTarget(out _));
            foreach (var reference in _boards.ToList())
            {
                // A click reaches a board only when the shape is a direct child of the board
                // itself (where free-draw shapes go) or of its ShapeContainer.
                if (reference.TryGetTarget(out var board) && sender is UIElement shape &&
                    (board.Children.Contains(shape) || board.ShapeContainer?.Children.Contains(shape) == true))
                {
                    board.OnShapeClicked(sender, e);
                }
            }
        }

        // properties
        public AnnotateBoardViewModel ViewModel => (AnnotateBoardViewModel)DataContext;

        /// <summary>
        /// Setting it subscribes to the new tools' ToolChanged and unsubscribes from the old ones.
        /// </summary>
        public ToolsViewModel ToolsService
        {
            get => (ToolsViewModel)GetValue(ToolsServiceProperty);
            set => SetValue(ToolsServiceProperty, value);
        }

        public SelectionService SelectionService
        {
            get => (SelectionService)GetValue(SelectionServiceProperty);
            set => SetValue(SelectionServiceProperty, value);
        }
        /// <summary>
        /// Drawing is switched by hit-test visibility: while it is false, WPF sends the board no
        /// mouse input, so no drags, hovering or selection happen.
        /// </summary>
        internal void EnableDrawing()
        {
            IsHitTestVisible = true;
        }

        internal void DisableDrawing()
        {
            IsHitTestVisible = false;
        }

        public bool IsLocked { get; private set; }

        /// <summary>
        /// Locked shapes are skipped by HitTestResultCallback, so they can no longer be hovered or
        /// chosen by clicking.
        /// </summary>
        internal void LockShapes()
        {
            foreach (var item in GetShapes())
            {
                item.IsLocked = true;
            }
        }

        internal void UnlockShapes()
        {
            foreach (var item in GetShapes())
            {
                item.IsLocked = false;
            }
        }

        public IEnumerable<ShapeBox> GetShapes()
        {
            // The match is on the exact type, so the crop shape never counts as a shape, but a
            // subclass of CropShape would.
            return ShapeContainer.Children.OfType<ShapeBox>().Where(x => x.GetType() != typeof(CropShape));
        }

        public IUnityContainer DIContainer
        {
            get => (IUnityContainer)GetValue(DIContainerProperty);
            set => SetValue(DIContainerProperty, value);
        }


        public ShapeContainer ShapeContainer
        {
            get { return (ShapeContainer)GetValue(ShapeContainerProperty); }
            set { SetValue(ShapeContainerProperty, value); }
        }

        /// <summary>
        /// The MoveHandler gets the board and the new container; no reference to it is kept here.
        /// </summary>
        private static void ShapeContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            new MoveHandler((DrawingBoard)d, (ShapeContainer)e.NewValue);
        }

        /// <summary>
        /// Forwards to SelectionService: with no service, it reads null and writes are dropped.
        /// </summary>
        public ShapeBox CurrentSelection
        {
            get => SelectionService?.CurrentSelection;
            set
            {
                if (SelectionService == null) { return; }
                SelectionService.CurrentSelection = value;
            }
        }


        private static void OnToolsServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DrawingBoard)d).AttachOrDettachStyleHandler(e);
        }

        private static void OnSelectionServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DrawingBoard)d).AttachOrDettachSelectionHandler(e);
        }

        public AnnotatingContext Context
        {
            get => (AnnotatingContext)GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        /// <summary>
        /// Subscribes before unsubscribing, so replacing a service with itself is a no-op on
        /// listeners only when old and new differ.
        /// </summary>
        private void AttachOrDettachSelectionHandler(DependencyPropertyChangedEventArgs e)
        {
            var newValue = (SelectionService)e.NewValue;
            var previousValue = (SelectionService)e.OldValue;
            if (newValue != null)
            {
                newValue.SelectionChanged += SelectionChanged;
            }
            if (previousValue != null)
            {
                previousValue.SelectionChanged -= SelectionChanged;
            }
        }

        /// <summary>
        /// Overridden without calling base, so mouse-move preview handling in the base layer does
        /// not run.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
        }

        void NoMoveAdornerMouseMove(object sender, MouseEventArgs e) { OnMouseMove(e); }

        void OnMoveAdornerMouseDown(object sender, MouseButtonEventArgs e) => OnMouseDown(e);

        // eventhnadlers
        void OnShapeClicked(object sender, MouseButtonEventArgs e)
        {
            RefreshSelection(e);
        }

        /// <summary>
        /// Whatever selection results, the hover outline is cleared and forgotten so the next mouse
        /// move starts fresh.
        /// </summary>
        void SelectionChanged(object sender, OldNewEventArgs<ShapeBox, ShapeBox> e)
        {
            RemoveHoverAdorner(_lastMouseOver);
            _lastMouseOver = null;
        }

        /// <summary>
        /// A press on a point with no unlocked shape clears the selection; presses on a shape leave
        /// selection to the click and mouse-up handlers.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            DebugConsole.MethodCall();
            base.OnPreviewMouseDown(e);
            if (e.ButtonState == MouseButtonState.Pressed &&
                GetHitBoxTestResult(e).FirstOrDefault() == null)
            {
                CurrentSelection = null;
            }
        }
        /// <summary>
        /// Hover feedback is updated only while neither the left nor the right button is down, so
        /// it does not flicker during drags.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed)
            {
                var result = GetHitBoxTestResult(e);
                // With no selection this is false, because the hit list never holds null.
                if (result.Contains(CurrentSelection))
                {
                    RemoveHoverAdorner(CurrentSelection);
                    Cursor = Cursors.SizeAll;
                }
                else
                {
                    // Hit testing reports the top-most visual first, so the front shape under the
                    // pointer gets the hover outline.
                    RemoveHoverAdorner(_lastMouseOver);
                    _lastMouseOver = result.FirstOrDefault();
                    if (_lastMouseOver != null)
                    {
                        // Returns before adding an adorner; the cursor stays as RemoveHoverAdorner
                        // left it.
                        if (!_lastMouseOver.IsHoverable) { return; }
                        // add the new adorner
                        var layer = AdornerLayer.GetAdornerLayer(this);
                        layer.Add(new HoverAdorner(DIContainer, _lastMouseOver));
                        Cursor = Cursors.Hand;
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
                }
            }
        }

        /// <summary>
        /// Only adorners whose exact type is HoverAdorner are removed, so other adorners on the
        /// shape, such as selection handles, stay in place.
        /// </summary>
        private void RemoveHoverAdorner(ShapeBox source)
        {
            if (source != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    var adorners = layer.GetAdorners(source);
                    if (adorners != null)
                    {
                        foreach (var adorner in adorners.Where(x => typeof(HoverAdorner) == x.GetType()))
                        {
                            layer.Remove(adorner);
                        }
                    }
                }

                // The cursor is reset only when a shape was given; a null source changes nothing.
                Cursor = Cursors.Arrow;
            }
        }
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {

            DebugConsole.MethodCall();
            // this works as when a click happens on empty space the selection needs to be nulled
            if (!IsBusy && e.LeftButton != MouseButtonState.Pressed && ToolsService.SelectedTool.Key != ToolKey.Text)
            {
                // The Text tool is excluded because OnDragStart already selects the text shape it
                // creates.
                RefreshSelection(e);
            }

            base.OnPreviewMouseUp(e);
        }

        /// <summary>
        /// Each click moves the selection one step deeper through the shapes stacked under the
        /// pointer and wraps to the front. For hits [A, B, C]: selection B gives index 2, so C;
        /// selection C gives 3, not below 3, so A; a selection not under the pointer gives IndexOf
        /// -1 + 1 = 0, so A.
        /// </summary>
        public void RefreshSelection(MouseButtonEventArgs e)
        {
            var shapes = GetHitBoxTestResult(e);
            // With no hits, the steps below end at FirstOrDefault, which also yields null.
            if (shapes.Count == 0)
            {
                CurrentSelection = null;
            }

            var index = shapes.IndexOf(CurrentSelection) + 1;
            if (index < shapes.Count)
            {
                CurrentSelection = shapes[index];
            }
            else
            {
                CurrentSelection = shapes.FirstOrDefault();
            }
        }

        public List<ShapeBox> GetHitBoxTestResult(MouseEventArgs e)
        {
            // The result list is shared, so it is emptied before each test.
            _hitTestResult.Clear();
            var point = e.GetPosition(this);
            // The position is converted to container coordinates because the hit test runs against
            // ShapeContainer.
            point = TranslatePoint(point, ShapeContainer);
            VisualTreeHelper.HitTest(ShapeContainer, HitTestFilterCallback, HitTestResultCallback,
                new PointHitTestParameters(point));

            return _hitTestResult;
        }

        /// <summary>
        /// Continue is returned in every case so all stacked shapes under the point are collected,
        /// not just the top one.
        /// </summary>
        private HitTestResultBehavior HitTestResultCallback(HitTestResult result)
        {
            var hitTestResult = HitTestResultBehavior.Continue;
            if (result.VisualHit is ShapeBox shape)
            {
                // Locked shapes are left out of the results.
                if (shape.IsLocked) { return hitTestResult; }
                _hitTestResult.Add(shape);
            }

            return hitTestResult;
        }

        /// <summary>
        /// Only the board, the container and ShapeBox visuals are descended into; anything else is
        /// skipped with its children. A shape therefore counts only when the ShapeBox visual itself
        /// is hit.
        /// </summary>
        private HitTestFilterBehavior HitTestFilterCallback(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget is ShapeBox || potentialHitTestTarget is DrawingBoard || potentialHitTestTarget is ShapeContainer)
            {
                return HitTestFilterBehavior.Continue;
            }

            return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
        }

        /// <summary>
        /// Unsubscribes the previous tools first so one board never handles ToolChanged from two
        /// sources.
        /// </summary>
        private void AttachOrDettachStyleHandler(DependencyPropertyChangedEventArgs e)
        {
            var previousValue = (ToolsViewModel)e.OldValue;
            if (previousValue != null)
            {
                previousValue.ToolChanged -= ToolsService_ToolChanged;
            }

            var newValue = (ToolsViewModel)e.NewValue;
            if (newValue == null)
            {
                return;
            }

            newValue.ToolChanged += ToolsService_ToolChanged;
        }

        /// <summary>
        /// Switching tool clears the selection; the crop tool shows the overlay, and every other
        /// tool hides it.
        /// </summary>
        private void ToolsService_ToolChanged(object sender, OldNewEventArgs<ITool<ShapeBox>, ITool<ShapeBox>> e)
        {
            CurrentSelection = null;

            if (e.NewValue is CropTool)
            {
                Context.Overlay.Show(null);
            }
            else
            {
                Context.Overlay.Hide();
            }
        }

        /// <summary>
        /// After the base setter runs, the board's current cursor is copied to the selected shape
        /// so both show the same one.
        /// </summary>
        public override bool IsMoving
        {
            get => base.IsMoving;
            set
            {
                base.IsMoving = value;
                if (CurrentSelection != null)
                {
                    CurrentSelection.Cursor = Cursor;
                }
            }
        }

        public override bool IsDrawing
        {
            get => base.IsDrawing;
            protected set
            {
                base.IsDrawing = value;
                if (CurrentSelection != null)
                {
                    CurrentSelection.Cursor = Cursor;
                }
            }
        }

        /// <summary>
        /// Expects _box to hold the shape created during this drag by OnDragResize.
        /// </summary>
        protected override void OnDragEnd(Rect? area)
        {
            if (CurrentSelection != null)
            {
                // ensures the current shape is also released from capture
                CurrentSelection.ReleaseMouseCapture();
            }

            // Finishes the shape in order: hide its size info, apply the final area, then mark it
            // created; the style service is notified last.
            _box.HideShapeInfo();
            _box.OnDragEnd(area);
            _box.Created();
            Context.StyleService.HandleStyleChanged();

            // don't hold on to the reference
            _box = null;

            base.OnDragEnd(area);
        }

        /// <summary>
        /// For the Text tool, the shape is created on press rather than on resize, and the drag is
        /// not used to size it.
        /// </summary>
        protected override void OnDragStart(Point? start)
        {
            base.OnDragStart(start);

            if (ToolsService.SelectedTool.Key == ToolKey.Text)
            {
                IsDrawing = true;

                // The cast below expects the Text tool to create a TextShape.
                _box = ToolsService.CreateShape(Context);
                ShapeContainer.Children.Add(_box);

                // Start and end are the same point, placing the text shape at the press position
                // with no dragged size.
                _box.OnDrag(TranslatePoint(start.Value, ShapeContainer), TranslatePoint(start.Value, ShapeContainer));

                // open the textbox straight away so the user can type
                var textBox = (TextShape)_box;
                // Placeholder text gives the box some width before the user types.
                textBox._output.Text = "   ";
                textBox.SwitchToEditMode(true);

                // Forces a layout pass so the box is measured before it becomes the selection.
                textBox.UpdateLayout();

                CurrentSelection = textBox;

                // Drawing is turned off and _box released at once, because a text shape needs no
                // further drag updates.
                IsDrawing = false;
                _box = null;
            }
        }

        /// <summary>
        /// Moving an existing shape also produces resize events; these are ignored here so no new
        /// shape is drawn.
        /// </summary>
        protected override void OnDragResize(Point start, Point end, bool proportional)
        {
            if (IsMoving)
            {
                return;
            }

            // The first resize of a drag only creates and adds the shape, then returns, so its
            // points and the base call are skipped for that event.
            if (_box == null)
            {
                _box = ToolsService.CreateShape(Context);
                // Free-draw shapes go on the board itself, so GetShapes, which reads only the
                // container, does not list them.
                if (_box is FreeDrawCanvasShape)
                {
                    Children.Add(_box);
                }
                else
                {
                    ShapeContainer.Children.Add(_box);
                }

                // The size info shown here is hidden again in OnDragEnd.
                _box.ShowShapeInfo();
                return;
            }
            else
            {
                // Both points are converted from board to container coordinates, where the shape
                // lives.
                _box.OnDrag(TranslatePoint(start, ShapeContainer), TranslatePoint(end, ShapeContainer));
            }

            base.OnDragResize(start, end, proportional);
        }
    }
}

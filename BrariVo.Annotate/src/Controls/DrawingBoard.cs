/*
 * Hosts annotation shapes on a layer derived from DraggableLayer and turns mouse input into
 * drawing, hovering and selecting shapes. A drag from the base class runs through OnDragStart,
 * OnDragResize and OnDragEnd: the first resize creates a shape from the selected tool, later
 * resizes reshape it, and the end finalizes it, while the text tool creates its shape at drag
 * start instead. Selection lives in the bound SelectionService. Hit tests on ShapeContainer
 * collect the unlocked shapes under the pointer and drive hover outlines, click cycling and
 * deselection. A static list of weak references routes ShapeBox clicks to the board that holds the
 * shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;
using BrariVo.Annotate.Adorners;
using BrariVo.Annotate.Services;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Tools;
using BrariVo.Annotate.Utilities;
using BrariVo.Annotate.ViewModels;
using BrariVo.Data.Models;
using BrariVo.Data.Services;

namespace BrariVo.Annotate.Controls
{
    public class DrawingBoard : DraggableLayer
    {
        #region  DependencyProperty registration

        /// <summary>
        /// A change rewires the ToolChanged subscription from the old tools view model to the new
        /// one.
        /// </summary>
        public static readonly DependencyProperty ToolsServiceProperty =
          DependencyProperty.Register("ToolsService", typeof(ToolsViewModel), typeof(DrawingBoard), new PropertyMetadata(OnToolsServiceChanged));

        /// <summary>
        /// A change rewires the SelectionChanged subscription from the old service to the new one.
        /// </summary>
        public static readonly DependencyProperty SelectionServiceProperty =
         DependencyProperty.Register("SelectionService", typeof(SelectionService), typeof(DrawingBoard), new PropertyMetadata(OnSelectionServiceChanged));

        public static readonly DependencyProperty DIContainerProperty =
         DependencyProperty.Register("DIContainer", typeof(IUnityContainer), typeof(DrawingBoard), new PropertyMetadata(null));

        /// <summary>
        /// Each change of the container creates a MoveHandler for this board and the newly set
        /// container.
        /// </summary>
        public static readonly DependencyProperty ShapeContainerProperty =
           DependencyProperty.Register("ShapeContainer", typeof(ShapeContainer), typeof(DrawingBoard), new PropertyMetadata(ShapeContainerChanged));

        /// <summary>
        /// Supplies the overlay shown or hidden on tool changes and the style service refreshed at
        /// drag end, so it must be set before either happens.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
          DependencyProperty.Register("Context", typeof(AnnotatingContext), typeof(DrawingBoard), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Shape being created by the current drag: set by the first OnDragResize call, finalized
        /// and cleared in OnDragEnd, null between drags.
        /// </summary>
        private ShapeBox _box;

        /// <summary>
        /// One list reused by every hit test; GetHitBoxTestResult clears and refills it.
        /// </summary>
        private List<ShapeBox> _hitTestResult = new List<ShapeBox>();
        /// <summary>
        /// Shape that last received a hover adorner, so the next move or selection change can
        /// remove it.
        /// </summary>
        private ShapeBox _lastMouseOver;

        /// <summary>
        /// Every constructed board, held weakly so the static list does not keep boards alive; dead
        /// entries are pruned on each shape click.
        /// </summary>
        private static readonly List<WeakReference<DrawingBoard>> _boards = new List<WeakReference<DrawingBoard>>();

        static DrawingBoard()
        {
            // Registered once per type rather than per instance, so every ShapeBox click in the
            // application reaches OnAnyShapeClicked, which then picks the owning boards.
            EventManager.RegisterClassHandler(typeof(ShapeBox), ShapeBox.ClickEvent, new MouseButtonEventHandler(OnAnyShapeClicked));
        }

        private static void OnAnyShapeClicked(object sender, MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            DrawingBoard board;
            // Drops references whose board has been collected before routing the click.
            _boards.RemoveAll(x => !x.TryGetTarget(out board));
            // Iterates a copy, so _boards can change while the handlers run without breaking the
            // loop.
            foreach (var reference in _boards.ToList())
            {
                // A shape counts as owned when it sits in the board's ShapeContainer or directly
                // in the board's Children, where OnDragResize places FreeDrawCanvasShape
                // instances.
                if (element != null && reference.TryGetTarget(out board) &&
                    ((board.ShapeContainer != null && board.ShapeContainer.Children.Contains(element)) || board.Children.Contains(element)))
                {
                    board.OnShapeClicked(sender, e);
                }
            }
        }

        public DrawingBoard()
        {
            // A single class handler is registered for all boards; a click on a ShapeBox reaches
            // the board that holds that shape.
            _boards.Add(new WeakReference<DrawingBoard>(this));
            EventSource = this;
        }

        /// <summary>
        /// Casts DataContext, so it yields null when there is none and throws if the DataContext is
        /// another type.
        /// </summary>
        public AnnotateBoardViewModel ViewModel
        {
            get { return (AnnotateBoardViewModel)DataContext; }
        }

        public ToolsViewModel ToolsService
        {
            get { return (ToolsViewModel)GetValue(ToolsServiceProperty); }
            set { SetValue(ToolsServiceProperty, value); }
        }

        public SelectionService SelectionService
        {
            get { return (SelectionService)GetValue(SelectionServiceProperty); }
            set { SetValue(SelectionServiceProperty, value); }
        }

        /// <summary>
        /// Toggling hit-test visibility decides whether the board receives mouse input at all, and
        /// with it drawing and selection.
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

        internal void LockShapes()
        {
            foreach(var i in GetShapes())
            {
                i.IsLocked = true;
            }
        }

        internal void UnlockShapes()
        {
            foreach (var i in GetShapes())
            {
                i.IsLocked = false;
            }
        }

        /// <summary>
        /// Excludes only shapes whose exact type is CropTool; subclasses of it are still returned.
        /// Requires ShapeContainer to be set.
        /// </summary>
        public IEnumerable<ShapeBox> GetShapes()
        {
            return ShapeContainer.Children.OfType<ShapeBox>().Where(x=>x.GetType() != typeof(CropTool));
        }

        public IUnityContainer DIContainer
        {
            get { return (IUnityContainer)GetValue(DIContainerProperty); }
            set { SetValue(DIContainerProperty, value); }
        }

        public ShapeContainer ShapeContainer
        {
            get { return (ShapeContainer)GetValue(ShapeContainerProperty); }
            set { SetValue(ShapeContainerProperty, value); }
        }

        private static void ShapeContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var moveService = new MoveHandler((DrawingBoard) d, (ShapeContainer)e.NewValue);
        }
        
        /// <summary>
        /// Reads and writes go through SelectionService; without a service the getter returns null
        /// and the setter does nothing.
        /// </summary>
        public ShapeBox CurrentSelection
        {
            get
            {
              return SelectionService?.CurrentSelection;
            }
            set
            {
                if (SelectionService == null)
                    return;

                SelectionService.CurrentSelection = value;
            }
        }

        private static void OnToolsServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (DrawingBoard)d;

            obj.AttachOrDettachStyleHandler(e);
        }

        private static void OnSelectionServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (DrawingBoard)d;

            obj.AttachOrDettachSelectionHandler(e);
        }

        public AnnotatingContext Context
        {
            get { return (AnnotatingContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }
        
        private void AttachOrDettachSelectionHandler(DependencyPropertyChangedEventArgs e)
        {
            var newValue = (SelectionService)e.NewValue;
            var oldValue = (SelectionService)e.OldValue;

            if (newValue != null)
            {
                newValue.SelectionChanged += SelectionChanged;
            }

            if (oldValue != null)
            {
                oldValue.SelectionChanged -= SelectionChanged;
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // disable the selection stuff from DraggableLayer, since
            // we handle those things ourselves in the associated tool useage
        }

        private void NoMoveAdornerMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        private void OnMoveAdornerMouseDown(object sender, MouseButtonEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// A click on a shape runs the same cycling selection as a mouse release.
        /// </summary>
        private void OnShapeClicked(object sender, MouseButtonEventArgs e)
        {
            RefreshSelection(e);
        }

        /// <summary>
        /// Removes the hover outline of the last hovered shape so it does not stay visible after
        /// the selection moves.
        /// </summary>
        private void SelectionChanged(object sender, OldNewEventArgs<ShapeBox,ShapeBox> e)
        {
            RemoveHoverAdorner(_lastMouseOver);
            _lastMouseOver = null;
        }

        /// <summary>
        /// A press on a point where no unlocked shape is hit clears the selection; locked shapes
        /// are ignored by the hit test, so pressing on one also deselects.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            DebugConsole.MethodCall();
            base.OnPreviewMouseDown(e);

            if (e.ButtonState != MouseButtonState.Pressed)
                return;

            var result = GetHitBoxTestResult(e);
            if(result.FirstOrDefault() ==  null)
            {
                this.CurrentSelection = null;
            }
            
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            DebugConsole.MethodCall();
            base.OnMouseMove(e);

            // Hover feedback runs only while no button is held, so it does not interfere with
            // drags.
            if (e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed)
            {
                var result = GetHitBoxTestResult(e);

                // Over the selected shape the hover outline is removed and the move cursor shown,
                // since that shape already has its own selection feedback.
                if(result.Contains(CurrentSelection))
                {
                    RemoveHoverAdorner(this.CurrentSelection);
                    Cursor = Cursors.SizeAll;
                    return;
                }

                RemoveHoverAdorner(_lastMouseOver);
                // The hit test reports shapes from top to bottom, so the first entry is the
                // topmost shape under the pointer.
                _lastMouseOver = result.FirstOrDefault();
                
                if (_lastMouseOver != null)
                {
                    // A non-hoverable shape is still remembered but gets no adorner, and the
                    // cursor is left unchanged.
                    if (_lastMouseOver.IsHoverable == false)
                        return;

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

        /// <summary>
        /// Does nothing for null; otherwise removes the shape's hover adorners and resets the
        /// cursor to the arrow even when no adorner layer is found.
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
                        // Matches the exact HoverAdorner type only, so other adorners on the
                        // shape, such as resize handles, stay in place.
                        foreach (var adorner in adorners.Where(x => typeof(HoverAdorner) == x.GetType()))
                        {
                            layer.Remove(adorner);
                        }
                    }
                }

                Cursor = Cursors.Arrow;

            }
        }
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            DebugConsole.MethodCall();
            // Reselects on release of the left button unless the board is busy or the text tool is
            // active, whose drag start already selects the new text shape.
            if (!IsBusy && e.LeftButton != MouseButtonState.Pressed && ToolsService.SelectedTool.Key != ToolKey.Text)
            {
                RefreshSelection(e);
            }

            base.OnPreviewMouseUp(e);
        }

        /// <summary>
        /// Cycles through overlapping shapes under the pointer: with hits [A, B, C] and B selected,
        /// IndexOf gives 1, so i = 2 selects C; with C selected, i = 3 is not below 3, so it wraps
        /// to A; a selection not under the pointer gives -1 + 1 = 0, selecting A. With no hits,
        /// FirstOrDefault also leaves the selection null.
        /// </summary>
        public void RefreshSelection(MouseButtonEventArgs e)
        {
            var result = GetHitBoxTestResult(e);

            if (result.Count == 0)
            {
                this.CurrentSelection = null;
            }

            var i = result.IndexOf(CurrentSelection) + 1;
            
            if (i < result.Count)
            {
                this.CurrentSelection = result[i];
            }
            else
            {
                this.CurrentSelection = result.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the shared _hitTestResult list, so a later call clears and refills the same
        /// instance a caller may still hold.
        /// </summary>
        public List<ShapeBox> GetHitBoxTestResult(MouseEventArgs e)
        {
            _hitTestResult.Clear();

            var pointRelativeToDrawingBoard = e.GetPosition(this);
            // The mouse position is taken relative to the board and translated because the hit
            // test runs in ShapeContainer coordinates.
            var shapeContainerHitTestPoint = TranslatePoint(pointRelativeToDrawingBoard, ShapeContainer);

            VisualTreeHelper.HitTest(ShapeContainer,
                HitTestFilterCallback,
                HitTestResultCallback,
                new PointHitTestParameters(shapeContainerHitTestPoint));
            
            return _hitTestResult;
        }
        
        /// <summary>
        /// Always continues so every stacked shape under the point is collected, not just the
        /// topmost one.
        /// </summary>
        private HitTestResultBehavior HitTestResultCallback(HitTestResult result)
        {
            var returnValue = HitTestResultBehavior.Continue;

            if (result.VisualHit is ShapeBox)
            {
                // ignore locked shapes
                if (((ShapeBox)result.VisualHit).IsLocked)
                    return returnValue;

                _hitTestResult.Add((ShapeBox)result.VisualHit);
            }

            return returnValue;
        }
        /// <summary>
        /// Only the board, the container and ShapeBox elements are descended into; any other
        /// visual, including the inner visuals of a ShapeBox, is skipped together with its subtree,
        /// so a hit must land on a ShapeBox itself.
        /// </summary>
        private HitTestFilterBehavior HitTestFilterCallback(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget is ShapeBox || potentialHitTestTarget is DrawingBoard || potentialHitTestTarget is ShapeContainer)
            {
                return HitTestFilterBehavior.Continue;
            }

            return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
        }

        private void AttachOrDettachStyleHandler(DependencyPropertyChangedEventArgs e)
        {
            var preTool = (ToolsViewModel)e.OldValue;
            
            if (preTool != null)
            {
                preTool.ToolChanged -= ToolsService_ToolChanged;
            }

            var curTool = (ToolsViewModel)e.NewValue;

            if (curTool == null)
            {
                return;
            }

            curTool.ToolChanged += ToolsService_ToolChanged;
        }

        /// <summary>
        /// Any tool switch clears the selection. The crop tool shows the context overlay and every
        /// other tool hides it, so a Context must be present.
        /// </summary>
        private void ToolsService_ToolChanged(object sender, OldNewEventArgs<ITool<ShapeBox>, ITool<ShapeBox>> e)
        {
            CurrentSelection = null;

            if (e.NewValue is CropTool)
            {
                this.Context.Overlay.Show(null);
                return;
            }

            this.Context.Overlay.Hide();
        }

        #region DraggableLayer override

        /// <summary>
        /// After the base state changes, the board's cursor is copied to the selected shape so the
        /// shape shows the same cursor while it is under the pointer; IsDrawing does the same.
        /// </summary>
        public override bool IsMoving
        {
            get { return base.IsMoving; }
            set {
                base.IsMoving = value;
                if (CurrentSelection != null)
                {
                    CurrentSelection.Cursor = Cursor;
                }
            }
        }
        

        public override bool IsDrawing
        {
            get { return base.IsDrawing; }
            protected set {
                base.IsDrawing = value;
                if (CurrentSelection != null)
                {
                    CurrentSelection.Cursor = Cursor;
                }
            }
        }

        /// <summary>
        /// Finalizes the shape created by OnDragResize, so _box must be non-null here: it hides the
        /// size info, passes the dragged area, marks the shape created and reapplies styles, then
        /// clears _box for the next drag.
        /// </summary>
        protected override void OnDragEnd(Rect? area)
        {
            if (CurrentSelection != null)
            {
                CurrentSelection.ReleaseMouseCapture();
            }

            this._box.HideShapeInfo();
            this._box.OnDragEnd(area);
            this._box.Created();
            this.Context.StyleService.HandleStyleChanged();

            this._box = null;

            base.OnDragEnd(area);
        }

        protected override void OnDragStart(Point? start)
        {
            base.OnDragStart(start);
            // The text tool creates its shape immediately instead of waiting for OnDragResize.
            if (ToolsService.SelectedTool.Key == ToolKey.Text)
            {
                this.IsDrawing = true;

                this._box = ToolsService.CreateShape(this.Context);
                this.ShapeContainer.Children.Add(this._box);

                // Passing the start point as both ends places the text shape at the press position
                // with no dragged size; start must have a value.
                this._box.OnDrag(TranslatePoint(start.Value, ShapeContainer), TranslatePoint(start.Value, ShapeContainer));

                // The cast assumes CreateShape returns a TextShape while the text tool is
                // selected.
                var txt = (TextShape)this._box;
                // Seeds the text with three spaces before editing begins.
                txt._output.Text = "   ";
                txt.SwitchToEditMode(true);
                // Forces layout so the shape has its size before it is selected.
                txt.UpdateLayout();
                
                CurrentSelection = txt;
                this.IsDrawing = false;
                // Cleared so later drag callbacks do not treat the text shape as the shape in
                // progress.
                _box = null;
            }
        }

        protected override void OnDragResize(Point start, Point end, bool proportional)
        {
            // Drags that move existing shapes must not create new ones.
            if (IsMoving)
                return;

            // The first resize event of a drag only creates and adds the shape and shows its size
            // info; sizing starts with the next event.
            if (_box == null)
            {
                _box = ToolsService.CreateShape(Context);

                // handle stray annotations
                if (_box is FreeDrawCanvasShape)
                {
                    Children.Add(_box);
                }
                else
                {
                    ShapeContainer.Children.Add(_box);
                }

                _box.ShowShapeInfo();
                return;
            }

            // Both points are translated into ShapeContainer coordinates, where the shape is
            // positioned.
            _box.OnDrag(TranslatePoint(start, ShapeContainer), TranslatePoint(end, ShapeContainer));

            base.OnDragResize(start, end, proportional);
        }
        #endregion
    }
}

/*
 * Lets the user drag a placed shape on the board through preview mouse events, which tunnel ahead
 * of the board's own handling. Its three handlers live on the board while drawing is enabled and
 * move to the shape container once a drag starts, with drawing disabled. Mouse down picks the hit
 * shape, starts a move and records positions. Each move shifts the shape by the pointer's change
 * since the last event. Mouse up releases capture, completes the move and re-enables drawing.
 */
using BrariVo.Annotate.Controls;
using BrariVo.Annotate.Shapes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVo.Annotate.Utilities
{    
    /// <summary>
    /// Creates a desired behaviour for the Drawing Board on start up.  
    /// Custom mouse handlers have precedence over Drawing Board's ones, 
    /// allowing for interaction with the shapes before they're dropped on the board.
    /// </summary>
    public class MoveHandler
    {
        private DrawingBoard _board;
        private ShapeContainer _container;

        /// <summary>
        /// Set only when mouse down lands on a hit shape; mouse move ignores drags unless it is
        /// true.
        /// </summary>
        private bool _isMovingInitialized;
        private bool _isDoubleClicked;

        /// <summary>
        /// The shape's Canvas position and the pointer's position in board coordinates at the last
        /// handled event; each move updates both pairs, so each delta covers only the latest step.
        /// </summary>
        private double x_shape;
        private double x_canvas;
        private double y_shape;
        private double y_canvas;

        public MoveHandler(DrawingBoard board, ShapeContainer shape)
        {
            _board = board;
            _container = shape;
            // Starts in drawing mode, with the handlers attached to the board.
            EnableDrawing();
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only while the board reports busy.
            if (_board.IsBusy)
            {
                _board.IsMoving = false;
                if (_board.CurrentSelection != null)
                {
                    _board.CurrentSelection.ReleaseMouseCapture();                    
                    // Completion and the return to drawing mode happen only once the left button
                    // is up; releasing another button just drops capture.
                    if ((e.LeftButton == MouseButtonState.Released))
                    {
                        _board.CurrentSelection.MoveCompleted();                        
                        EnableDrawing();                        
                    }
                }
            }
        }        

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DebugConsole.MethodCall();

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // When several boxes are hit, the current selection wins over the first hit, so a
                // click on overlapping shapes keeps dragging the selected one; a click on empty
                // space sets the selection to null.
                List<ShapeBox> hitResults = _board.GetHitBoxTestResult(e);
                ShapeBox item = hitResults.FirstOrDefault();

                if(hitResults.Contains(_board.CurrentSelection))
                {
                    item = _board.CurrentSelection;
                }
                else
                {
                    _board.CurrentSelection = item;
                }

                if (item != null)
                {
                    // A double-click is marked handled so the board does not act on it too, and
                    // the shape still goes on to start a move.
                    _isDoubleClicked = e.ClickCount == 2;                    
                    if (_isDoubleClicked)
                    {
                        e.Handled = true;
                        item.DoubleClicked();
                    }

                    if (hitResults.Contains(item))
                    {    
                        _isMovingInitialized = true;
                        item.MoveStarted();

                        // Canvas.GetLeft and GetTop return NaN when no position is set, and NaN
                        // would carry through every later step.
                        x_shape = Canvas.GetLeft(item);
                        x_canvas = Mouse.GetPosition(_board).X;
                        y_shape = Canvas.GetTop(item);
                        y_canvas = Mouse.GetPosition(_board).Y;

                        // Marking the event handled keeps the board's own mouse-down logic from
                        // running on this click.
                        e.Handled = true;
                    }
                    else
                    {
                        _isMovingInitialized = false;
                        EnableDrawing();
                    }
                }
            }
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            DebugConsole.MethodCall();

            ShapeBox item = _board.CurrentSelection;
            // Drags are ignored while the board is drawing a new shape.
            if (e.LeftButton == MouseButtonState.Pressed && !_board.IsDrawing)
            {
                // A locked selection is never moved; with a null selection the branch is entered
                // only to fall back to drawing mode.
                if ((item == null || !(item.IsLocked)) && _isMovingInitialized)
                {
                    _board.IsMoving = true;

                    _board.UpdateLayout();
                    DisableDrawing();                    

                    if (item == null)
                    {
                        _board.IsMoving = false;
                        EnableDrawing();
                        return;
                    }

                    // Capture keeps mouse events going to the shape when the pointer moves quickly
                    // past its edge.
                    if (!(item.IsMouseCaptured))
                    {
                        item.CaptureMouse();
                    }     
                    
                    _board.IsMoving = true;

                    // If the pointer is not over the shape, the drag is dropped and drawing mode
                    // returns.
                    if(!item.IsMouseOver)
                    {
                        _board.IsMoving = false;
                        EnableDrawing();
                        return;
                    }

                    var x_moutPos = Mouse.GetPosition(_board).X;
                    var y_moutPos = Mouse.GetPosition(_board).Y;

                    var oldP = new Point(x_shape, y_shape);

                    // Example: shape x 100, last pointer x 40, pointer now 55. Then x_shape
                    // becomes 115 and x_canvas becomes 55, and delta is old minus new, giving X of
                    // -15; Move receives the negative of the pointer's shift.
                    x_shape = x_shape + x_moutPos - x_canvas;
                    x_canvas = x_moutPos;

                    y_shape = y_shape + y_moutPos - y_canvas;
                    y_canvas = y_moutPos;

                    var tstP = new Point(x_shape, y_shape);
                    Vector delta = oldP - tstP;

                    item.Move(delta);

                    e.Handled = true;
                }
            }
        }

        private void DettachHandlers(UIElement element)
        {
            element.PreviewMouseDown -= OnPreviewMouseDown;
            element.PreviewMouseMove -= OnPreviewMouseMove;
            element.PreviewMouseUp -= OnPreviewMouseUp;
        }

        private void AttachHandlers(UIElement element)
        {            
            element.PreviewMouseDown += OnPreviewMouseDown;
            element.PreviewMouseMove += OnPreviewMouseMove;
            element.PreviewMouseUp += OnPreviewMouseUp;            
        }

        /// <summary>
        /// Detaching before attaching keeps a handler from being subscribed twice, which would make
        /// each event run it twice.
        /// </summary>
        private void DisableDrawing()
        {
            _board.DisableDrawing();
            DettachHandlers(_board);
            DettachHandlers(_container);
            AttachHandlers(_container);
        }

        /// <summary>
        /// Mirror of DisableDrawing: the handlers leave the container and return to the board.
        /// </summary>
        private void EnableDrawing()
        {
            _board.EnableDrawing();
            DettachHandlers(_container);
            DettachHandlers(_board);
            AttachHandlers(_board);
        }
    }
}

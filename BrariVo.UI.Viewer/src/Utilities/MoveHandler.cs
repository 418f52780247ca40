/*
 * Lets the user drag shapes on the drawing board with the left mouse button and passes
 * double-clicks to the shape under the pointer. While drawing is enabled the preview mouse
 * handlers sit on the board, and during a drag they move to the shape container; EnableDrawing and
 * DisableDrawing swap them. Mouse down picks the shape and stores the starting shape and pointer
 * positions. Mouse move shifts the selection by each pointer step, and mouse up ends the move and
 * hands control back to drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Utilities;

namespace BrariVo.UI.Viewer.Utilities
{
    public class MoveHandler
    {
        #region Declarations

        private DrawingBoard _board;
        private ShapeContainer _container;
        /// <summary>
        /// Set on mouse down over a shape, and mouse move drags only while it is true.
        /// </summary>
        private bool _isMovingInitialized = false;
        private bool _isDoubleClicked = false;

        /// <summary>
        /// These hold the last shape position and the last pointer position on the board, updated
        /// on each drag step to work out the next step.
        /// </summary>
        private double x_shape;
        private double x_canvas;
        private double y_shape;
        private double y_canvas;

        #endregion

        public MoveHandler(DrawingBoard board, ShapeContainer shape)
        {
            this._board = board;
            this._container = shape;

            // Starts with the handlers on the board so the first click reaches OnPreviewMouseDown.
            EnableDrawing();
        }

        private void OnPreviewMouseUp(Object sender, MouseButtonEventArgs e)
        {
            // e.LeftButton shows the left mouse state at the moment of raising the event.
            if (_board.IsBusy)
            {
                _board.IsMoving = false;

                if (_board.CurrentSelection != null)
                {
                    _board.CurrentSelection.ReleaseMouseCapture();

                    // Capture is released either way, but MoveCompleted and the switch back to
                    // drawing happen only once the left button is up.
                    if (e.LeftButton == MouseButtonState.Released)
                    {
                        _board.CurrentSelection.MoveCompleted();

                        EnableDrawing();
                    }
                }
            }
        }

        private void OnPreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            DebugConsole.MethodCall();
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //Finding the hit point of the user where they clicked their mouse at
                List<ShapeBox> hitResults = _board.GetHitBoxTestResult(e);

                //Finding the first shapebox/object the user clicked at
                ShapeBox selectedItem = hitResults.FirstOrDefault();

                // When several shapes are hit, the current selection is kept if it is among them.
                // Otherwise the first hit becomes the selection, or null when nothing was hit.
                if (hitResults.Contains(_board.CurrentSelection))
                {
                    selectedItem = _board.CurrentSelection;
                }
                else
                {
                    _board.CurrentSelection = selectedItem;
                }

                if (selectedItem != null)
                {
                    // The double-click is handled here and the code still goes on to start a move.
                    _isDoubleClicked = e.ClickCount == 2;

                    if (_isDoubleClicked)
                    {
                        e.Handled = true;
                        selectedItem.DoubleClicked();
                    }

                    if (hitResults.Contains(selectedItem))
                    {
                        _isMovingInitialized = true;
                        selectedItem.MoveStarted();

                        // The canvas positions of the shape and of the pointer on the board are
                        // the baseline for the first drag step.
                        x_shape = Canvas.GetLeft(selectedItem);
                        x_canvas = Mouse.GetPosition(_board).X;

                        y_shape = Canvas.GetTop(selectedItem);
                        y_canvas = Mouse.GetPosition(_board).Y;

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

        private void OnPreviewMouseMove(Object sender, MouseEventArgs e)
        {
            //Grab the current box we are on
            var selectedItem = _board.CurrentSelection;

            //If the left mouse button is being pressed
            if (e.LeftButton == MouseButtonState.Pressed && !_board.IsDrawing)
            {
                // Drags only unlocked shapes, and only after a mouse down that started a move.
                if ((selectedItem == null || selectedItem.IsLocked == false) && _isMovingInitialized == true)
                {
                    //Stop people from drawing at the same time and renable the shape interations
                    _board.IsMoving = true;
                    _board.UpdateLayout();
                    DisableDrawing();

                    //Remove selection don't do anything this method again
                    if (selectedItem == null)
                    {
                        _board.IsMoving = false;
                        EnableDrawing();
                        return;
                    }

                    if (selectedItem.IsMouseCaptured == false)
                    {
                        selectedItem.CaptureMouse();
                    }

                    _board.IsMoving = true;

                    // If the pointer leaves the shape, the drag stops and the handlers go back to
                    // the board.
                    if (selectedItem.IsMouseOver == false)
                    {
                        _board.IsMoving = false;
                        EnableDrawing();
                        return;
                    }

                    double x_current = Mouse.GetPosition(_board).X;
                    double y_current = Mouse.GetPosition(_board).Y;

                    Point p1 = new Point(x_shape, y_shape);

                    // Move receives p1 - p2, the old shape position minus the new one, which is
                    // the negative of the pointer step. With x_shape 100, x_canvas 50 and the
                    // pointer at 60, x_shape becomes 110, x_canvas becomes 60, and the X component
                    // passed is -10.
                    x_shape = x_shape + (x_current - x_canvas);
                    x_canvas = x_current;

                    y_shape = y_shape + (y_current - y_canvas);
                    y_canvas = y_current;

                    Point p2 = new Point(x_shape, y_shape);

                    selectedItem.Move(p1 - p2);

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
        /// Detaching from both elements before attaching keeps a handler from being subscribed
        /// twice, since removing a handler that is not subscribed does nothing.
        /// </summary>
        private void DisableDrawing()
        {
            _board.DisableDrawing();

            //Remove the connections if any for the board and container
            DettachHandlers(_board);
            DettachHandlers(_container);

            //set the connections to this method again
            AttachHandlers(_container);
        }

        private void EnableDrawing()
        {
            _board.EnableDrawing();

            //Remove the connections if any for the container and board
            DettachHandlers(_container);
            DettachHandlers(_board);

            //set the connections to this method again
            AttachHandlers(_board);
        }
    }
}

using System;
using System.Windows;
using System.Windows.Media;
using BrariVo.Annotate.Controls;
using BrariVo.Annotate.Shapes;
using GalaSoft.MvvmLight;

namespace BrariVo.Annotate.Services
{
    /// <summary>
    /// Adds a overlay blocker to the drawing board.
    /// </summary>
    public class BoardOverlayService : ViewModelBase
    {
        /// <summary>
        /// The board is the coordinate space for both rectangles; shape points are translated into
        /// it from the container.
        /// </summary>
        private BrariVo.Annotate.Controls.DrawingBoard _board;
        private ShapeContainer _container;
        private RectangleGeometry _hole;
        private RectangleGeometry _back;
        private ShapeBox _shape;

        #region IsVisible property

        private const string IsVisible_Property = "IsVisible";
        private bool _IsVisible;

        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                Set(IsVisible_Property, ref _IsVisible, value);
            }
        }

        #endregion

        /// <summary>
        /// A new overlay service that adds gray effect and ignores mouse events to board, except shape.
        /// </summary>
        /// <param name="board"></param>
        /// <param name="container"></param>
        public BoardOverlayService(DrawingBoard board, ShapeContainer container)
        {
            _board = board;
            _container = container;
            // Every layout pass of the container recomputes the overlay, so the cutout follows
            // board resizes and shape moves without explicit calls.
            _container.LayoutUpdated += _container_LayoutUpdated;
            // Both geometries are looked up by name once; if the container template lacks "Back"
            // or "Hole", the cast yields null and later refreshes fail.
            _back = (RectangleGeometry)_container.FindName("Back");
            _hole = (RectangleGeometry)_container.FindName("Hole");
        }

        void _container_LayoutUpdated(object sender, EventArgs e)
        {
            RefreshOverlayLocation();
        }

        /// <summary>
        /// Show the effect for given shape.
        /// </summary>
        /// <param name="shape"></param>
        public void Show(ShapeBox shape)
        {
            // Shapes are locked before the overlay appears so no other shape reacts to the mouse
            // while it is dimmed.
            _board.LockShapes();
            IsVisible = true;
            _shape = shape;
            // With no shape the hole collapses to an empty rect, so the whole board is dimmed;
            // otherwise the hole keeps its old rect until the next layout refresh.
            if (_shape == null)
            {
                _hole.Rect = new Rect(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Hide it.
        /// </summary>
        public void Hide()
        {
            _board.UnlockShapes();
            IsVisible = false;
            // Clearing the shape stops later layout passes from moving the hole.
            _shape = null;
        }

        /// <summary>
        /// Refresh the cutout for any shape.
        /// </summary>
        public void RefreshOverlayLocation()
        {
            // The dimmed area always spans the full board, even while hidden, so it is ready when
            // shown.
            _back.Rect = new Rect(0, 0, _board.ActualWidth, _board.ActualHeight);
            if (_shape != null)
            {
                var start = _container.TranslatePoint(_shape.Start, _board);
                var stop = _container.TranslatePoint(_shape.End, _board);
                // Rect built from two points normalizes them, so a shape drawn right-to-left or
                // bottom-up still gives a positive size.
                var hole = new Rect(start, stop);
                // Clipping to the board keeps the hole inside the dimmed area; a shape fully
                // outside gives Rect.Empty.
                _hole.Rect = Rect.Intersect(_back.Rect, hole);
            }
        }
    }
}

/*
 * Keeps an overlay over the drawing board built from two rectangle geometries named "Back" and
 * "Hole" in the shape container. Back covers the whole board and Hole is cut out around one shape.
 * Show locks the board's shapes, raises IsVisible and stores the shape, and Hide reverses all
 * three. Each layout pass of the container calls RefreshOverlayLocation, which resizes Back to the
 * board and moves Hole onto the stored shape, so the hole follows the shape only when layout runs.
 */
using BrariVo.UI.Viewer.Controls;
using BrariVo.UI.Viewer.Shapes;
using GalaSoft.MvvmLight;
using System;
using System.Windows;

namespace BrariVo.UI.Viewer.Services
{
    public class BoardOverlayService : ViewModelBase
    {
        private DrawingBoard _board;
        private ShapeContainer _container;
        private System.Windows.Media.RectangleGeometry _hole;
        private System.Windows.Media.RectangleGeometry _back;
        private ShapeBox _shape;

        public BoardOverlayService(DrawingBoard board, ShapeContainer container)
        {
            _board = board;
            _container = container;
            _container.LayoutUpdated += _container_LayoutUpdated;

            // The geometries are looked up by name in the container's namescope, so the
            // container's markup must define Back and Hole as RectangleGeometry.
            _back = (System.Windows.Media.RectangleGeometry)_container.FindName("Back");
            _hole = (System.Windows.Media.RectangleGeometry)_container.FindName("Hole");
        }

        private void _container_LayoutUpdated(object sender, EventArgs e)
        {
            RefreshOverlayLocation();
        }

        private const string IsVisible_Property = "IsVisible";

        private bool _IsVisible = false;

        public bool IsVisible
        {
            get { return _IsVisible; }
            set
            {
                Set(IsVisible_Property, ref _IsVisible, value);
            }
        }

        public void Show(ShapeBox shape)
        {
            _board.LockShapes();
            IsVisible = true;
            _shape = shape;

            // Clear whole focused area
            if (_shape == null)
            {
                // With no shape there is nothing to reveal, so the hole collapses to zero size and
                // the overlay covers the whole board.
                _hole.Rect = new Rect(0, 0, 0, 0);
            }
        }

        public void Hide()
        {
            _board.UnlockShapes();
            IsVisible = false;
            _shape = null;
        }

        public void RefreshOverlayLocation()
        {
            _back.Rect = new Rect(0, 0, _board.ActualWidth, _board.ActualHeight);

            if (_shape != null)
            {
                // Start and End are in container coordinates, and translating both into board
                // coordinates lines the hole up with Back. new Rect(start, end) accepts the two
                // corners in either order.
                var start = _container.TranslatePoint(_shape.Start, _board);
                var end = _container.TranslatePoint(_shape.End, _board);
                var min = new Rect(start, end);

                // Intersecting with Back clips the hole to the board. If the shape lies wholly
                // outside it, Rect.Intersect yields Rect.Empty.
                _hole.Rect = System.Windows.Rect.Intersect(_back.Rect, min);
            }
        }
    }
}

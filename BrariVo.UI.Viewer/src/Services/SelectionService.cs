/*
 * Tracks a single selected shape and keeps each shape's IsSelected flag in step with it. The old
 * selection is cleared before the new one is marked, then SelectionChanged reports both.
 */
using BrariVo.UI.Viewer.Shapes;
using BrariVo.UI.Viewer.Utilities;
using System;

namespace BrariVo.UI.Viewer.Services
{
    /// <summary>
    /// Current <see cref="ISelectionService"/> implementation.
    /// </summary>
    public class SelectionService : ISelectionService
    {
        private ShapeBox _currentSelection;

        public event EventHandler<OldNewEventArgs<ShapeBox, ShapeBox>> SelectionChanged;

        public ShapeBox CurrentSelection
        {
            get
            {
                return _currentSelection;
            }
            set
            {
                var oldSelection = _currentSelection;
                // Reassigning the same shape, or null when nothing is selected, does nothing and
                // raises no event.
                if (_currentSelection == value) return;

                if (_currentSelection != null)
                {
                    // Clearing IsSelected runs ShapeBox's selection callback, which removes that
                    // shape's adorners.
                    _currentSelection.IsSelected = false;
                }
                _currentSelection = value;
                if (_currentSelection != null)
                {
                    _currentSelection.IsSelected = true;
                }
                SelectionChanged?.Invoke(this, new OldNewEventArgs<ShapeBox, ShapeBox>(oldSelection, _currentSelection));
            }
        }
    }
}

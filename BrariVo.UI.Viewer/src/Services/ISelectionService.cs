/*
 * Tracks the one selected ShapeBox and reports each change with its previous and new value.
 */
using BrariVo.UI.Viewer.Shapes;
using System;

namespace BrariVo.UI.Viewer.Services
{
    public interface ISelectionService
    {
        ShapeBox CurrentSelection { get; set; }
        event EventHandler<OldNewEventArgs<ShapeBox, ShapeBox>> SelectionChanged;
    }
}

using System;

namespace BrariVo.UI.Viewer.Shapes
{
    /// <summary>
    /// Current position of toolbar, a ShapeBox can have multiple ToolbarPositions (bitmask)
    /// </summary>
    [Flags]
    public enum ToolbarPosition
    {
        /// <summary>
        /// Flags combine, e.g. Top | Left = 3; Center is 0, so it means no flag is set.
        /// </summary>
        Top = 1,
        Left = 2,
        Bottom = 4,
        Right = 8,
        Center = 0
    }
}

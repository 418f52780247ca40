using System.Windows;

namespace BrariVo.UI.Viewer.Controls 
{
    public class DragResizeEventArgs : System.EventArgs
    {
        public DragResizeEventArgs(Point start, Point end) : this(start, end, false) { }
        public DragResizeEventArgs(Point start, Point end, bool proportional)
        {
            Start = start;
            End = end;
            Proprtional = proportional;
        }
        /// <summary>
        /// Gets/Sets the start point of the drag.
        /// </summary>
        public Point Start { get; set; }
        /// <summary>
        /// Gets/Sets the end point of the drag.
        /// </summary>
        public Point End { get; set; }
        /// <summary>
        /// Gets/Sets a value that indicates if the rectangle should keep proportional.
        /// </summary>
        public bool Proprtional { get; set; }
    }
}

/*
 * Pair of start and end points; the four-coordinate constructor builds both points and passes them
 * to the point constructor.
 */
using System.Windows;

namespace BrariVo.UI.Viewer.Utilities
{
    public class Position
    {
        public Position(double startX, double startY, double endX, double endY)
            : this(
            new Point(startX, startY),
            new Point(endX, endY)
            )
        {
        }

        public Position(Point start, Point end)
        {
            this.Start = start;
            this.End = end;
        }

        public Point Start { get; set; }
        public Point End { get; set; }
    }
}

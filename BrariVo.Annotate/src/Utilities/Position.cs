/*
 * A pair of start and end points, built from either two points or four coordinates; both points
 * stay settable, and their order is not checked.
 */
using System.Windows;

namespace BrariVo.Annotate.Utilities
{
    public class Position
    {
        public Position(double startX, double startY, double endX, double endY)
            : this(new Point(startX, startY), new Point(endX, endY))
        { }

        public Position(Point start, Point end)
        {
            Start = start;
            End = end;
        }

        public Point Start
        {
            get; set;
        }

        public Point End
        {
            get;set;
        }
    }
}

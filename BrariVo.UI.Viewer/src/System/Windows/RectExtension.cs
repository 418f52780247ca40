/*
 * Builds a Rect from two corners given in any order using per-axis minima and maxima, e.g. (10,40)
 * and (30,5) give X 10, Y 5, width 20, height 35.
 */
using System;

namespace System.Windows
{
    public static class RectExtension
    {
        public static Rect CalculateRect(this FrameworkElement element, Point start, Point end)
        {
            return CalculateRect(element, start.X, end.X, start.Y, end.Y);
        }

        public static Rect CalculateRect(this FrameworkElement element, double x1, double x2, double y1, double y2)
        {
            return new Rect(new Point(Math.Min(x1, x2), Math.Min(y1, y2)), new Point(Math.Max(x2, x1), Math.Max(y2, y1)));
        }
    }
}

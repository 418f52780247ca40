/*
 * Computes the two inner control points of each cubic Bezier segment of a smooth curve through a
 * list of knots. For three or more knots, the first control points come from a tridiagonal linear
 * system, solved once for X and once for Y by GetFirstControlPoints. Each second control point is
 * then derived from the next first control point, and two knots give a straight line.
 */
using System;
using System.Windows;

namespace BrariVo.UI.Viewer.Shapes
{
    public static class BezierSpline
    {
        public static void GetCurveControlPoints(Point[] knots, out Point[] firstControlPoints, out Point[] secondControlPoints)
        {
            if (knots == null)
            {
                throw new ArgumentNullException("knots");
            }

            int n = knots.Length - 1;
            if (n < 1)
            {
                throw new ArgumentException("At least two knot points required", "knots");
            }

            // With two knots the control points sit at one and two thirds along the line, so knots
            // (0,0) and (3,3) give (1,1) and (2,2).
            if (n == 1)
            {
                //Special case: Bezier curve should be a straight line.
                firstControlPoints = new Point[1];
                // 3P1 = 2P0 + P3
                firstControlPoints[0].X = (2 * knots[0].X + knots[1].X)/3;
                firstControlPoints[0].Y = (2 * knots[0].Y + knots[1].Y)/3;

                // P2 = 2P1 – P0
                secondControlPoints = new Point[1];
                secondControlPoints[0].X = 2 * firstControlPoints[0].X - knots[0].X;
                secondControlPoints[0].Y = 2 * firstControlPoints[0].Y - knots[0].Y;
                return;
            }

            // Calculate first Bezier control points
            // Right hand side vector
            var rhs = new double[n];

            // Get first control points X-values
            for (int i = 1; i < n - 1; ++i)
            {
                // These are rows 1 to n-2 of the system; for n = 2 this loop does not run, and
                // only the first and last rows are set.
                rhs[i] = 4 * knots[i].X + 2 * knots[i + 1].X;
            }
            rhs[0] = knots[0].X + 2 * knots[1].X;
            rhs[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;
            // Solve Ax=b
            double[] x = GetFirstControlPoints(rhs);

            // Get first control points Y-values
            for (int i = 1; i < n - 1; ++i)
            {
                rhs[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;
            }
            // The same rhs array is refilled for Y, since the solver only reads it.
            rhs[0] = knots[0].Y + 2 * knots[1].Y;
            rhs[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;
            // Solve Ax=b
            double[] y = GetFirstControlPoints(rhs);

            // Fill output arrays.
            firstControlPoints = new Point[n];
            secondControlPoints = new Point[n];

            for (int i = 0; i < n; ++i)
            {
                // First control point
                firstControlPoints[i] = new Point(x[i], y[i]);
                // Second control point
                if (i < n - 1)
                {
                    // This keeps the curve smooth at knot i+1: the second control point mirrors
                    // the next segment's first control point through that knot.
                    secondControlPoints[i] = new Point(2 * knots[i + 1].X - x[i + 1], 2 * knots[i + 1].Y - y[i + 1]);
                }
                else
                {
                    secondControlPoints[i] = new Point((knots[n].X + x[n - 1]) / 2, (knots[n].Y + y[n - 1]) / 2);
                }
            }
        }

        /// <summary>
        /// Uses the Thomas algorithm for the system with diagonal 2, 4, ..., 4, 3.5 and ones beside
        /// it. For knot X values 0, 1, 2, rhs is 2 and 5, the forward pass gives 1 and 4/3, and
        /// back substitution gives 1/3 and 4/3; the second points then become 2/3 and 5/3.
        /// </summary>
        private static double[] GetFirstControlPoints(double[] rhs)
        {
            int n = rhs.Length;
            double[] x = new double[n]; // Solution vector.
            var tmp = new double[n]; // Temp workspace.

            double b = 2.0;
            x[0] = rhs[0] / b;
            for (int i = 1; i < n; i++) // Decomposition and forward substitution.
            {
                tmp[i] = 1 / b;
                b = (i < n - 1 ? 4.0 : 3.5) - tmp[i];
                x[i] = (rhs[i] - x[i - 1]) / b;
            }
            for (int i = 1; i < n; i++)
            {
                x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.
            }

            return x;
        }
    }
}

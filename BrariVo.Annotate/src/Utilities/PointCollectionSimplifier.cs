using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace BrariVo.Annotate.Utilities
{
    /// <summary>
    /// Reduces a freehand stroke to the points that bend it by more than a tolerance.
    /// </summary>
    public class PointCollectionSimplifier
    {
        public static PointCollection DouglasPeuckerReduction
            (List<Point> points, Double tolerance)
        {
            // Fewer than three points cannot be reduced and are returned unchanged, which includes
            // a null list.
            if (points == null || points.Count < 3)
                return new PointCollection(points);

            Int32 firstPoint = 0;
            Int32 lastPoint = points.Count - 1;
            List<Int32> pointIndexsToKeep = new List<Int32>();

            //Add the first and last index to the keepers
            pointIndexsToKeep.Add(firstPoint);
            pointIndexsToKeep.Add(lastPoint);

            //The first and the last point cannot be the same
            while (lastPoint > firstPoint && points[firstPoint].Equals(points[lastPoint]))
            {
                lastPoint--;
            }

            DouglasPeuckerReduction(points, firstPoint, lastPoint,
            tolerance, ref pointIndexsToKeep);

            PointCollection returnPoints = new PointCollection();
            // The recursion adds indexes out of order, so they are sorted to keep the stroke's
            // sequence.
            pointIndexsToKeep.Sort();
            foreach (Int32 index in pointIndexsToKeep)
            {
                returnPoints.Add(points[index]);
            }

            return returnPoints;
        }

        /// <summary>
        /// Finds the point farthest from the chord between the two indexes and splits there when it
        /// exceeds the tolerance.
        /// </summary>
        private static void DouglasPeuckerReduction(List<Point> points, Int32 firstPoint, Int32 lastPoint, Double tolerance, ref List<Int32> pointIndexsToKeep)
        {
            Double maxDistance = 0;
            Int32 indexFarthest = 0;

            for (Int32 index = firstPoint; index < lastPoint; index++)
            {
                Double distance = PerpendicularDistance
                    (points[firstPoint], points[lastPoint], points[index]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }

            // Index 0 also means no point beat distance 0, and it prevents recursing on the same
            // range forever.
            if (maxDistance > tolerance && indexFarthest != 0)
            {
                //Add the largest point that exceeds the tolerance
                pointIndexsToKeep.Add(indexFarthest);

                DouglasPeuckerReduction(points, firstPoint,
                indexFarthest, tolerance, ref pointIndexsToKeep);
                DouglasPeuckerReduction(points, indexFarthest,
                lastPoint, tolerance, ref pointIndexsToKeep);
            }
        }

        /// <summary>
        /// The distance of a point from a line made from point1 and point2.
        /// </summary>
        /// <param name="Point1">Point 1 of the line.</param>
        /// <param name="Point2">Point 2 of the line.</param>
        /// <param name="Point">Point to check against the line.</param>
        /// <returns>The distance.</returns>
        public static Double PerpendicularDistance
            (Point Point1, Point Point2, Point Point)
        {
            //Area = |(1/2)(x1y2 + x2y3 + x3y1 - x2y1 - x3y2 - x1y3)|   *Area of triangle
            //Base = v((x1-x2)²+(x1-x2)²)                               *Base of Triangle*
            //Area = .5*Base*H                                          *Solve for height
            //Height = Area/.5/Base

            Double area = Math.Abs(.5 * (Point1.X * Point2.Y + Point2.X *
            Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X *
            Point2.Y - Point1.X * Point.Y));
            Double bottom = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) +
            Math.Pow(Point1.Y - Point2.Y, 2));
            // Height is twice the triangle area divided by the base, for example an area of 6 over
            // a base of 4 gives 3.
            Double height = area / bottom * 2;

            return height;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace BrariVo.UI.Viewer.Utilities
{
    public class PointCollectionSimplifier
    {
        //The points are taken as a list because a PointCollection is append-only and does not let us eliminate points.
        //all of this point reduction is happening when we are drawing (i.e) onDrag method in freehand.cs. after the simplification process we will convert the list to a pointcollection

        public static PointCollection DouglasPeuckerReduction(List<Point> points, double tolerance)
        {
            // Fewer than three points cannot be reduced and are returned unchanged.
            if (points == null || points.Count < 3)
                return new PointCollection(points);

            Int32 firstPoint = 0;
            Int32 lastPoint = points.Count - 1;
            List<Int32> pointIndexsToKeep = new List<Int32>();

            //Add the first and last index to the keepers
            pointIndexsToKeep.Add(firstPoint);
            pointIndexsToKeep.Add(lastPoint);

            // When a stroke's ends coincide, the end index steps back so the baseline has length;
            // otherwise PerpendicularDistance would divide by zero. The original last index is
            // still kept from above.
            while (lastPoint > firstPoint && points[firstPoint].Equals(points[lastPoint]))
            {
                lastPoint--;
            }

            DouglasPeuckerReduction(points, firstPoint, lastPoint, tolerance, ref pointIndexsToKeep);

            PointCollection returnPoints = new PointCollection();
            // Indices are added in recursion order, so sorting restores stroke order.
            pointIndexsToKeep.Sort();
            foreach (int index in pointIndexsToKeep)
            {
                returnPoints.Add(points[index]);
            }

            return returnPoints;
        }

        //This implementation of RDP is used when we are dealing with the freehand tool.
        //To recap Ramer–Douglas–Peucker Algorithm in one sentence: I would describe at a high level that it add points to get an estimate line, it adds points based on finding the 'center' part of a line. then it adds points for a tiny line/line segment and keeps repeating those steps until it deems the line to be accurate based on the temporary point indices it generated
        private static void DouglasPeuckerReduction(List<Point> points, Int32 firstPoint, Int32 lastPoint, Double tolerance, ref List<Int32> pointIndexsToKeep)
        {
            Double maxDistance = 0;
            Int32 indexFarthest = 0;

            //Go through all x,y points that make up the line. find the point [i.e) center part of line reference, in which the user's hand shifted the most from a perfectly straight line]
            for (Int32 index = firstPoint; index < lastPoint; index++)
            {
                //Grab the starting first and last points, "the two ends of the line", and then the next point
                double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);

                // Strict comparison means the earliest of several equally far points wins.
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }

            //If max distance is bigger then the default tolerance
            //&& if the index is not 0 i.e) its not the start of the line, cuz the line is still being drawn. when the mouse is released it eventually will become intact
            if (maxDistance > tolerance && indexFarthest != 0)
            {
                // The kept point splits the range, and each half is simplified on its own.
                // Recursion stops where no point lies beyond tolerance.
                pointIndexsToKeep.Add(indexFarthest);

                //Recursively call this method to keep reducing some of the points but keep the line/rectangle/etc imprint
                DouglasPeuckerReduction(points, firstPoint, indexFarthest, tolerance, ref pointIndexsToKeep);
                DouglasPeuckerReduction(points, indexFarthest, lastPoint, tolerance, ref pointIndexsToKeep);
            }
        }

        /// <summary>
        /// Distance of Point from the line through Point1 and Point2, computed as twice the
        /// triangle area over the base. Example: (0,0), (4,0), (2,3) gives area 6 and base 4, so
        /// the distance is 3. Equal Point1 and Point2 give a zero base.
        /// </summary>
        public static double PerpendicularDistance(Point Point1, Point Point2, Point Point)
        {
            //Area = |(1/2)(x1y2 + x2y3 + x3y1 - x2y1 - x3y2 - x1y3)|   *Area of triangle
            //Base = v((x1-x2)²+(x1-x2)²)                               *Base of Triangle*
            //Area = .5*Base*H                                          *Solve for height
            //Height = Area/.5/Base

            double area = Math.Abs(.5 * (Point1.X * Point2.Y + Point2.X * Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X * Point2.Y - Point1.X * Point.Y));
            double bottom = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) + Math.Pow(Point1.Y - Point2.Y, 2));

            return area / bottom * 2;
        }
    }
}

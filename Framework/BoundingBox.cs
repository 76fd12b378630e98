/*
 * Computes the axis-aligned extent of a point array once, in the constructor, by folding each
 * coordinate into running minima and maxima. The midpoint and diagonal length are derived from the
 * two corners on each read.
 */
using System;

namespace Framework
{
    /// <summary>
    /// Axis-aligned box around a set of points.
    /// </summary>
    public class BoundingBox
    {
        private Point3D minPoint, maxPoint;

        public Point3D MinPoint { get { return minPoint; } }
        public Point3D MaxPoint { get { return maxPoint; } }

        public Point3D MidPoint
        {
            get { return (minPoint + maxPoint) * 0.5; }
        }

        /// <summary>
        /// Length of the box's diagonal.
        /// </summary>
        public double MaxDiag
        {
            get { return (maxPoint - minPoint).Abs(); }
        }

        public BoundingBox(Point3D[] points)
        {
            // Starting from opposite extremes lets the first point set both corners; with an empty
            // array the box stays inverted, min above max.
            minPoint = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
            maxPoint = new Point3D(double.MinValue, double.MinValue, double.MinValue);
            foreach (Point3D p in points)
            {
                for (int i = 0; i < 3; i++)
                {
                    minPoint[i] = Math.Min(minPoint[i], p[i]);
                    maxPoint[i] = Math.Max(maxPoint[i], p[i]);
                }
            }
        }
    }
}

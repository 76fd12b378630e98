/*
 * Mutable 3D value type with componentwise arithmetic, a dot product, and a distance and length
 * built on that product. An integer indexer maps 0, 1 and 2 onto the same three fields, so callers
 * can loop over axes. Equality compares coordinates exactly, and the hash mixes the three
 * coordinate hashes with different multipliers, so swapped coordinates usually hash differently.
 */
using System;

namespace Framework
{
    /// <summary>
    /// A point or vector in 3-space. A value type: copies can be changed freely, and equal
    /// coordinates give equal keys with equal hashes.
    /// </summary>
    public struct Point3D
    {
        private double x, y, z;

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        public double Z
        {
            get { return z; }
            set { z = value; }
        }

        public Point3D(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Coordinate by index: 0 is X, 1 is Y, 2 is Z.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    // Any index other than 0, 1 or 2 throws, for reading and for writing alike.
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Point3D operator +(Point3D a, Point3D b)
        {
            return new Point3D(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Point3D operator -(Point3D a, Point3D b)
        {
            return new Point3D(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>
        /// Only point-times-scalar is defined, so the scalar must stand on the right, as in p *
        /// 0.5.
        /// </summary>
        public static Point3D operator *(Point3D a, double k)
        {
            return new Point3D(a.x * k, a.y * k, a.z * k);
        }

        public double DotProduct(Point3D p)
        {
            return x * p.x + y * p.y + z * p.z;
        }

        /// <summary>
        /// Squared distance skips the square root and is enough for comparing distances: from (1,
        /// 2, 2) to the origin it gives 1 + 4 + 4 = 9.
        /// </summary>
        public double SquareDistanceTo(Point3D p)
        {
            Point3D d = this - p;
            return d.DotProduct(d);
        }

        /// <summary>
        /// Length of the vector.
        /// </summary>
        public double Abs()
        {
            // For (1, 2, 2) the dot product with itself is 9, so the length is 3.
            return Math.Sqrt(DotProduct(this));
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Point3D)) return false;
            Point3D p = (Point3D)obj;
            // Exact comparison: values that differ only by rounding are unequal, and since == is
            // false for NaN, a point with a NaN coordinate is not equal to itself.
            return x == p.x && y == p.y && z == p.z;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}

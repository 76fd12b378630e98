// Stands in for SlimDX: a three-component vector with Direct3D's row-vector math.
using System;
using System.Runtime.InteropServices;

namespace SlimDX
{
    /// <summary>
    /// Three floats; matrices apply to it as a row vector (v * M).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 UnitX
        {
            get { return new Vector3(1, 0, 0); }
        }

        public static Vector3 UnitY
        {
            get { return new Vector3(0, 1, 0); }
        }

        public static Vector3 UnitZ
        {
            get { return new Vector3(0, 0, 1); }
        }

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(Vector3)); }
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Scales this vector to length 1; a zero vector stays zero.
        /// </summary>
        public void Normalize()
        {
            float length = Length();
            if (length == 0)
                return;
            X /= length;
            Y /= length;
            Z /= length;
        }

        public static Vector3 Normalize(Vector3 vector)
        {
            vector.Normalize();
            return vector;
        }

        public static float Dot(Vector3 left, Vector3 right)
        {
            return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
        }

        public static Vector3 Cross(Vector3 left, Vector3 right)
        {
            return new Vector3(left.Y * right.Z - left.Z * right.Y,
                               left.Z * right.X - left.X * right.Z,
                               left.X * right.Y - left.Y * right.X);
        }

        /// <summary>
        /// (X, Y, Z, 1) * matrix.
        /// </summary>
        public static Vector4 Transform(Vector3 vector, Matrix transform)
        {
            return new Vector4(
                vector.X * transform.M11 + vector.Y * transform.M21 + vector.Z * transform.M31 + transform.M41,
                vector.X * transform.M12 + vector.Y * transform.M22 + vector.Z * transform.M32 + transform.M42,
                vector.X * transform.M13 + vector.Y * transform.M23 + vector.Z * transform.M33 + transform.M43,
                vector.X * transform.M14 + vector.Y * transform.M24 + vector.Z * transform.M34 + transform.M44);
        }

        /// <summary>
        /// (X, Y, Z, 1) * matrix, divided by the resulting w.
        /// </summary>
        public static Vector3 TransformCoordinate(Vector3 coordinate, Matrix transform)
        {
            Vector4 v = Transform(coordinate, transform);
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }

        /// <summary>
        /// (X, Y, Z, 0) * matrix: the translation row has no effect.
        /// </summary>
        public static Vector3 TransformNormal(Vector3 normal, Matrix transform)
        {
            return new Vector3(
                normal.X * transform.M11 + normal.Y * transform.M21 + normal.Z * transform.M31,
                normal.X * transform.M12 + normal.Y * transform.M22 + normal.Z * transform.M32,
                normal.X * transform.M13 + normal.Y * transform.M23 + normal.Z * transform.M33);
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator -(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static Vector3 operator -(Vector3 value)
        {
            return new Vector3(-value.X, -value.Y, -value.Z);
        }

        public static Vector3 operator *(Vector3 value, float scale)
        {
            return new Vector3(value.X * scale, value.Y * scale, value.Z * scale);
        }

        public static Vector3 operator *(float scale, Vector3 value)
        {
            return value * scale;
        }

        public static Vector3 operator /(Vector3 value, float scale)
        {
            return new Vector3(value.X / scale, value.Y / scale, value.Z / scale);
        }
    }
}

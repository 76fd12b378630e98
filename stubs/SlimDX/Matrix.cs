// Stands in for SlimDX: a 4x4 matrix in Direct3D's conventions (row vectors, v * M,
// translation in the fourth row, left-handed view and projection).
using System;
using System.Runtime.InteropServices;

namespace SlimDX
{
    /// <summary>
    /// Row-major 4x4 matrix; a * b applies a first, then b.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get
            {
                Matrix m = new Matrix();
                m.M11 = m.M22 = m.M33 = m.M44 = 1.0f;
                return m;
            }
        }

        /// <summary>
        /// Element at a zero-based row and column.
        /// </summary>
        public float this[int row, int column]
        {
            get
            {
                // In this stub the getter and the setter check only the combined index row * 4 +
                // column, so row 0, column 5 reaches M22. SlimDX checks row and column separately
                // and throws when either is outside 0 to 3.
                switch (row * 4 + column)
                {
                    case 0: return M11;
                    case 1: return M12;
                    case 2: return M13;
                    case 3: return M14;
                    case 4: return M21;
                    case 5: return M22;
                    case 6: return M23;
                    case 7: return M24;
                    case 8: return M31;
                    case 9: return M32;
                    case 10: return M33;
                    case 11: return M34;
                    case 12: return M41;
                    case 13: return M42;
                    case 14: return M43;
                    case 15: return M44;
                    default: throw new ArgumentOutOfRangeException("row, column");
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: M11 = value; break;
                    case 1: M12 = value; break;
                    case 2: M13 = value; break;
                    case 3: M14 = value; break;
                    case 4: M21 = value; break;
                    case 5: M22 = value; break;
                    case 6: M23 = value; break;
                    case 7: M24 = value; break;
                    case 8: M31 = value; break;
                    case 9: M32 = value; break;
                    case 10: M33 = value; break;
                    case 11: M34 = value; break;
                    case 12: M41 = value; break;
                    case 13: M42 = value; break;
                    case 14: M43 = value; break;
                    case 15: M44 = value; break;
                    default: throw new ArgumentOutOfRangeException("row, column");
                }
            }
        }

        public static Matrix Multiply(Matrix left, Matrix right)
        {
            Matrix result = new Matrix();
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += left[row, k] * right[k, column];
                    result[row, column] = sum;
                }
            }
            return result;
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            return Multiply(left, right);
        }

        public static Matrix Transpose(Matrix matrix)
        {
            Matrix result = new Matrix();
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    result[row, column] = matrix[column, row];
            return result;
        }

        /// <summary>
        /// The inverse, by Gauss-Jordan elimination with partial pivoting in double precision.
        /// A singular matrix gives non-finite elements.
        /// </summary>
        public static Matrix Invert(Matrix matrix)
        {
            double[,] a = new double[4, 8];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                    a[row, column] = matrix[row, column];
                a[row, row + 4] = 1.0;
            }

            for (int pivotColumn = 0; pivotColumn < 4; pivotColumn++)
            {
                int pivotRow = pivotColumn;
                for (int row = pivotColumn + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row, pivotColumn]) > Math.Abs(a[pivotRow, pivotColumn]))
                        pivotRow = row;
                }
                for (int column = 0; column < 8; column++)
                {
                    double swap = a[pivotColumn, column];
                    a[pivotColumn, column] = a[pivotRow, column];
                    a[pivotRow, column] = swap;
                }

                double pivot = a[pivotColumn, pivotColumn];
                for (int column = 0; column < 8; column++)
                    a[pivotColumn, column] /= pivot;

                for (int row = 0; row < 4; row++)
                {
                    if (row == pivotColumn)
                        continue;
                    double factor = a[row, pivotColumn];
                    for (int column = 0; column < 8; column++)
                        a[row, column] -= factor * a[pivotColumn, column];
                }
            }

            Matrix result = new Matrix();
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    result[row, column] = (float)a[row, column + 4];
            return result;
        }

        public void Invert()
        {
            this = Invert(this);
        }

        /// <summary>
        /// Left-handed view matrix: the camera at eye looks along +z toward target.
        /// </summary>
        public static Matrix LookAtLH(Vector3 eye, Vector3 target, Vector3 up)
        {
            Vector3 zAxis = Vector3.Normalize(target - eye);
            Vector3 xAxis = Vector3.Normalize(Vector3.Cross(up, zAxis));
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);

            Matrix m = Identity;
            m.M11 = xAxis.X; m.M12 = yAxis.X; m.M13 = zAxis.X;
            m.M21 = xAxis.Y; m.M22 = yAxis.Y; m.M23 = zAxis.Y;
            m.M31 = xAxis.Z; m.M32 = yAxis.Z; m.M33 = zAxis.Z;
            m.M41 = -Vector3.Dot(xAxis, eye);
            m.M42 = -Vector3.Dot(yAxis, eye);
            m.M43 = -Vector3.Dot(zAxis, eye);
            return m;
        }

        /// <summary>
        /// Left-handed perspective projection: depth maps znear..zfar to 0..1, w becomes the view z.
        /// </summary>
        public static Matrix PerspectiveFovLH(float fov, float aspect, float znear, float zfar)
        {
            float yScale = (float)(1.0 / Math.Tan(fov / 2.0));
            Matrix m = new Matrix();
            m.M11 = yScale / aspect;
            m.M22 = yScale;
            m.M33 = zfar / (zfar - znear);
            m.M34 = 1.0f;
            m.M43 = -znear * zfar / (zfar - znear);
            return m;
        }

        /// <summary>
        /// Rotation by angle radians about the axis through the origin; a positive angle turns
        /// clockwise when looking along the axis toward the origin (left-handed).
        /// </summary>
        public static Matrix RotationAxis(Vector3 axis, float angle)
        {
            Vector3 n = Vector3.Normalize(axis);
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            float t = 1.0f - c;

            Matrix m = Identity;
            m.M11 = c + n.X * n.X * t;
            m.M12 = n.X * n.Y * t + n.Z * s;
            m.M13 = n.X * n.Z * t - n.Y * s;
            m.M21 = n.X * n.Y * t - n.Z * s;
            m.M22 = c + n.Y * n.Y * t;
            m.M23 = n.Y * n.Z * t + n.X * s;
            m.M31 = n.X * n.Z * t + n.Y * s;
            m.M32 = n.Y * n.Z * t - n.X * s;
            m.M33 = c + n.Z * n.Z * t;
            return m;
        }

        public static Matrix Scaling(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M11 = x;
            m.M22 = y;
            m.M33 = z;
            return m;
        }

        public static Matrix Scaling(Vector3 scale)
        {
            return Scaling(scale.X, scale.Y, scale.Z);
        }

        public static Matrix Translation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x;
            m.M42 = y;
            m.M43 = z;
            return m;
        }

        public static Matrix Translation(Vector3 amount)
        {
            return Translation(amount.X, amount.Y, amount.Z);
        }
    }
}

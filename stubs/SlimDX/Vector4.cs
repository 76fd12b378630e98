// Stands in for SlimDX: a four-component vector.
using System.Runtime.InteropServices;

namespace SlimDX
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static int SizeInBytes
        {
            get { return Marshal.SizeOf(typeof(Vector4)); }
        }
    }
}

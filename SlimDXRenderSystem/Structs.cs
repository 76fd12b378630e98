/*
 * Fixed, unpadded layouts for vertex, light and material data; each SizeInBytes sums its field
 * sizes so buffers and effect uploads can be sized by hand.
 */
using SlimDX;
using System.Runtime.InteropServices;

namespace SlimDXRenderSystem
{
    /// <summary>
    /// Pack=1 removes padding, so the field sizes add up exactly to the marshaled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential,Pack=1)]
    public struct Vertex
    {
        public Vector4 Position;
        public Vector4 Normal;
        public int Color;

        /// <summary>
        /// With 16-byte Vector4: 16 + 16 + 4 = 36 bytes.
        /// </summary>
        public static int SizeInBytes = Vector4.SizeInBytes + Vector4.SizeInBytes + 4;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LightStruct
    {
        public Vector3 Direction;
        public Vector3 Position;
        public Vector4 Ambient;
        public Vector4 Diffuse;
        public Vector4 Specular;
        public float SpotInnerCone;
        public float SpotOuterCone;
        public float Radius;


        /// <summary>
        /// Two Vector3 (12 each), three Vector4 (16 each) and three floats: 24 + 48 + 12 = 84.
        /// </summary>
        public static int SizeInBytes = Vector3.SizeInBytes + Vector3.SizeInBytes +
                                        Vector4.SizeInBytes + Vector4.SizeInBytes +
                                        Vector4.SizeInBytes + 12;
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MaterialStruct
    {
        public Vector4 Ambient;
        public Vector4 Diffuse;
        public Vector4 Emissive;
        public Vector4 Specular;
        public float Shininess;


        /// <summary>
        /// Four Vector4 plus one float: 64 + 4 = 68.
        /// </summary>
        public static int SizeInBytes = Vector4.SizeInBytes + Vector4.SizeInBytes +
                                        Vector4.SizeInBytes + Vector4.SizeInBytes + 4;

    }
}

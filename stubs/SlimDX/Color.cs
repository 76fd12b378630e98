// Stands in for SlimDX: floating-point colours, components from 0 to 1.
using System;
using System.Runtime.InteropServices;

namespace SlimDX
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Color3
    {
        public float Red;
        public float Green;
        public float Blue;

        public Color3(float red, float green, float blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    /// <summary>
    /// A colour with alpha; the four-float constructor takes alpha first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Color4
    {
        public float Red;
        public float Green;
        public float Blue;
        public float Alpha;

        public Color4(float alpha, float red, float green, float blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>
        /// An opaque colour (alpha 1).
        /// </summary>
        public Color4(float red, float green, float blue)
            : this(1.0f, red, green, blue)
        {
        }

        public static implicit operator Color4(System.Drawing.Color color)
        {
            return new Color4(color.A / 255.0f, color.R / 255.0f, color.G / 255.0f, color.B / 255.0f);
        }

        /// <summary>
        /// Packs the clamped components into 0xAARRGGBB.
        /// </summary>
        public int ToArgb()
        {
            return (ToByte(Alpha) << 24) | (ToByte(Red) << 16) | (ToByte(Green) << 8) | ToByte(Blue);
        }

        private static int ToByte(float component)
        {
            return (int)(Math.Max(0.0f, Math.Min(1.0f, component)) * 255.0f + 0.5f);
        }
    }
}

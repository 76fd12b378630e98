namespace Framework
{
    /// <summary>
    /// A colour with alpha, kept as 0-1 floats.
    /// </summary>
    public struct ColorRGBA
    {
        private float r, g, b, a;

        public float RedF { get { return r; } }
        public float GreenF { get { return g; } }
        public float BlueF { get { return b; } }
        public float AlphaF { get { return a; } }

        /// <summary>
        /// Four channels from 0 to 255.
        /// </summary>
        public ColorRGBA(int r, int g, int b, int a)
        {
            this.r = r / 255f;
            this.g = g / 255f;
            this.b = b / 255f;
            this.a = a / 255f;
        }

        /// <summary>
        /// An opaque colour from three channels from 0 to 1.
        /// </summary>
        public ColorRGBA(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = 1f;
        }

        /// <summary>
        /// The colour packed as a 32-bit ARGB int, as Direct3D's vertex colour takes it.
        /// </summary>
        public int GetInt()
        {
            return (ToByte(a) << 24) | (ToByte(r) << 16) | (ToByte(g) << 8) | ToByte(b);
        }

        private static int ToByte(float f)
        {
            if (f <= 0f) return 0;
            if (f >= 1f) return 255;
            return (int)(f * 255f + 0.5f);
        }
    }
}

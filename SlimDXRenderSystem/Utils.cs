/*
 * Converts float angles between radians and degrees by multiplying with fixed factors.
 */
namespace SlimDXRenderSystem
{
    public class Utils
    {
        public static float ToDegrees(float rad)
        {
            // The factor is 180/π, so π radians gives about 180.
            return rad * 57.2957795131f;
        }

        public static float ToRadians(float deg)
        {
            return deg * 0.01745329252f;
        }
    }
}

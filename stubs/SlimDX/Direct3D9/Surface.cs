// Stands in for SlimDX: the back buffer surface, saved as a BMP.
using System.IO;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// A device's back buffer: its size is the presentation's, every pixel the last Clear colour.
    /// </summary>
    public class Surface : ComObject
    {
        private readonly Device device;

        internal Surface(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Writes the surface as a 24-bit BMP (the only format the project asks for).
        /// </summary>
        public static Result ToFile(Surface surface, string fileName, ImageFileFormat format)
        {
            int width = surface.device.BackBufferWidth;
            int height = surface.device.BackBufferHeight;
            int argb = surface.device.ClearColor.ToArgb();
            int stride = (width * 3 + 3) & ~3;
            int imageSize = stride * height;

            using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
            {
                // BITMAPFILEHEADER
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(14 + 40 + imageSize);
                writer.Write(0);
                writer.Write(14 + 40);
                // BITMAPINFOHEADER: bottom-up rows, 24 bits, uncompressed, 96 dpi
                writer.Write(40);
                writer.Write(width);
                writer.Write(height);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(0);
                writer.Write(imageSize);
                writer.Write(3780);
                writer.Write(3780);
                writer.Write(0);
                writer.Write(0);

                byte[] row = new byte[stride];
                for (int x = 0; x < width; x++)
                {
                    row[x * 3] = (byte)argb;
                    row[x * 3 + 1] = (byte)(argb >> 8);
                    row[x * 3 + 2] = (byte)(argb >> 16);
                }
                for (int y = 0; y < height; y++)
                    writer.Write(row);
            }
            return Result.Record(0);
        }
    }
}

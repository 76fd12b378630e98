// Stands in for SlimDX: texture, sprite and font for the text overlay; they draw nothing.
using System.IO;

namespace SlimDX.Direct3D9
{
    public class Texture : ComObject
    {
        private readonly byte[] fileData;

        private Texture(byte[] fileData)
        {
            this.fileData = fileData;
        }

        /// <summary>
        /// Reads the image file from the stream and keeps its bytes.
        /// </summary>
        public static Texture FromStream(Device device, Stream stream)
        {
            MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            return new Texture(memory.ToArray());
        }
    }

    public class Sprite : ComObject
    {
        public Sprite(Device device)
        {
        }

        public Result Begin(SpriteFlags flags)
        {
            return Result.Record(0);
        }

        public Result End()
        {
            return Result.Record(0);
        }

        public Result Draw(Texture texture, Vector3 center, Vector3 position, Color4 color)
        {
            return Result.Record(0);
        }
    }

    public class Font : ComObject
    {
        public Font(Device device, System.Drawing.Font font)
        {
        }

        public void DrawString(Sprite sprite, string text, int x, int y, Color4 color)
        {
        }
    }
}

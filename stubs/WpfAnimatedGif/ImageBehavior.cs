// Stands in for WpfAnimatedGif's ImageBehavior: the image shows the source's first frame, unanimated.
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    /// <summary>
    /// Puts an animated image source into an Image.
    /// </summary>
    public static class ImageBehavior
    {
        /// <summary>
        /// Shows the source in the image; a BitmapImage of a GIF decodes to its first frame.
        /// </summary>
        public static void SetAnimatedSource(Image obj, ImageSource value)
        {
            obj.Source = value;
        }
    }
}

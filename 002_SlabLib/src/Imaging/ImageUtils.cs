using System.Drawing;
using System.Drawing.Imaging;

namespace Imaging
{
    public class ImageUtils
    {
        /// <summary>
        /// Creates a new bitmap from the given filename using a 32 bit per pixel ARGB format.
        /// </summary>
        public static Bitmap CreateARGBBitmap(string filename)
        {
            // The image opened from the file is disposed once cloned, so the file is not held open.
            using (var image = Image.FromFile(filename))
            {
                var bitmap = (Bitmap)image;
                return ImageUtils.CloneARGB(bitmap);
            }
        }

        public static Bitmap CloneARGB(Bitmap incoming)
        {
            var bitmap = new Bitmap(incoming.Width, incoming.Height, PixelFormat.Format32bppArgb);
            // Three points give the destination parallelogram (top-left, top-right, bottom-left),
            // which here is the same-size rectangle.
            Point[] dest = new Point[] { new Point(0, 0), new Point(incoming.Width, 0), new Point(0, incoming.Height) };

            using (var gfx = Graphics.FromImage(bitmap))
                gfx.DrawImage(incoming, dest);

            return bitmap;
        }
    }
}

using System.Drawing;
using System.Drawing.Drawing2D;

namespace Imaging
{
    public class ShadowCreator
    {
        /// <summary>
        /// The result is the same size as bmp. The shadow is black, with opacity as the alpha of
        /// every pixel whose alpha is not zero.
        /// </summary>
        public static EditableBitmap Create(EditableBitmap bmp, Point offset, int blurAmount, int opacity)
        {
            var result = new EditableBitmap(bmp.Width, bmp.Height);
            result.BlendFrom(bmp);
            // The copy's alpha is set before the offset is applied.
            result.Replace(c => c.A > 0 ? Color.Black.SetAlpha(opacity) : c);
            result.Offset(offset.X, offset.Y);

            var gfx = result.GetGraphics();
            gfx.SmoothingMode = SmoothingMode.HighQuality;
            // Draws the original over the shifted copy at 1:1 pixel scale.
            gfx.DrawImage(bmp.Image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel);
            gfx.Flush();

            result.BlendFrom(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));

            return result;
        }
    }
}

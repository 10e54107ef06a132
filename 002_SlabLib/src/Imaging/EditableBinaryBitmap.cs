using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Imaging
{
    /// <summary>
    /// Binary view over an EditableBitmap: a pixel counts as "on" when its RGB part is zero,
    /// whatever its alpha.
    /// </summary>
    public class EditableBinaryBitmap : EditableBitmap
    {
        private Color defaultBlendColor = Color.White;

        /// <summary>
        /// A binary bitmap of the given size, every pixel off.
        /// </summary>
        public EditableBinaryBitmap(int width, int height)
            : base(width, height)
        {
            Fill(Color.White);
        }

        #region Public methods

        /// Sets the value of the given pixel.
        public void SetBinaryPixel(int x, int y, bool on)
        {
            // On is written as 0 (transparent black) and off as -1, which is opaque white
            // (0xFFFFFFFF).
            SetPixel(x, y, on ? 0x00000000 : -1);
        }

        /// Returns true if the given pixel is on, and false if the given pixel is off.
        public bool GetBinaryPixel(int x, int y)
        {
            // Only the low 24 bits are tested, so black at any alpha reads as on.
            return (GetPixel(x, y) & 0x00FFFFFF) == 0;
        }

        /// <summary>
        /// Combines two bitmaps into one using the given areas and blend mode.
        /// </summary>
        /// <param name="source">The source bitmap</param>
        /// <param name="area">The area of the target bitmap the source is drawn to</param>
        public void BlendFrom(EditableBitmap source)
        {
            BlendFrom(source, new Rectangle(0, 0, source.Width, source.Height));
        }
        /// <summary>
        /// Copies the black pixels of the source into this bitmap. The target is indexed at four
        /// times the source coordinates, so this bitmap is expected to be four times the source
        /// size in each axis.
        /// </summary>
        public void BlendFrom(EditableBitmap source, Rectangle area)
        {
            // The loop starts at the first source pixel whose target cell starts inside this
            // bitmap, and ends at the area's size clipped to the cells that end inside it.
            var start = new Point(Math.Max(0, (3 - area.Left) / 4), Math.Max(0, (3 - area.Top) / 4));
            var end = new Point(Math.Min(area.Width, (width - area.Left) / 4), Math.Min(area.Height, (height - area.Top) / 4));

            for (int y = start.Y; y < end.Y; y++)
            {
                // The target row is y * 4 + area.Y, four target rows per source row, with the
                // area's Y offset added once.
                // Each source column is tested, and each hit writes its four-by-four target cell.
                for (int x = start.X; x < end.X; x++)
                {
                    // A source pixel is treated as set when its RGB is zero, the same rule
                    // GetBinaryPixel uses.
                    if ((source.GetPixel(x, y) & 0x00FFFFFF) == 0)
                        SetFour(x * 4 + area.X, y * 4 + area.Y, 0x00000000);
                }
            }
        }
        /// <summary>
        /// Blends two bitmaps together using the given areas and blend mode.
        /// </summary>
        /// <param name="blendTarget">The bitmap to apply the blending mode with</param>
        public override void BlendWith(EditableBitmap blendTarget)
        {
            BlendWith(blendTarget, new Rectangle(0, 0, blendTarget.Width, blendTarget.Height));
        }
        /// <summary>
        /// Blends two bitmaps together using the given areas and blend mode.
        /// </summary>
        /// <param name="blendTarget">The bitmap to apply the blending mode with</param>
        public override void BlendWith(EditableBitmap blendTarget, Rectangle area)
        {
            var start = new Point(Math.Max(0, (3 - area.Left) / 4), Math.Max(0, (3 - area.Top) / 4));
            var end = new Point(Math.Min(area.Width, (width - area.Left) / 4), Math.Min(area.Height, (height - area.Top) / 4));

            for (int y = start.Y; y < end.Y; y++)
            {
                for (int x = start.X; x < end.X; x++)
                {
                    if ((blendTarget.GetPixel(x, y) & 0x00FFFFFF) == 0)
                        SetFour(x * 4 + area.X, y * 4 + area.Y, 0x00000000);
                }
            }
        }

        /// <summary>
        /// Sets the four-by-four cell of pixels whose top left pixel is (x, y).
        /// </summary>
        private void SetFour(int x, int y, int value)
        {
            for (int i = 0; i < 16; i++)
                SetPixel(x + i % 4, y + i / 4, value);
        }

        public Color DefaultBlendColor
        {
            get { return defaultBlendColor; }
            set { defaultBlendColor = value; }
        }

        public void BlendWith(EditableBitmap blendTarget, Color blendColor)
        {
            BlendWith(blendTarget, blendColor, new Rectangle(0, 0, blendTarget.Width, blendTarget.Height));
        }

        /// <summary>
        /// Like BlendWith, except the marked slots get blendColor's ARGB value instead of zero.
        /// </summary>
        public void BlendWith(EditableBitmap blendTarget, Color blendColor, Rectangle area)
        {
            var start = new Point(Math.Max(0, (3 - area.Left) / 4), Math.Max(0, (3 - area.Top) / 4));
            var end = new Point(Math.Min(area.Width, (width - area.Left) / 4), Math.Min(area.Height, (height - area.Top) / 4));

            for (int y = start.Y; y < end.Y; y++)
            {
                for (int x = start.X; x < end.X; x++)
                {
                    if ((blendTarget.GetPixel(x, y) & 0x00FFFFFF) == 0)
                        SetFour(x * 4 + area.X, y * 4 + area.Y, blendColor.ToArgb());
                }
            }
        }

        #endregion
    }
}

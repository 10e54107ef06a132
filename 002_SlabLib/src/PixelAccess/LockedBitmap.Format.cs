using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PixelAccess
{
    internal partial class LockedBitmap
    {
        /// <summary>
        /// Checks that pixels of the format are ones GetPixel and SetPixel read and write: 32, 24
        /// or 8 bits.
        /// </summary>
        void InitializeFormat(PixelFormat format)
        {
            int bits = Image.GetPixelFormatSize(format);
            if (bits != 32 && bits != 24 && bits != 8)
                throw new NotSupportedException("LockedBitmap reads 32, 24 or 8 bit pixels, not " + format);
        }
    }
}

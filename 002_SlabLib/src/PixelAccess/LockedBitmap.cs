/*
 * Copies a source image into a new bitmap of a chosen pixel format and locks its bits. A managed
 * byte copy of the pixel data is kept for reads and writes by coordinate. Reads and writes touch
 * only that copy. SetDirty writes the copy back and unlocks the bits, and Lock takes a fresh copy.
 * The constructors call Lock, so pixel access works at once.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PixelAccess
{
    internal partial class LockedBitmap
    {
        Bitmap bitmap;
        BitmapData bitmapData;
        byte[] pixels;
        int width;
        int height;
        int stride;
        IntPtr scan0;
        public int Width { get { return width; } }
        public int Height() { return height; }

        public Color GetPixel(int x, int y)
        {
            int index = GetPixelIndex(x, y);
            // Pixels sit in memory as blue, green, red and, for 32 bits, alpha, which is why the
            // bytes are read in reverse.
            switch (Image.GetPixelFormatSize(bitmap.PixelFormat))
            {
                case 32: return Color.FromArgb(pixels[index + 3], pixels[index + 2], pixels[index + 1], pixels[index]);
                case 24: return Color.FromArgb(pixels[index + 2], pixels[index + 1], pixels[index]);
                // Any other format size is read as grey from one byte.
                default: return Color.FromArgb(pixels[index], pixels[index], pixels[index]);
            }
        }

        public int GetPixelIndex(int x, int y)
        {
            // Worked: at 32 bits with stride 400, pixel (3, 2) is at 2 * 400 + 3 * 32 / 8 = 812.
            return (y * stride) + (x * Image.GetPixelFormatSize(bitmap.PixelFormat) / 8);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int index = GetPixelIndex(x, y);
            switch (Image.GetPixelFormatSize(bitmap.PixelFormat))
            {
                case 32:
                    pixels[index] = color.B;
                    pixels[index + 1] = color.G;
                    pixels[index + 2] = color.R;
                    pixels[index + 3] = color.A;
                    break;
                case 24:
                    pixels[index] = color.B;
                    pixels[index + 1] = color.G;
                    pixels[index + 2] = color.R;
                    break;
                default:
                    // Grey is the integer mean of the three channels, so (30, 60, 90) stores 60.
                    pixels[index] = (byte)((color.R + color.G + color.B) / 3);
                    break;
            }
        }

        public LockedBitmap(ref Bitmap source, PixelFormat format)
        {
            InitializeFormat(format);
            // Drawing into a new bitmap of the same size converts the source to the requested
            // format and leaves the source unchanged.
            bitmap = new Bitmap( source.Width, source.Height, format);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(source, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }
            Lock();
        }
        public LockedBitmap(ref Bitmap source)
        {
            InitializeFormat(PixelFormat.Format32bppArgb);
            bitmap = new Bitmap( source.Width, source.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(source, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }
            Lock();
        }
        public void Lock()
        {
            width = bitmap.Width;
            height = bitmap.Height;
            // The stride may be larger than width times bytes per pixel because of row padding, so
            // the copy spans stride * height bytes.
            bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
            stride = bitmapData.Stride;
            scan0 = bitmapData.Scan0;
            pixels = new byte[stride * height];
            Marshal.Copy(scan0, pixels, 0, pixels.Length);
        }
        public void SetDirty(bool dirty)
        {
            // The argument is not used. Edits reach the bitmap only through this call, and the
            // bits are unlocked after it.
            Marshal.Copy(pixels, 0, scan0, pixels.Length);
            bitmap.UnlockBits(bitmapData);
        }
        public void Unlock()
        {
            // The internal bitmap is disposed without the pixel copy being written back.
            bitmap.Dispose();
        }
    }
}

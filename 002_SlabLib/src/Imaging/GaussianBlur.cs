/*
 * Blurs an EditableBitmap with an integer kernel applied along each column, so each output pixel
 * mixes the pixels above and below it. The kernel of 2·radius+1 weights and a table of
 * weight-times-value products are built on the first ProcessImage call. They are dropped whenever
 * Radius changes, so one instance can be reused across images of any size. ProcessImage splits the
 * raw bytes into four int planes, sums weighted neighbours, divides by the kernel sum and writes
 * bytes into a new bitmap. ProcessImageGreenOnly does the same for the green byte alone and copies
 * the result into blue, green and red.
 */
using System;
using System.Drawing.Imaging;

namespace Imaging
{
    public class GaussianBlur
    {
        /// <summary>
        /// Half-width of the kernel: the sum for row x covers rows x-radius through x+radius.
        /// </summary>
        private int radius;

        private int[] kernel;
        private int kernelSum;
        /// <summary>
        /// rowCache[tap, v] holds kernel[tap] * v for every byte value v, so the inner loop looks
        /// products up instead of multiplying.
        /// </summary>
        private int[,] rowCache;

        /// <summary>
        /// Radius 3 gives the kernel 1,3,5,7,5,3,1 with a sum of 25.
        /// </summary>
        public GaussianBlur() : this(3)
        {}

        public GaussianBlur(int radius)
        {
            this.Radius = radius;
        }

        private void Init()
        {
            int kernelSize = 2 * radius + 1;

            kernel = new int[kernelSize];
            rowCache = new int[kernelSize, 256];

            // Each weight is exp(-r²/5)·7 truncated to an int: r=0 gives 7, r=±1 gives 5, r=±2
            // gives 3 and r=±3 gives 1. From r=±4 (0.285) outward every weight truncates to 0, so
            // radii above 3 keep the same effective weights and only lengthen the loop.
            for (int i = 0, r = -radius; i < kernelSize; ++i, ++r)
                kernel[i] = (int)(Math.Exp(-(r * r) / 5.0) * 7);
            // Dividing by the summed weights keeps a flat area at its value: with radius 3,
            // neighbours all 200 give 200·25/25 = 200.
            kernelSum = 0;
            for (int i = 0; i < kernelSize; ++i)
                kernelSum += kernel[i];
            for (int i = 0; i < kernelSize; ++i)
                for (int k = 0; k < 256; ++k)
                    rowCache[i, k] = kernel[i] * k;
        }

        /// <summary>
        /// Reads src.argb as four bytes per pixel with rows exactly Width·4 bytes apart, and
        /// returns a new bitmap of the same size. The source is only read.
        /// </summary>
        public EditableBitmap ProcessImage(EditableBitmap src)
        {
            if (kernel == null)
                Init();
            int width = src.Width, height = src.Height;

            EditableBitmap dest = new EditableBitmap(width, height);

            // Eight full-size int planes are allocated on every call; a 1000×1000 image takes 32
            // MB of them.
            int[] b = new int[width * height], g = new int[width * height], r = new int[width * height], a = new int[width * height];
            int[] b2 = new int[width * height], g2 = new int[width * height], r2 = new int[width * height], a2 = new int[width * height];

            {
                var srcWidth = src.Width; var srcHeight = src.Height;

                {
                    var start = 0; var end = srcHeight;

                    for (int y = start; y < end; y++)
                    {
                        var planeOffset = y * width;
                        var byteOffset = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var byteIndex = byteOffset + (x * 4);

                            // Byte 0 of each pixel goes to the blue plane, then green, red and
                            // alpha; the write-back uses the same order.
                            b[planeOffset + x] = src.argb[byteIndex];
                            g[planeOffset + x] = src.argb[byteIndex + 1];
                            r[planeOffset + x] = src.argb[byteIndex + 2];
                            a[planeOffset + x] = src.argb[byteIndex + 3];
                        }
                    }
                }

                {
                    var start = 0; var end = srcWidth;

                    for (int y = start; y < end; y++)
                    {
                        // The outer loop runs over columns (y) and the inner over rows (x); each
                        // result is a weighted sum of the rows around x in column y, written
                        // row-major like the planes.
                        for (int x = 0; x < srcHeight; x++)
                        {
                            // Each sum is at most 255·kernelSum, so after the division every
                            // result lies in 0..255 and the byte casts below cannot wrap.
                            int rr = 0, rg = 0, rb = 0, ra = 0;

                            {
                                for (int k = -radius; k <= radius; ++k)
                                {
                                    // Rows past the edges repeat the edge row.
                                    var xOffset = Math.Min(Math.Max(x + k, 0), srcHeight - 1) * srcWidth + y;
                                    // Maps k from -radius..radius onto the kernel index
                                    // 0..2·radius.
                                    var tap = k + radius;

                                    rb += rowCache[tap, b[xOffset]];
                                    rg += rowCache[tap, g[xOffset]];
                                    rr += rowCache[tap, r[xOffset]];
                                    ra += rowCache[tap, a[xOffset]];
                                }
                            }

                            // Integer division truncates: a single 10 at the centre with zeros
                            // around it gives 70/25 = 2.
                            b2[x * srcWidth + y] = rb / kernelSum;
                            g2[x * srcWidth + y] = rg / kernelSum;
                            r2[x * srcWidth + y] = rr / kernelSum;
                            a2[x * srcWidth + y] = ra / kernelSum;
                        }
                    }
                }

                {
                    var start = 0; var end = srcHeight;

                    for (int y = start; y < end; y++)
                    {
                        var planeOffset = y * width;
                        var byteOffset = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var byteIndex = byteOffset + (x * 4);
                            dest.argb[byteIndex] = (byte)b2[planeOffset + x];
                            dest.argb[byteIndex + 1] = (byte)g2[planeOffset + x];
                            dest.argb[byteIndex + 2] = (byte)r2[planeOffset + x];
                            dest.argb[byteIndex + 3] = (byte)a2[planeOffset + x];
                        }
                    }
                }
            }

            return dest;
        }

        /// <summary>
        /// Produces a gray image from the blurred green channel; the alpha byte of the result is
        /// never written.
        /// </summary>
        public EditableBitmap ProcessImageGreenOnly(EditableBitmap src)
        {
            if (kernel == null)
                Init();
            int width = src.Width, height = src.Height;

            EditableBitmap dest = new EditableBitmap(width, height);

            int[] g = new int[width * height];
            int[] g2 = new int[width * height];

            {
                var srcWidth = src.Width; var srcHeight = src.Height;

                {
                    var start = 0; var end = srcHeight;

                    for (int y = start; y < end; y++)
                    {
                        var planeOffset = y * width;
                        var byteOffset = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var byteIndex = byteOffset + (x * 4);
                            g[planeOffset + x] = src.argb[byteIndex + 1];
                        }
                    }
                }

                {
                    var start = 0; var end = srcWidth;

                    for (int y = start; y < end; y++)
                    {
                        for (int x = 0; x < srcHeight; x++)
                        {
                            int rg = 0;

                            {
                                for (int k = -radius; k <= radius; ++k)
                                {
                                    var xOffset = Math.Min(Math.Max(x + k, 0), srcHeight - 1) * srcWidth + y;
                                    var tap = k + radius;

                                    rg += rowCache[tap, g[xOffset]];
                                }
                            }

                            g2[x * srcWidth + y] = rg / kernelSum;
                        }
                    }
                }

                {
                    var start = 0; var end = srcHeight;

                    for (int y = start; y < end; y++)
                    {
                        var planeOffset = y * width;
                        var byteOffset = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var byteIndex = byteOffset + (x * 4);
                            // The one blurred green value goes into bytes 0, 1 and 2, so blue,
                            // green and red match; byte 3 keeps whatever the new bitmap starts
                            // with.
                            dest.argb[byteIndex + 0] = (byte)g2[planeOffset + x];
                            dest.argb[byteIndex + 1] = (byte)g2[planeOffset + x];
                            dest.argb[byteIndex + 2] = (byte)g2[planeOffset + x];
                        }
                    }
                }
            }

            return dest;
        }

        public int Radius
        {
            get { return radius; }
            // Clearing kernel makes the next ProcessImage call rebuild the kernel, its sum and
            // rowCache for the new radius.
            set { radius = value; kernel = null; }
        }
    }
}

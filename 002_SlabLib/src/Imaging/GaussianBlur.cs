using System;
using System.Drawing.Imaging;

namespace Imaging
{
    /// <summary>
    /// Separable-style blur with an integer kernel. The multiply results are precomputed per tap
    /// for every byte value.
    /// </summary>
    public class GaussianBlur
    {
        private int radius;

        private int[] kernel;
        private int kernelSum;
        private int[,] rowCache;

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

            for (int i = 0, r = -radius; i < kernelSize; ++i, ++r)
                kernel[i] = (int)(Math.Exp(-(r * r) / 5.0) * 7);
            kernelSum = 0;
            for (int i = 0; i < kernelSize; ++i)
                kernelSum += kernel[i];
            for (int i = 0; i < kernelSize; ++i)
                for (int k = 0; k < 256; ++k)
                    rowCache[i, k] = kernel[i] * k;
        }

        public EditableBitmap ProcessImage(EditableBitmap src)
        {
            if (kernel == null)
                Init();
            var kernelSize = kernel.Length;
            int width = src.Width, height = src.Height;

            EditableBitmap dest = new EditableBitmap(width, height);

            // Channels are split into int planes in B, G, R, A order, matching the byte layout of
            // argb.
            int[] b = new int[width * height], g = new int[width * height], r = new int[width * height], a = new int[width * height];
            int[] b2 = new int[width * height], g2 = new int[width * height], r2 = new int[width * height], a2 = new int[width * height];

            {
                var srcWidth = src.Width; var srcHeight = src.Height;

                {
                    var start = 0; var end = srcHeight;

                    for (int y = start; y < end; y++)
                    {
                        var wOffset0 = y * width;
                        var wOffset1 = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var color = wOffset1 + (x * 4);

                            b[wOffset0 + x] = src.argb[color];
                            g[wOffset0 + x] = src.argb[color + 1];
                            r[wOffset0 + x] = src.argb[color + 2];
                            a[wOffset0 + x] = src.argb[color + 3];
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
                            int rr = 0, rg = 0, rb = 0, ra = 0;

                            {
                                for (int k = -radius; k <= radius; ++k)
                                {
                                    // Rows past the edges repeat the edge row.
                                    var xOffset = Math.Min(Math.Max(x + k, 0), srcHeight - 1) * srcWidth + y;
                                    var kKz = k + radius;

                                    rb += rowCache[kKz, b[xOffset]];
                                    rg += rowCache[kKz, g[xOffset]];
                                    rr += rowCache[kKz, r[xOffset]];
                                    ra += rowCache[kKz, a[xOffset]];
                                }
                            }

                            // Integer division by the kernel sum brings the weighted sum back to
                            // the 0..255 range.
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
                        var wOffset0 = y * width;
                        var wOffset1 = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var color = wOffset1 + (x * 4);
                            dest.argb[color] = (byte)b2[wOffset0 + x];
                            dest.argb[color + 1] = (byte)g2[wOffset0 + x];
                            dest.argb[color + 2] = (byte)r2[wOffset0 + x];
                            dest.argb[color + 3] = (byte)a2[wOffset0 + x];
                        }
                    }
                }
            }

            return dest;
        }

        /// <summary>
        /// Blurs the green channel only and writes it to B, G and R. Alpha is left as the new
        /// bitmap's default.
        /// </summary>
        public EditableBitmap ProcessImageGreenOnly(EditableBitmap src)
        {
            if (kernel == null)
                Init();
            var kernelSize = kernel.Length;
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
                        var wOffset0 = y * width;
                        var wOffset1 = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var color = wOffset1 + (x * 4);
                            g[wOffset0 + x] = src.argb[color + 1];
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
                                    var kKz = k + radius;

                                    rg += rowCache[kKz, g[xOffset]];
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
                        var wOffset0 = y * width;
                        var wOffset1 = y * srcWidth * 4;

                        for (int x = 0; x < srcWidth; x++)
                        {
                            var color = wOffset1 + (x * 4);
                            dest.argb[color + 0] = (byte)g2[wOffset0 + x];
                            dest.argb[color + 1] = (byte)g2[wOffset0 + x];
                            dest.argb[color + 2] = (byte)g2[wOffset0 + x];
                        }
                    }
                }
            }

            return dest;
        }

        public int Radius
        {
            get { return radius; }
            // Clearing the kernel makes the next ProcessImage rebuild the kernel for the new
            // radius.
            set { radius = value; kernel = null; }
        }
    }
}

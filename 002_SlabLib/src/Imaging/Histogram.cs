/*
 * Counts pixels into 256 bins each for red, green, blue and a gray level of 0.299R + 0.587G +
 * 0.114B truncated to a byte. Pixels enter through Add and leave through Remove, as a Color or as
 * a packed ARGB int. The bin arrays are created once in the constructor and handed out directly
 * through Red, Green, Blue, Gray and Values, so callers can also change counts. MinGray, MaxGray,
 * MinGray90Percent, GetAverageGray, Median and HighestCount read the gray bins, while GetAverage
 * reads a colour channel.
 */
using System;
using System.Linq;
using System.Drawing;

namespace Imaging
{
    public class Histogram
    {
        private int[] red = null;
        private int[] green = null;
        private int[] blue = null;
        private int[] gray = null;

        public int[] Red { get { return red; } }
        public int[] Green { get { return green; } }
        public int[] Blue { get { return blue; } }
        public int[] Gray { get { return gray; } }

        /// <summary>
        /// Adds h's counts bin by bin into this histogram's arrays; h itself is left unchanged.
        /// </summary>
        public void Add(Histogram h)
        {
            for (int i = 0; i < 256; i++)
            {
                Red[i] += h.Red[i];
                Green[i] += h.Green[i];
                Blue[i] += h.Blue[i];
                Gray[i] += h.Gray[i];
            }
        }

        public void Add(Color c)
        {
            var argb = c.ToArgb();

            // Each channel is counted at its own value; a full channel stays 255.
            var result = argb;
            if ((argb & 0x00FF0000) == 0x00FF0000)
                result = result | 0x00FF0000;
            if ((argb & 0x0000FF00) == 0x0000FF00)
                result = result | 0x0000FF00;
            if ((argb & 0x000000FF) == 0x000000FF)
                result = result | 0x000000FF;
            if ((argb & 0xFF000000) == 0xFF000000)
                result = result | unchecked((int)0xFF000000);

            argb = result;
            
            try
            {
                // Shifting and masking keeps every index in 0..255: pure red 0xFFFF0000 counts in
                // Red[255], Green[0], Blue[0] and Gray[76].
                ++Red[(argb >> 16) & 0xFF];
                ++Green[(argb >> 8) & 0xFF];
                ++Blue[argb & 0xFF];

                byte grayValue = (byte)((c.R * 0.299d) + (c.G * 0.587d) + (c.B * 0.114d));

                // Any exception while counting is discarded, and increments made before it stay in
                // place.
                ++Gray[grayValue];
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Undoes Add for the same colour.
        /// </summary>
        public void Remove(Color c)
        {
            var argb = c.ToArgb();

            try
            {
                --Red[(argb >> 16) & 0xFF];
                --Green[(argb >> 8) & 0xFF];
                --Blue[argb & 0xFF];

                byte grayValue = (byte)((c.R * 0.299d) + (c.G * 0.587d) + (c.B * 0.114d));

                --Gray[grayValue];
            }
            catch (Exception) { }
        }

        public void Add(int argb)
        {
            var result = argb;
            if ((argb & 0x00FF0000) == 0x00FF0000)
                result = result | 0x00FF0000;
            if ((argb & 0x0000FF00) == 0x0000FF00)
                result = result | 0x0000FF00;
            if ((argb & 0x000000FF) == 0x000000FF)
                result = result | 0x000000FF;
            if ((argb & 0xFF000000) == 0xFF000000)
                result = result | unchecked((int)0xFF000000);

            argb = result;

            try
            {
                ++Red[(argb >> 16) & 0xFF];
                ++Green[(argb >> 8) & 0xFF];
                ++Blue[argb & 0xFF];

                byte grayValue = (byte)((((argb >> 16) & 0xFF) * 0.299d) + (((argb >> 8) & 0xFF) * 0.587d) + ((argb & 0xFF) * 0.114d));

                ++Gray[grayValue];
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only calls made through this method are serialised against each other; a direct Add call
        /// takes no lock.
        /// </summary>
        public void ThreadedAdd(int argb)
        {
            lock (this)
            {
                Add(argb);
            }
        }

        public void Remove(int argb)
        {
            var result = argb;
            if ((argb & 0x00FF0000) == 0x00FF0000)
                result = result | 0x00FF0000;
            if ((argb & 0x0000FF00) == 0x0000FF00)
                result = result | 0x0000FF00;
            if ((argb & 0x000000FF) == 0x000000FF)
                result = result | 0x000000FF;
            if ((argb & 0xFF000000) == 0xFF000000)
                result = result | unchecked((int)0xFF000000);

            argb = result;

            try
            {
                --Red[(argb >> 16) & 0xFF];
                --Green[(argb >> 8) & 0xFF];
                --Blue[argb & 0xFF];

                byte grayValue = (byte)((((argb >> 16) & 0xFF) * 0.299d) + (((argb >> 8) & 0xFF) * 0.587d) + ((argb & 0xFF) * 0.114d));

                --Gray[grayValue];
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Truncates the weighted sum, so (255, 0, 0) gives 76.
        /// </summary>
        public static int GetStandardGray(int r, int g, int b)
        {
            return (int)((r * 0.299d) + (g * 0.587d) + (b * 0.114d));
        }

        public int MinGray
        {
            get
            {
                // Returns 0 both when bin 0 is the lowest filled bin and when the histogram is
                // empty.
                for (int i = 0; i < Gray.Length; i++)
                    if (Gray[i] > 0)
                        return i;

                return 0;
            }
        }
        public int MaxGray
        {
            get
            {
                for (int i = Gray.Length - 1; i >= 0; i--)
                    if (Gray[i] > 0)
                        return i;

                return 0;
            }
        }

        /// <summary>
        /// Walks the gray bins from low to high and returns the first non-empty bin reached once
        /// more than 90 percent of all the pixels lie in the bins below it.
        /// </summary>
        public int MinGray90Percent
        {
            get
            {
                // Example: 50 pixels at 10, 45 at 20 and 5 at 30, total 100. At bin 10, 0 of 100
                // are below; at bin 20, 50 of 100 are below. At bin 30, 95 of 100 (0.95) are
                // below, which passes 0.90, so the result is 30.
                for (int i = 0, k = 0, total = Gray.Sum(), max = Gray.Length - 1; i <= max; i++)
                {
                    if (Gray[i] > 0)
                    {
                        if ((k / (float)total) > 0.90f)
                            return i;
                    }
                    else
                        continue;

                    k += Gray[i];
                }

                // Reached when no filled bin passes the mark, for example an empty histogram or
                // one where every pixel sits in a single bin.
                return 0;
            }
        }

        public Color GetAverageColor()
        {
            return Color.FromArgb(GetAverageGray(), GetAverageGray(), GetAverageGray());
        }

        public float GetAverage(int channel)
        {
            int[] c = null;
            // Channel 0 is red, 1 is green and 2 is blue; any other value leaves c null, and
            // c.Length then throws.
            switch (channel)
            {
                case 0: c = Red; break;
                case 1: c = Green; break;
                case 2: c = Blue; break;
            }

            float result = 0, pixels = 0;
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 0)
                    continue;

                // Each bin is weighted by its value. An all-empty histogram gives 0/0.
                result += c[i] * i;
                pixels += c[i];
            }
            return result / pixels;
        }

        /// <summary>
        /// Weighted mean of the gray bins, truncated: 3 pixels at 10 and 1 at 50 give (30 + 50) / 4
        /// = 20.
        /// </summary>
        public int GetAverageGray()
        {
            float result = 0, pixels = 0;
            for (int i = 0; i < Gray.Length; i++)
            {
                if (Gray[i] == 0)
                    continue;

                result += Gray[i] * i;
                pixels += Gray[i];
            }
            return (int)(result / pixels);
        }

        public int GetAverageRed () { return (int)GetAverage(0); }
        public int GetAverageGreen() { return (int)GetAverage(1); }
        public int GetAverageBlue() { return (int)GetAverage(2); }

        public Histogram()
        {
            red = new int[256];
            green = new int[256];
            blue = new int[256];
            gray = new int[256];

            // C# already zeroes new int arrays; this loop sets every bin to zero again.
            for (int i = 0; i < 256; i++)
            {
                Red[i] = 0;
                Green[i] = 0;
                Blue[i] = 0;
                Gray[i] = 0;
            }
        }

        /// <summary>
        /// A histogram for gathering gray values through Values.
        /// </summary>
        public Histogram(bool promotedHistogram)
            : this()
        {
        }

        /// <summary>
        /// The gray counts, 256 bins.
        /// </summary>
        public int[] Values { get { return gray; } }

        /// <summary>
        /// -1 means no area is set, and Median then sums the gray counts itself.
        /// </summary>
        private int pixelArea = -1;

        /// <summary>
        /// The number of pixels the histogram stands for; the gray statistics use it in place of
        /// the sum of the counts.
        /// </summary>
        public void SetPixelArea(int area)
        {
            pixelArea = area;
        }

        /// <summary>
        /// The gray level at which half of the pixels are reached.
        /// </summary>
        public int Median
        {
            get
            {
                // With 3 pixels at 5 and 3 at 9 the total is 6, and bin 5 already reaches 3·2 ≥ 6,
                // giving 5. After SetPixelArea(10), bin 5 gives 6 < 10 and bin 9 gives 12 ≥ 10, so
                // the result is 9.
                long total = pixelArea >= 0 ? pixelArea : gray.Sum(v => (long)v), count = 0;
                for (int i = 0; i < 256; i++)
                {
                    count += gray[i];
                    if (count * 2 >= total)
                        return i;
                }
                // Reached only when twice the counted pixels stays below the set area.
                return 255;
            }
        }

        /// <summary>
        /// The highest gray level present.
        /// </summary>
        public int Maximum { get { return MaxGray; } }

        /// <summary>
        /// The gray level with the highest count.
        /// </summary>
        public int HighestCount
        {
            get
            {
                int best = 0;
                // The strict comparison keeps the lowest level among equal counts; an empty
                // histogram gives 0.
                for (int i = 1; i < 256; i++)
                    if (gray[i] > gray[best])
                        best = i;
                return best;
            }
        }

        /// <summary>
        /// A channel sharpened away from its blurred value by amount, limited to 0..255.
        /// </summary>
        public int ToRGBA(int original, int blurred, float amount)
        {
            // Example: original 100, blurred 80, amount 0.5 gives 100 + 10 = 110. The int cast
            // truncates toward zero, so blurred 103 gives -1.5 → -1 and a result of 99.
            return Math.Max(0, Math.Min(255, original + (int)((original - blurred) * amount)));
        }
    }
}

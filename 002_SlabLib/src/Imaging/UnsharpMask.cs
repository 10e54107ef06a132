using System;
using System.Linq.Expressions;
using PelleVio;
using GarviZo.Unit;

namespace Imaging
{
    /// <summary>
    /// Implement unsharp mask
    /// </summary>
    public class UnsharpMask
    {
        /// <summary>
        /// Calculates unsharp mask on input image by original Gaussian blur algorithm.
        /// </summary>
        /// <param name="source">The source image</param>
        /// <param name="sigma">Gaussian deviation value (1.0 -> 5.0). Note that values around 2.0 introduce a
        /// lot of noise</param>
        /// <param name="percent">Percent of sharpening (0.01-3.00).</param>
        public static EditableBitmap ProcessImage(
            EditableBitmap source,
            float sigma,
            TParameter percent
            )
        {
            EditableBitmap blurred = source.Clone();
            blurred.GaussianBlur(sigma);

            var sharpened = source.Clone();

            // PixelFormatSize is in bytes; formats under 24 bits are still addressed as 3 bytes per
            // pixel.
            var sourcePixelFormatSize = Math.Max(source.PixelFormatSize, 3);
            var sourceWidth = source.Width;
            float amount = percent;

            // Read once before the parallel loop so every row uses the same mode.
            var controlPressed = (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control;

            // First copy pixels of original image into sharped, but amplified (x2) by difference
            // between original and blurred image pixels.
            // In terms of unsharp mask algorithm I subtracting gausssian blurred image from
            // original and multiplaying it by value of "percent" argument, and then adding it to target image
            System.Threading.Tasks.Parallel.For(0, source.Height, y =>
                {
                    for (int x = 0; x < sourceWidth; ++x)
                    {
                        unchecked
                        {
                            int pos = (x + y * sourceWidth) * sourcePixelFormatSize;
                            for (int i = 0; i < sourcePixelFormatSize; ++i)
                            {
                                int original = source[pos + i];


                                int blur = blurred[pos + i];
                                int value = AdjustValue(
                                    original,
                                    controlPressed ? UnsharpMask.histogram.ToRGBA(original, blur, amount) : original +
                                    (int) ((original - blur)*amount), amount);
                                if (value > 255) value = 255;
                                if (value < 0) value = 0;
                                sharpened[pos + i] = (byte)value;
                            }
                        }
                    }
                });
            blurred.Dispose();
            return sharpened;
        }

        /// <summary>
        /// Returns value as given; max and percent are not used.
        /// </summary>
        private static int AdjustValue(
            int max,
            int value,
            float percent)
        {
            return value;
        }

        private static Histogram histogram = new Histogram();

        /// <summary>
        /// Build a gaussian kernel, modeled after the Matlab version
        /// </summary>
        /// <param name="Length">Side of the (square) kernel, in pixels</param>
        /// <param name="Weight">Approximate fill fraction of the kernel</param>
        /// <returns>Normalized Gaussian bell curve</returns>
        public static double[] BuildKernel(
            int Length,
            double Weight)
        {
            // Normalize the arguments
            // Lets say at least a 3x3 so its not just a single point
            Length = Math.Max(Length, 3);
            // (Semi) reasonable values for the weight
            Weight = Math.Max(Weight, 1.0e-3);

            // Create a 1D vector
            var vector = new double[Length];
            for (int i = 0; i < Length; ++i)
            {
                // The samples are evenly spaced from -Length/2 to +Length/2; for Length 3 they are
                // -1.5, 0 and 1.5.
                vector[i] = -Length / 2.0 + i * Length / (double) (Length - 1);
            }
            var filter = new double[Length];
            double total = 0;
            for (int i = 0; i < Length; ++i)
            {
                // The denominator is Weight²/2, so with Weight 1 a sample at 1 gets exp(-2).
                filter[i] = Math.Exp(-(vector[i] * vector[i]) / ((Weight * Weight) / 2.0));
                total += filter[i];
            }
            for (int i = 0; i < Length; ++i)
            {
                // Dividing by the total makes the weights sum to 1, so a filtered image keeps its
                // overall brightness.
                filter[i] /= total;
            }
            
            return filter;
        }

    }
}

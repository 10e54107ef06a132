using System.Drawing;
using PririRen;
using FenreLor;
using Imaging;

namespace Imaging
{
    /// <summary>
    /// Holds an image after lighting correction. It is built from a grid spanning the whole image.
    /// </summary>
    public class LightingCorrect
    {
        private EditableBitmap source;

        public EditableBitmap Image
        {
            get { return this.source; }
        }

        /// <summary>
        /// Runs the algorithm and extracts the lighting data into the source image.
        /// </summary>
        /// <param name="source">The source bitmap. This bitmap must be calibrated to the Grid or the correction curves will be incorrect.</param>
        public LightingCorrect(EditableBitmap source)
        {
            this.source = source;
            // CorrectGridLighting takes the image by ref and could replace it; source is
            // reassigned afterwards so Image returns the result.
            CorrectGridLighting(ref source, new Grid(new System.Drawing.PointF[] { 
                new System.Drawing.PointF(0, 0), 
                new System.Drawing.PointF(this.source.Width, 0), 
                new System.Drawing.PointF(0, this.source.Height), 
                new System.Drawing.PointF(this.source.Width, this.source.Height) }), 
                null, 
                false);
            this.source = source;
        }

        /// <summary>
        /// A simple LUT for converting nits to whites
        /// </summary>
        private static float GetNitDensity(float nits)
        {
            return nits;
        }

        private class ErrorPoint
        {
            public EditableBitmap bmp;
            public Grid grid;
            public int radius, spacing;

            public ErrorPoint(EditableBitmap bmp, Grid grid, int radius, int spacing)
            {
                this.bmp = bmp;
                this.grid = grid;
                this.radius = radius;
                this.spacing = spacing;
            }
        }

        /// <summary>
        /// Has no body: the image and grid are returned unchanged, and callers such as CorrectImage
        /// get their input back.
        /// </summary>
        public static void CorrectGridLighting(ref EditableBitmap image, Grid grid, Calibration.UpdateStatus statusFunc, bool usingSRGB)
        {
        }
    }
}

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
        /// Flat-field correction: the light falling on each tile of the image is the brightest
        /// gray there (the white of the card), taken between tile centres; each pixel of the
        /// grid's image is brightened by the brightest light over the light at its place. With
        /// sRGB the scaling is done on linear values.
        /// </summary>
        public static void CorrectGridLighting(ref EditableBitmap image, Grid grid, Calibration.UpdateStatus statusFunc, bool usingSRGB)
        {
            EditableBitmap source = image;
            int tile = System.Math.Max(8, System.Math.Min(source.Width, source.Height) / 8);
            int columns = (source.Width + tile - 1) / tile, rows = (source.Height + tile - 1) / tile;
            float[,] light = new float[columns, rows];
            float brightest = 1;
            for (int y = 0; y < source.Height; y++)
                for (int x = 0; x < source.Width; x++)
                {
                    Color c = source.GetPixelAsColor(x, y);
                    float level = GetNitDensity(Linear((c.R + c.G + c.B) / 3f, usingSRGB));
                    if (level > light[x / tile, y / tile])
                        light[x / tile, y / tile] = level;
                    if (level > brightest)
                        brightest = level;
                }

            EditableBitmap corrected = new EditableBitmap(grid.xSize, grid.ySize);
            for (int y = 0; y < grid.ySize; y++)
            {
                if (statusFunc != null)
                    statusFunc("Correcting lighting...", grid.ySize, y);
                for (int x = 0; x < grid.xSize; x++)
                {
                    V3D at = grid.Points[y][x];
                    V3D? pixel = source.GetV3d((int)System.Math.Round(at.x), (int)System.Math.Round(at.y));
                    if (pixel == null)
                        continue;
                    float gain = brightest / System.Math.Max(LightAt(light, tile, at.x, at.y), 1);
                    V3D c = pixel.Value;
                    corrected.SetV3d(x, y, new V3D(Gamma(Linear((float)c.x, usingSRGB) * gain, usingSRGB), Gamma(Linear((float)c.y, usingSRGB) * gain, usingSRGB), Gamma(Linear((float)c.z, usingSRGB) * gain, usingSRGB)));
                }
            }
            image = corrected;
        }

        /// <summary>
        /// The light at a place, interpolated between the centres of the tiles around it.
        /// </summary>
        private static float LightAt(float[,] light, int tile, double x, double y)
        {
            double fx = System.Math.Max(0, System.Math.Min(x / tile - 0.5, light.GetLength(0) - 1));
            double fy = System.Math.Max(0, System.Math.Min(y / tile - 0.5, light.GetLength(1) - 1));
            int x0 = (int)fx, y0 = (int)fy;
            int x1 = System.Math.Min(x0 + 1, light.GetLength(0) - 1), y1 = System.Math.Min(y0 + 1, light.GetLength(1) - 1);
            double u = fx - x0, v = fy - y0;
            return (float)((1 - v) * ((1 - u) * light[x0, y0] + u * light[x1, y0]) + v * ((1 - u) * light[x0, y1] + u * light[x1, y1]));
        }

        private static float Linear(float value, bool usingSRGB)
        {
            return usingSRGB ? (float)(System.Math.Pow(value / 255.0, 2.2) * 255.0) : value;
        }

        private static double Gamma(float value, bool usingSRGB)
        {
            return usingSRGB ? System.Math.Pow(System.Math.Max(0, value) / 255.0, 1 / 2.2) * 255.0 : value;
        }
    }
}

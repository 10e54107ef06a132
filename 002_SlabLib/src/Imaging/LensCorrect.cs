/*
 * Remaps image data to undo lens distortion with a quadratic in a normalised coordinate that runs
 * from -1 at the left or top edge to just under 1 at the far edge. The static x-only form pushes
 * each value of a flat row-major array into a remapped column and adds it there. The instance form
 * pulls each output pixel from a computed position in the source bitmap. The grid form reads each
 * output pixel from a precomputed sample position, working on rows in parallel and reporting
 * progress.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Imaging;

using FenreLor;

namespace Imaging
{
	public class LensCorrect
	{
		EditableBitmap source;
        public LensCorrect(EditableBitmap source) { this.source = source; }

        /// <summary>
        /// With a and c at zero the shift is linear, xOff = b * xDist.
        /// </summary>
        public static void CorrectXRadialDistortion(double b, int width, int height, ref double[] targets) { CorrectXRadialDistortion(0, b, 0, width, height, ref targets); }
        public static void CorrectXRadialDistortion(double a, double b, double c, int width, int height, ref double[] targets)
        {
            int hwidth = width/2;
            double xDist, xOff;
            int i;
            double[] corrected = new double[targets.Length];
            for(int x = 0; x < width; x++)
            {
                for(int y = 0; y < height; y++)
                {
                    xDist = (x / (double)width * 2) - 1; //-1 to 1

                    xOff = a + (b * xDist) + (c * xDist * xDist);
                    // Worked: width 100 gives hwidth 50. At x = 75, xDist is 0.5, and with a = 0,
                    // b = 1, c = 0 the result is (int)(50 + 49 * 0.5) = 74.
                    int newX = (int)(hwidth + ((hwidth - 1) * xOff));
                    // A new column past either edge is pinned to the first or last column.
                    if (newX >= width) newX = width - 1;
                    if (newX < 0) newX = 0;

                    i = y*width+newX;
                    // Indices outside the array are skipped, so a targets array shorter than width
                    // * height leaves the later pixels at zero.
                    if ((i >= targets.Length) || (i < 0) || (y * width + x >= targets.Length)) continue;
                    // Values are added, not assigned, so two source columns that land on one new
                    // column sum there. A column that no source reaches stays zero.
                    corrected[i] += targets[y * width + x];
                }
            }
            // The caller's array reference is replaced by the new array, and the old array is left
            // unchanged.
            targets = corrected;
        }

        public Bitmap CorrectRadialDistortion(double b) { return CorrectRadialDistortion(0, b, 0); }
        /// <summary>
        /// The second argument d becomes the constant term a.
        /// </summary>
        public Bitmap CorrectRadialDistortion(double b, double d) { return CorrectRadialDistortion(d, b, 0); }
        public Bitmap CorrectRadialDistortion(double a, double b, double c)
        {
            var corrected = new EditableBitmap(source.Width, source.Height);

            int hheight = source.Height / 2;
            int hwidth = source.Width / 2;

            double xDist, yDist;
            for (int x = 0; x < source.Width; x++)
            {
                for (int y = 0; y < source.Height; y++)
                {
                    yDist = (y / (double)source.Height * 2) - 1; //-1 to 1
                    xDist = (x / (double)source.Width * 2) - 1; //-1 to 1

                    double xOff = a + (b * xDist) + (c * xDist * xDist);
                    double yOff = a + (b * yDist) + (c * yDist * yDist);

                    // Each output pixel reads the source at the remapped position. With b = 1 and
                    // a = c = 0 this is close to the identity, for example x 75 of width 100 reads
                    // source x 74.
                    corrected.SetV3d(x, y, source.GetV3d((int)(hwidth + (((hwidth-1) * xOff))), (int)(hheight + (((hheight-1) * yOff)))));
                }
            }
            return corrected.Bitmap;
        }

        public static EditableBitmap CorrectGridDistortion(EditableBitmap bmp, Grid grid, Calibration.UpdateStatus statusFunc)
        {
			int width = grid.xSize, height = grid.ySize;
			EditableBitmap corrected = new EditableBitmap(width, height);

			int complete = 0;
			System.Threading.Tasks.Parallel.For(0, height, y =>
			{
                for (int x = 0; x < width; x++)
                {
					// Grid point (x, y) gives the source position for output pixel (x, y), rounded
					// to the nearest pixel.
					V3D gridPoint = grid.Points[y][x];
					corrected.SetV3d(x, y, bmp.GetV3d((int)Math.Round((float)gridPoint.x), (int)Math.Round((float)gridPoint.y)));

				}
				// Interlocked.Add keeps the shared count exact while several rows finish at once.
				System.Threading.Interlocked.Add(ref complete, width);
                // Runs on worker threads, so reports can arrive out of order. With height 200 and
                // width 300, 50 finished rows give 15000 of 60000, reported as 25 of 100.
                statusFunc("Correcting grid distortion...", 100, (int)((((float)complete) / (height * width)) * 100));
			});
			return corrected;
		}
	}
}

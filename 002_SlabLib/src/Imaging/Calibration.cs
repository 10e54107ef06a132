using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PririRen;
using GarviZo.Unit;
using FenreLor;

namespace Imaging
{
    /// <summary>
    /// Offers the capability to calibrate an EditableBitmap to an FENDETO grid, given four points defining
    /// its boundaries.
    /// </summary>
    public partial class Calibration : System.IDisposable
    {
        /// <summary>
        /// Static, so every Calibration instance shares this value.
        /// </summary>
        private static int secsLeft = 117;
        public delegate void UpdateStatus(string message, int maxValue, int currentValue);

        private Rectangle gridArea;

        private readonly Millimeter calibrationDotPitch;
        private Grid.ExposureStatus exposureErrors;
        private Grid.GridStatus gridErrors;

        private UpdateStatus statusFunc;
        private OutlineTracer.UpdateStatus outlineStatusFunc;
        private EditableBitmap calibratedImage;
        private Millimeter dotRadius;
        private EditableBitmap distortionImage;
        private EditableBitmap image;

        private int leftAvg, rightAvg, topAvg, bottomAvg, maxVelocity;
        private Color grayColor;
        private Grid optimalGrid;
        private List<List<Point>> traces;
        private List<List<Point>> badTraces;

        private int calculatedThreshold;
        private int thresholdOverride;

        private bool disposed;

        /// <summary>
        /// Gets the threshold calculated for the drive.
        /// </summary>
        public int CalculatedThreshold
        {
            get { return calculatedThreshold; }
        }

        /// <summary>
        /// Gest the normal whitepoint.  This is the whitepoint normally compensated to reflect the brightness of the light source.
        /// Although this white value is not compensated for the upsample size of the image, this function does take it into account
        /// since its multiplier is related to the brightness of the source.
        /// </summary>
        public int GetNormalUncompensatedWhite()
        {
            // Adding 0.5 before the int cast rounds to nearest. GetWhites truncates instead, so
            // for the same multiplier the two results can differ by one.
            return (int)((float)calculatedThreshold * NormalWhiteMultiplier + 0.5f);
        }

        /// <summary>
        /// Gets the calculated whitepoints for the drive.
        /// </summary>
        public void GetWhites(out int high, out int low, out int normal)
        {
            // The casts truncate, e.g. threshold 100 with multiplier 1.57 gives 157.
            high = (int)((float)calculatedThreshold * HiWhiteMultiplier );
            low = (int)((float)calculatedThreshold * LoWhiteMultiplier );
            normal = (int)((float)calculatedThreshold * NormalWhiteMultiplier );
        }


        //<summary>Gets the average gray level of the image</summary>
        public int GrayAverage
        {
            // Integer division truncates, e.g. the sides 10, 11, 11, 11 give 10.
            get { return (leftAvg + rightAvg + topAvg + bottomAvg) / 4; }
        }
        //<summary>Gets the average gray color of the image</summary>
        public Color GrayColor
        {
            get { return grayColor; }
        }
        //<summary>Gets the grid errors of the image</summary>
        public Grid.GridStatus GridErrors
        {
            get { return gridErrors; }
        }
        //<summary>Gets the exposure errors of the image</summary>
        public Grid.ExposureStatus ExposureErrors
        {
            get { return exposureErrors; }
        }
        //<summary>Gets the undistorted image</summary>
        public EditableBitmap UndistortedImage
        {
            get { return distortionImage; }
        }
        //<summary>Gets the calibrated image</summary>
        public EditableBitmap CalibratedImage
        {
            get { return calibratedImage; }
        }

        //<summary>Gets the corrected optimal Grid for the image</summary>
        public Grid CorrectionGrid
        {
            get { return optimalGrid; }
        }

        /// <summary>
        /// Gets the list of traces found during trace
        /// </summary>
        public List<List<Point>> DotTraces
        {
            get { return traces; }
        }
        /// <summary>
        /// Inits a Calibration with the given calibrationDotPitch
        /// </summary>
        public Calibration(Millimeter calibrationDotPitch, Calibration.UpdateStatus statusFunc, OutlineTracer.UpdateStatus outlineStatusFunc)
        {
            this.calibrationDotPitch = calibrationDotPitch;

            this.statusFunc = statusFunc;
            this.outlineStatusFunc = outlineStatusFunc;
            thresholdOverride = 0;
        }

        /// <summary>
        /// Analyzes the given grid image.
        /// </summary>
        /// <param name="leftTop">The top left edge of the grid</param>
        /// <param name="rightTop">The top right edge of the grid</param>
        /// <param name="leftBottom">The bottom left edge of the grid</param>
        /// <param name="rightBottom">The bottom right edge of the grid</param>
        public bool DoCalibration(Point leftTop, Point rightTop, Point leftBottom, Point rightBottom, EditableBitmap distortedGridImage)
        {
            return DoCalibration(leftTop, rightTop, leftBottom, rightBottom, distortedGridImage, false);
        }
        /// <summary>
        /// Analyzes the given grid image.
        /// </summary>
        /// <param name="leftTop">The top left edge of the grid</param>
        /// <param name="rightTop">The top right edge of the grid</param>
        /// <param name="leftBottom">The bottom left edge of the grid</param>
        /// <param name="rightBottom">The bottom right edge of the grid</param>
        public bool DoCalibration(Point leftTop, Point rightTop, Point leftBottom, Point rightBottom, EditableBitmap distortedGridImage, bool ignoreExposureErrors, EditableBitmap filteredGridImage = null)
        {
            // Save our source image and mark corners
            image = distortedGridImage;
            gridArea = new Rectangle(leftTop, new Size(rightBottom.X - leftTop.X, rightBottom.Y - leftTop.Y));

            // When a pre-filtered image is supplied, the histogram, blur and threshold steps are
            // skipped, so the gray averages and threshold keep whatever values they had before.
            if (filteredGridImage != null)
            {
                UnCropOutline(image);

                image = filteredGridImage;
            }
            else
            {
                // Find the average gray of the image
                var histogram = GetHistogram(distortedGridImage, gridArea);

                // A nonzero average from an earlier run is averaged with the new one by shifting
                // right. All four sides use the same whole-area histogram, so they stay equal
                // unless reset.
                leftAvg = leftAvg > 0 ? (leftAvg + histogram.GetAverageGray()) >> 1 : histogram.GetAverageGray();
                rightAvg = rightAvg > 0 ? (rightAvg + histogram.GetAverageGray()) >> 1 : histogram.GetAverageGray();
                topAvg = topAvg > 0 ? (topAvg + histogram.GetAverageGray()) >> 1 : histogram.GetAverageGray();
                bottomAvg = bottomAvg > 0 ? (bottomAvg + histogram.GetAverageGray()) >> 1 : histogram.GetAverageGray();
                grayColor = Color.FromArgb(GrayAverage, GrayAverage, GrayAverage);

                // Apply the gaussian blur
                statusFunc("Applying gaussian blur...", 1, 0);
                EditableBitmap blurred;
                ApplyBlur(distortedGridImage, out blurred);

                // Find the minimum radius
                statusFunc("Finding the minimum size...", 4, 1);
                // Any positive override wins. Zero or a negative value falls back to the
                // histogram's 90 percent gray.
                if (thresholdOverride > 0)
                    calculatedThreshold = thresholdOverride;
                else
                    calculatedThreshold = histogram.MinGray90Percent;
                image = blurred;
            }


            FindOutline(image, outlineStatusFunc);

            // Try to determine the lighting dead zones
            statusFunc("Cutting out lighting dead zones...", 4, 3);
            int height = 0;
            bool hasDropout = false;
            // Each column's topmost pixel brighter than the threshold (green channel) is compared
            // with the previous column's. A jump of more than four rows downward marks a dropout.
            foreach (var col in image.Find(c => c.G > calculatedThreshold))
            {
                int y = col.Min(p => p.Y);
                if (y > height + 4)
                    hasDropout = true;
                height = y;
            }

            if (hasDropout)
            {
                // Four bytes per row; only the first byte of each group is used, as a flag for the
                // rows where some column's bright area begins.
                byte[] pixels = new byte[image.Height * 4];
                foreach (var col in image.Find(c => c.G > calculatedThreshold))
                    pixels[col.Min(p => p.Y) * 4] = 255;

                statusFunc("Cutting out lighting dead zones...", 4, 4);
                bool top = false, bottom = false;
                // The band between 20% and 22% of the height counts as the normal top edge. A
                // flagged row past that band clears every row above it, minus a four-row margin.
                int top_start = (int)(0.2f * image.Height);
                int bottom_end = (int)(image.Height * 0.8f);
                int height_limit = (int)(0.02f * image.Height);
                // Only the upper half of the rows is scanned. Each flagged row i also fills five
                // rows starting at i plus half the height, in the lower half.
                for (int i = 0; i < image.Height >> 1; i++)
                {
                    if (pixels[i * 4 + 0] == 0)
                        continue;

                    if (!top && i > top_start && i < top_start + height_limit)
                        top = true;

                    if (!top && i >= top_start + height_limit)
                    {
                        for (int h = 0; h < i - 4; h++)
                            image.Fill(col => true, new Rectangle(0, h, image.Width, 1));
                        top = true;
                    }

                    if (!bottom && i + (image.Height >> 1) > bottom_end)
                    {
                        bottom = true;
                        for (int h = image.Height >> 1; h < image.Height; h++)
                            image.Fill(col => true, new Rectangle(0, h, image.Width, 1));
                    }

                    image.Fill(col => true, new Rectangle(0, i + (image.Height >> 1), image.Width, 5));
                }

                
            }

            // Blur the image so that it doesn't break apart on scan
            statusFunc("Applying final gaussian blur...", 1, 0);
            // Radius 6 here, against the default of 3 used for the first blur.
            image = new GaussianBlur(6).ProcessImage(image);

            // Determine the distortion image

            UpSample();

            //
            // This section was added to help counter dead zones created by the light source.  Now, the points
            // themselves are monitored to see if the image is not regular. Irregularity indicates
            // the presense of a dead zone and selects a filter image as determined by the density of traces.
            //
            DistortionMap(ignoreExposureErrors, distortedGridImage);

            // Marks the instance as disposed at the end of every successful run; Dispose(bool)
            // only sets the flag.
            Dispose(true);
            return true;
        }


        private static Histogram GetHistogram(EditableBitmap source, RectangleF area)
        {
            // Only pixels with some colour count, so pure black pixels stay out of the averages.
            return source.GetHistogram(i => i.R + i.G + i.B > 0, area);
        }

        private void ApplyBlur(EditableBitmap bmp, out EditableBitmap target)
        {
            GaussianBlur gaussian = new GaussianBlur();
            target = gaussian.ProcessImage(bmp);
        }

        private void UpSample()
        {
            LightingCorrect correct = new LightingCorrect(image);
            EditableBitmap lighting = correct.Image;


            EditableBitmap large;
            // The factor 0.25 makes the bitmap a quarter of the size in each axis. That is the
            // ratio the four-to-one BlendWith indexing expects.
            ResizeBitmap(image, new Size((int)(image.Width * 0.25f), (int)(image.Height * 0.25f)), out large);
            large.BlendWith(lighting, lighting, new Rectangle(0, 0, image.Width, image.Height));
            image = large;
        }

        private void CropToOutline(EditableBitmap bmp, Rectangle outline)
        {
            UnCropOutline(bmp);
            bmp.Crop(outline);
        }

        private void FindOutline(EditableBitmap bmp, OutlineTracer.UpdateStatus outlineStatusFunc)
        {
            OutlineTracer tracer = new OutlineTracer(bmp);
            tracer.BuildContour(Color.Black, outlineStatusFunc);
            var traceBounds = TraceBounds(tracer.Trace);
            UnCropOutline(bmp);
            bmp.Crop(traceBounds);
        }

        private void UnCropOutline(EditableBitmap bmp)
        {

            int amt = 0;
            // Images narrower than 50 pixels are padded out to about 50 wide before cropping. For
            // example, width 30 gives amt 10.
            if (bmp.Width < 50)
            {
                // Subtraction binds tighter than the shift, so this is (50 - Width) / 2.
                amt = 50 - bmp.Width >> 1;
            }
            bmp.UnCrop(1, 1 + amt, amt << 1, amt << 1, Color.White);
        }



        private void DistortionMap(bool ignoreExposureErrors, EditableBitmap distortedGridImage)
        {
            statusFunc("Creating distortion map...", 4, 1);
            var distortionPoints = GetGridCorners(image);

            Grid distortionMap;

            // filterNeeded runs first on every path, so traces and badTraces are always this
            // run's; with exposure errors ignored the unfiltered traces are used.
            if (( filterNeeded(out traces, out badTraces) == false ) || ( ignoreExposureErrors == true ))
            {
                CreateDistortionMap(traces, distortionPoints, out distortionMap, out gridErrors, out exposureErrors, ignoreExposureErrors);
            }
            else
                CreateDistortionMap(badTraces, distortionPoints, out distortionMap, out gridErrors, out exposureErrors, ignoreExposureErrors);


            statusFunc("Creating undistorted image...", 4, 2);
            EditableBitmap undistortedImage;

            CorrectDistortion(distortedGridImage, distortionMap, out undistortedImage);

            distortionImage = undistortedImage;

            statusFunc("Finding optimal grid...", 4, 3);
            // The correction grid is taken from the distortion map at the calibration dot pitch,
            // then used to undistort a second time.
            optimalGrid = distortionMap.GetCorrectionGrid(calibrationDotPitch);

            statusFunc("Calibrating image...", 4, 4);
            EditableBitmap calibratedBitmap;

            CorrectDistortion(undistortedImage, optimalGrid, out calibratedBitmap);

            distortionImage.BlendFrom(distortionImage, new Rectangle(0, 0, distortionImage.Width, distortionImage.Height));

            calibratedImage = calibratedBitmap;
        }

        /// <summary>
        /// Ordinal value of the ThresholdOverride. Zero uses the calculated threshold.
        /// </summary>
        public int ThresholdOverride
        {
            get { return thresholdOverride; }
            set { thresholdOverride = value; }
        }

        /// <summary>
        /// Threshold offsets: pixels at or above average+48 and those below average+24 in the
        /// lighting copy become white, the rest black. The result is the source itself, dilated and
        /// inverted in place, so the caller's bitmap is changed.
        /// </summary>
        private static EditableBitmap IsolateGrid(EditableBitmap source, Point lt, Point rt, Point lb, Point rb, int erode)
        {
            var grayAverage = GetHistogram(source, new RectangleF(0, 0, source.Width, source.Height)).GetAverageGray();

            // Clone what we have so far to get the grid area
            var gridArea = source.Clone();
            // Clamped so the threshold never exceeds 255.
            gridArea.Threshold(grayAverage + 48 > 255 ? 255 : grayAverage + 48);

            // Fill the area that's off grid
            gridArea.FloodFill(c => false, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), new Point(0, 0));
            gridArea.FloodFill(c => false, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), new Point(gridArea.Width - 2, gridArea.Height - 2));

            // Threshold the lighting so we can walk the area much faster
            var lighting = source.Clone();
            lighting.Threshold(grayAverage + 24 > 255 ? 255 : grayAverage + 24);

            // Walk the area line by line and only keep what's within, white everything else
            // this black out method makes everything off grid a path to an edge
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    if (source.GetPixelAsColor(x, y).R >= grayAverage + 48)
                        gridArea.SetPixel(x, y, Color.White);
                    else if (lighting.GetPixelAsColor(x, y).R < grayAverage + 24)
                        gridArea.SetPixel(x, y, Color.White);
                    else
                        gridArea.SetPixel(x, y, Color.Black);
                }
            }

            // Because the white areas act as a buffer during the flood fill, they need to be cleaned up or else
            // there will be an anomaly during UnCrop
            gridArea.Replace(c => c == Color.White ? Color.Black : c);

            // Start a flood fill from each of the four sides of what is considered to be the grid and completely
            // fill the off grid areas
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), lt);
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), rt);
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), lb);
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), rb);

            // Erode the source image to avoid confusing traces of dots on off grid areas
            source.Dilate(2);

            // Invert it one more time so we can process traces
            source.Invert();

            return source;
        }

        private static List<List<Point>> TraceDots(OutlineTracer.UpdateStatus statusFunc, EditableBitmap source)
        {
            OutlineTracer tracer = new OutlineTracer(source);
            tracer.BuildContour(Color.Black, statusFunc);
            return tracer.Trace;
        }

        /// <summary>
        /// Same steps as IsolateGrid but with offsets 42, 40 and 22, followed by tracing. It also
        /// changes the source in place.
        /// </summary>
        private static List<List<Point>> IsolateAndTraceGrid(EditableBitmap source, Point lt, Point rt, Point lb, Point rb, OutlineTracer.UpdateStatus outlineStatusFunc, int erode)
        {
            var grayAverage = GetHistogram(source, new RectangleF(0, 0, source.Width, source.Height)).GetAverageGray();

            // Clone what we have so far to get the grid area
            var gridArea = source.Clone();
            gridArea.Threshold(grayAverage + 42 > 255 ? 255 : grayAverage + 42);

            // Fill the area that's off grid
            gridArea.FloodFill(c => false, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), new Point(0, 0));
            gridArea.FloodFill(c => false, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), new Point(gridArea.Width - 2, gridArea.Height - 2));

            // Threshold the lighting so we can walk the area much faster
            var lighting = source.Clone();
            lighting.Threshold(grayAverage + 24 > 255 ? 255 : grayAverage + 24);

            // Walk the area line by line and only keep what's within, white everything else
            // this black out method makes everything off grid a path to an edge
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    if (source.GetPixelAsColor(x, y).R >= grayAverage + 40)
                        gridArea.SetPixel(x, y, Color.White);
                    else if (lighting.GetPixelAsColor(x, y).R < grayAverage + 22)
                        gridArea.SetPixel(x, y, Color.White);
                    else
                        gridArea.SetPixel(x, y, Color.Black);
                }
            }

            // Because the white areas act as a buffer during the flood fill, they need to be cleaned up or else
            // there will be an anomaly during UnCrop
            gridArea.Replace(c => c == Color.White ? Color.Black : c);

            // Start a flood fill from each of the four sides of what is considered to be the grid and completely
            // fill the off grid areas
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), lt);
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), rt);
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), lb);
            gridArea.FloodFill(c => true, Color.White, new Rectangle(0, 0, gridArea.Width, gridArea.Height), rb);

            // Erode the source image to avoid confusing traces of dots on off grid areas
            source.Dilate(2);

            // Invert it one more time so we can process traces
            source.Invert();


            OutlineTracer tracer = new OutlineTracer(source);
            tracer.BuildContour(Color.Black, outlineStatusFunc);
            return tracer.Trace;
        }

        /// <summary>
        /// Grows both the bitmap and the bounds by the same amounts, so the two stay consistent
        /// after padding.
        /// </summary>
        private void CropToBounds(EditableBitmap bmp, PririRen.BoundingBox bounds)
        {
            bmp.Crop(bounds);
            if (bmp.Width < 50)
            {
                // (50 - Width) / 2, because subtraction binds before the shift.
                var amt = 50 - bmp.Width >> 1;

                bmp.UnCrop(1, 1 + amt, amt << 1, amt << 1);

                bounds.UnCrop(1, 1 + amt, amt << 1, amt << 1);
            }
        }

        private void ResetOnGridErrors()
        {
            // Any point error clears the accumulated side averages, so the next run starts them
            // fresh from its own histogram.
            if (this.GridErrors.PointErrors.Errors != GridErrors.NoErrors)
            {

                this.leftAvg = 0;
                this.rightAvg = 0;
                this.topAvg = 0;
                this.bottomAvg = 0;
                this.maxVelocity = 0;

            }

        }

        /// <summary>
        /// Returns a list of the found dot centers.
        /// </summary>
        public List<Point> GetDotCenters()
        {
            // Each centre is the integer mean of a trace's points. An empty trace would divide by
            // zero.
            return new List<Point>(traces.Select(trace => new Point(trace.Sum(p => p.X) / trace.Count, trace.Sum(p => p.Y) / trace.Count)));
        }

        /// <summary>
        /// Corrects light gradient errors in an EditableBitmap against the given grid.
        /// </summary>
        public static EditableBitmap CorrectImage(EditableBitmap rawImage, Grid grid, UpdateStatus statusFunc)
        {
            var image = rawImage;
            LightingCorrect.CorrectGridLighting(ref image, grid, statusFunc, false);

            return image;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes of the managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the class.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }
        #endregion
    }
}

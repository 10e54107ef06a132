using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using GarviZo.Unit;
using FenreLor;

namespace Imaging
{
    /// <summary>
    /// The grid half of the calibration: the dots found in the working image, the distortion map
    /// they make and its application to an image.
    /// </summary>
    public partial class Calibration
    {
        // The white points as multiples of the calculated threshold.
        private const float HiWhiteMultiplier = 1.57f;
        private const float LoWhiteMultiplier = 1.25f;
        private const float NormalWhiteMultiplier = 1.4f;

        /// <summary>
        /// How many source pixels one pixel of the working image stands for.
        /// </summary>
        private float workScale = 1;

        private void ResizeBitmap(EditableBitmap bmp, Size size, out EditableBitmap target)
        {
            workScale = bmp.Width / (float)size.Width;
            using (Bitmap scaled = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(scaled))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    g.DrawImage(bmp.Bitmap, new Rectangle(0, 0, size.Width, size.Height));
                }
                target = new EditableBitmap(scaled);
            }
        }

        /// <summary>
        /// The corners of the grid area (left top, right top, left bottom, right bottom) in source
        /// pixels, within what the working image covers.
        /// </summary>
        private PointF[] GetGridCorners(EditableBitmap bmp)
        {
            RectangleF area = RectangleF.Intersect(gridArea, new RectangleF(0, 0, bmp.Width * workScale, bmp.Height * workScale));
            return new[] { new PointF(area.Left, area.Top), new PointF(area.Right, area.Top), new PointF(area.Left, area.Bottom), new PointF(area.Right, area.Bottom) };
        }

        /// <summary>
        /// Traces the dots (the blobs darker than three quarters of the average gray, not touching
        /// the image's edge) of the grid area in source pixels. Blobs far from the usual dot size come from dead zones or stains:
        /// badTraces leaves them out, and a filter is needed when there were any.
        /// </summary>
        private bool filterNeeded(out List<List<Point>> traces, out List<List<Point>> badTraces)
        {
            EditableBitmap dots = image.Clone();
            dots.Threshold(GetHistogram(dots, new RectangleF(0, 0, dots.Width, dots.Height)).GetAverageGray() * 3 / 4);
            dots.Invert();
            traces = TraceDots(outlineStatusFunc, dots)
                .Where(trace => trace.All(p => p.X > 0 && p.Y > 0 && p.X < dots.Width - 1 && p.Y < dots.Height - 1))
                .Select(trace => trace.Select(p => new Point((int)((p.X + 0.5f) * workScale), (int)((p.Y + 0.5f) * workScale))).ToList())
                .Where(trace => gridArea.Contains(Center(trace)))
                .ToList();
            if (traces.Count == 0)
            {
                badTraces = traces;
                return false;
            }
            int usual = traces.Select(trace => trace.Count).OrderBy(count => count).ElementAt(traces.Count / 2);
            badTraces = traces.Where(trace => trace.Count * 2 > usual && trace.Count < usual * 2).ToList();
            return badTraces.Count < traces.Count;
        }

        private static Point Center(List<Point> trace)
        {
            return new Point(trace.Sum(p => p.X) / trace.Count, trace.Sum(p => p.Y) / trace.Count);
        }

        /// <summary>
        /// The map from the dot centres: the board of dots (from the one nearest the left top
        /// corner, at the usual distance between neighbours) spread onto a regular grid. With too
        /// few dots for a board the map is the grid area as it is, and the status says so.
        /// </summary>
        private void CreateDistortionMap(List<List<Point>> dotTraces, PointF[] corners, out Grid map, out Grid.GridStatus status, out Grid.ExposureStatus exposure, bool ignoreExposure)
        {
            double t;
            exposure = ignoreExposure ? Grid.ExposureStatus.GoodExposure : Grid.GetExposureStatus(GrayAverage - 255, out t);

            List<Point> centers = dotTraces == null ? new List<Point>() : dotTraces.Where(trace => trace.Count > 0).Select(Center).ToList();
            double spacing = centers.Count < 2 ? 0 : centers
                .Select(c => centers.Where(o => o != c).Min(o => System.Math.Sqrt((o.X - c.X) * (o.X - c.X) + (o.Y - c.Y) * (o.Y - c.Y))))
                .OrderBy(d => d).ElementAt(centers.Count / 2);

            map = new Grid();
            PointF origin = corners[0];
            foreach (Point c in centers.OrderBy(c => (c.X - origin.X) * (c.X - origin.X) + (c.Y - origin.Y) * (c.Y - origin.Y)))
                map.AddPoint(new GridPoint(new GarviZo.BasicPoint(c.X, c.Y)));
            map.BuildDistortionCorrection(new Millimeter(spacing));
            if (spacing == 0 || map.XCount < 2 || map.YCount < 2)
            {
                map = new Grid(corners) { GridPixelSpacing = calibrationDotPitch };
                status = new Grid.GridStatus(Grid.GridProblems.InconsistentGrid);
                return;
            }
            map.BuildMap(spacing);
            status = map.Status;
        }

        private void CorrectDistortion(EditableBitmap source, Grid map, out EditableBitmap target)
        {
            target = LensCorrect.CorrectGridDistortion(source, map, statusFunc);
        }

        /// <summary>
        /// The bounds of all the traces.
        /// </summary>
        private static Rectangle TraceBounds(List<List<Point>> traces)
        {
            List<Point> all = traces.SelectMany(trace => trace).ToList();
            if (all.Count == 0)
                return Rectangle.Empty;
            return Rectangle.FromLTRB(all.Min(p => p.X), all.Min(p => p.Y), all.Max(p => p.X) + 1, all.Max(p => p.Y) + 1);
        }
    }
}

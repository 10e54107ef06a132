using System;
using System.Drawing;
using GarviZo;
using GarviZo.Unit;
using Math = System.Math;

namespace FenreLor
{
    /// <summary>
    /// A point or colour of three coordinates: a source location (x, y) in a grid map, or the
    /// red, green and blue of a pixel.
    /// </summary>
    public struct V3D
    {
        public double x, y, z;

        public V3D(double x, double y, double z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// A grid as a map for correcting an image: for each pixel (x, y) of the corrected image,
    /// Points[y][x] is where it lies in the source.
    /// </summary>
    public partial class Grid
    {
        /// <summary>
        /// What is wrong with a grid: the problem its points show.
        /// </summary>
        public class GridStatus
        {
            public GridStatus(GridProblems errors)
            {
                PointErrors = new PointStatus { Errors = errors };
            }

            public PointStatus PointErrors { get; private set; }

            public GridProblems NoErrors
            {
                get { return GridProblems.None; }
            }

            public class PointStatus
            {
                public GridProblems Errors;
            }
        }

        public int xSize { get; private set; }
        public int ySize { get; private set; }
        public V3D[][] Points { get; private set; }

        public GridStatus Status
        {
            get { return new GridStatus(FindProblemsWithGrid()); }
        }

        /// <summary>
        /// The map of the quadrilateral with the corners left top, right top, left bottom and
        /// right bottom onto an upright rectangle of its longer side lengths.
        /// </summary>
        public Grid(PointF[] corners)
        {
            PointF lt = corners[0], rt = corners[1], lb = corners[2], rb = corners[3];
            xSize = (int)Math.Round(Math.Max(Distance(lt, rt), Distance(lb, rb)));
            ySize = (int)Math.Round(Math.Max(Distance(lt, lb), Distance(rt, rb)));
            Points = new V3D[ySize][];
            for (int y = 0; y < ySize; y++)
            {
                Points[y] = new V3D[xSize];
                double v = y / (double)ySize;
                for (int x = 0; x < xSize; x++)
                {
                    double u = x / (double)xSize;
                    Points[y][x] = new V3D(
                        (1 - v) * ((1 - u) * lt.X + u * rt.X) + v * ((1 - u) * lb.X + u * rb.X),
                        (1 - v) * ((1 - u) * lt.Y + u * rt.Y) + v * ((1 - u) * lb.Y + u * rb.Y));
                }
            }
        }

        static double Distance(PointF a, PointF b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        /// <summary>
        /// Makes the map from the board of dots (BuildDistortionCorrection): the corrected image
        /// puts the dots on a regular grid of the given spacing, each cell filled by bilinear
        /// interpolation between its four dots.
        /// </summary>
        public void BuildMap(double spacing)
        {
            GridPixelSpacing = spacing;
            xSize = (int)Math.Round((XCount - 1) * spacing) + 1;
            ySize = (int)Math.Round((YCount - 1) * spacing) + 1;
            Points = new V3D[ySize][];
            for (int y = 0; y < ySize; y++)
            {
                Points[y] = new V3D[xSize];
                double gy = Math.Min(y / spacing, YCount - 1.000001);
                int cy = (int)gy;
                double v = gy - cy;
                for (int x = 0; x < xSize; x++)
                {
                    double gx = Math.Min(x / spacing, XCount - 1.000001);
                    int cx = (int)gx;
                    double u = gx - cx;
                    BasicPoint a = finalGrid[cx, cy].location, b = finalGrid[cx + 1, cy].location;
                    BasicPoint c = finalGrid[cx, cy + 1].location, d = finalGrid[cx + 1, cy + 1].location;
                    Points[y][x] = new V3D(
                        (1 - v) * ((1 - u) * a.X + u * b.X) + v * ((1 - u) * c.X + u * d.X),
                        (1 - v) * ((1 - u) * a.Y + u * b.Y) + v * ((1 - u) * c.Y + u * d.Y));
                }
            }
        }

        /// <summary>
        /// The map from this grid's corrected image to one whose dots lie the pitch apart (a pitch
        /// of one millimetre is one pixel).
        /// </summary>
        public Grid GetCorrectionGrid(Millimeter pitch)
        {
            double scale = GridPixelSpacing / (double)pitch;
            Grid result = new Grid(Version) { GridPixelSpacing = (double)pitch };
            result.xSize = (int)Math.Round((xSize - 1) / scale) + 1;
            result.ySize = (int)Math.Round((ySize - 1) / scale) + 1;
            result.Points = new V3D[result.ySize][];
            for (int y = 0; y < result.ySize; y++)
            {
                result.Points[y] = new V3D[result.xSize];
                for (int x = 0; x < result.xSize; x++)
                    result.Points[y][x] = new V3D(x * scale, y * scale);
            }
            return result;
        }
    }
}

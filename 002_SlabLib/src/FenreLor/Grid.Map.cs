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
            BasicPoint lt = new BasicPoint(corners[0].X, corners[0].Y), rt = new BasicPoint(corners[1].X, corners[1].Y);
            BasicPoint lb = new BasicPoint(corners[2].X, corners[2].Y), rb = new BasicPoint(corners[3].X, corners[3].Y);
            xSize = (int)Math.Round(Math.Max(lt.Distance(rt), lb.Distance(rb)));
            ySize = (int)Math.Round(Math.Max(lt.Distance(lb), rt.Distance(rb)));
            Points = new V3D[ySize][];
            for (int y = 0; y < ySize; y++)
            {
                Points[y] = new V3D[xSize];
                for (int x = 0; x < xSize; x++)
                    Points[y][x] = Bilinear(lt, rt, lb, rb, x / (double)xSize, y / (double)ySize);
            }
        }

        /// <summary>
        /// The place at (u, v) of the quadrilateral a (left top), b (right top), c (left bottom),
        /// d (right bottom), u and v running from 0 to 1.
        /// </summary>
        static V3D Bilinear(BasicPoint a, BasicPoint b, BasicPoint c, BasicPoint d, double u, double v)
        {
            return new V3D(
                (1 - v) * ((1 - u) * a.X + u * b.X) + v * ((1 - u) * c.X + u * d.X),
                (1 - v) * ((1 - u) * a.Y + u * b.Y) + v * ((1 - u) * c.Y + u * d.Y));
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
                    Points[y][x] = Bilinear(finalGrid[cx, cy].location, finalGrid[cx + 1, cy].location, finalGrid[cx, cy + 1].location, finalGrid[cx + 1, cy + 1].location, u, v);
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

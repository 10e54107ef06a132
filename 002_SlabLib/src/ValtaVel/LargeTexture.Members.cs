using System;
using System.Collections.Generic;
using System.Drawing;

using GarviZo;
using PririRen;

namespace ValtaVel
{
    /// <summary>
    /// The state LargeTexture.cs works with: texture size, the pixel size the textures were
    /// built from, the child textures of each band, the triangles to draw and the mouse map.
    /// </summary>
    public partial class LargeTexture
    {
        /// <summary>
        /// Width and height of each texture, powers of two.
        /// </summary>
        public int TexWidth = 2048;
        public int TexHeight = 1;

        /// <summary>
        /// The pixel size of the bitmap the textures were last built from.
        /// </summary>
        public class TextureHint
        {
            public Size TexSize;
        }

        TextureHint hint = new TextureHint();

        /// <summary>
        /// When set, a rebuild copies only the pixels inside changeAreaHint.
        /// </summary>
        public bool IsImageHollow;

        Rectangle changeAreaHint;

        /// <summary>
        /// Rows of the bitmap in each child texture.
        /// </summary>
        int childEnlargementSize = 256;

        List<LargeTexture> children = new List<LargeTexture>();

        public IList<LargeTexture> Children { get { return children; } }

        /// <summary>
        /// How deep this texture is drawn among nested textures; 0 is the front.
        /// </summary>
        public int NestedTextureLevel { get; set; }

        bool drawnOnce;

        /// <summary>
        /// The triangles made by the last CreateTexturedTriangles, sorted by texture.
        /// </summary>
        IEnumerable<LargeTextureTriangle> guaranteedRenderOrder = new List<LargeTextureTriangle>();

        MouseMappingMap _mouseMappingMap;

        void DisposeChildObjects()
        {
            foreach (LargeTexture child in children)
                child.Dispose();
        }

        /// <summary>
        /// Cells of one unit, centred on the origin, each holding the last triangle with a corner in it.
        /// </summary>
        public class MouseMappingMap
        {
            readonly LargeTextureTriangle[,] cells;

            public MouseMappingMap(int width, int height)
            {
                cells = new LargeTextureTriangle[width, height];
            }

            public int Width { get { return cells.GetLength(0); } }
            public int Height { get { return cells.GetLength(1); } }

            public LargeTextureTriangle this[int x, int y]
            {
                get { return cells[x, y]; }
                set { cells[x, y] = value; }
            }
        }
    }

    public partial class LargeTextureTriangle
    {
        /// <summary>
        /// Each corner's texture coordinates are its texel position (x, y) in the bitmap.
        /// </summary>
        public LargeTextureTriangle(PririRen.BasicTriangle t)
            : base(t)
        {
            p0.u = p0.x; p0.v = p0.y;
            p1.u = p1.x; p1.v = p1.y;
            p2.u = p2.x; p2.v = p2.y;
        }
    }

    /// <summary>
    /// What a split at one band line works from: the triangle being cut and the line.
    /// </summary>
    public class TextureSplitState
    {
        public PririRen.BasicTriangle Original;
        public int Line;

        public TextureSplitState(PririRen.BasicTriangle original, int line)
        {
            Original = original;
            Line = line;
        }
    }

    public delegate void ProgressUpdatedHandler(int progress);

    /// <summary>
    /// Depth steps between nested texture levels.
    /// </summary>
    public static class OpenGlExtensionHandler
    {
        public const double DepthValueIncrement = 1.0 / 65536;
    }

    public static class LargeTextureExtensions
    {
        /// <summary>
        /// The value floored to a multiple of step, or seed when that is lower: folded over the
        /// corners of a triangle it gives the top of the first band the triangle reaches, or
        /// seed when that comes first.
        /// </summary>
        public static int Floori(this double value, int seed, int step)
        {
            return System.Math.Min(seed, (int)System.Math.Floor(value / step) * step);
        }

        /// <summary>
        /// Cuts a triangle that crosses the horizontal line y = line: Item1 is a triangle of the
        /// part above the line (smaller y), Item2 one of the part below. Where a part is a
        /// quadrilateral, its second triangle is put in rest; else rest is left degenerate.
        /// </summary>
        public static Tuple<BasicTriangle, BasicTriangle> SplitToTwoByHorizontalLine(this BasicTriangle t, double line, ref BasicTriangle rest)
        {
            BasicPoint[] p = { t.p0, t.p1, t.p2 };
            // The corner alone on its side of the line, and the two others in winding order.
            int lone = 0;
            for (int i = 0; i < 3; i++)
                if ((p[i].y < line) != (p[(i + 1) % 3].y < line) && (p[i].y < line) != (p[(i + 2) % 3].y < line))
                    lone = i;
            BasicPoint a = p[lone], o1 = p[(lone + 1) % 3], o2 = p[(lone + 2) % 3];
            BasicPoint x1 = Cut(a, o1, line), x2 = Cut(a, o2, line);
            BasicTriangle loneSide = new BasicTriangle(a, x1, x2);
            BasicTriangle otherSide = new BasicTriangle(x1, o1, o2);
            rest = new BasicTriangle(x1, o2, x2);
            return a.y < line ? Tuple.Create(loneSide, otherSide) : Tuple.Create(otherSide, loneSide);
        }

        static BasicPoint Cut(BasicPoint a, BasicPoint b, double line)
        {
            double f = (line - a.y) / (b.y - a.y);
            return new BasicPoint(a.x + f * (b.x - a.x), line, a.z + f * (b.z - a.z));
        }
    }
}

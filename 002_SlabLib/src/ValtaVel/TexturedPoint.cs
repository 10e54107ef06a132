/*
 * A value type pairing a BasicPoint position with texture coordinates u and v; x, y and z read and
 * write the position's fields. Transform(ref m) moves only the position, and Transform(u, v)
 * shifts only the texture coordinates. Being a struct, it changes in place only when reached as a
 * field or variable, as TexturedTriangle does with p0 to p2.
 */
using System.Drawing.Imaging;


using GarviZo;
using PririRen;

namespace ValtaVel
{
    public struct TexturedPoint
    {
        public BasicPoint p;
        public double x { get { return p.x; } set { p.x = value; } }
        public double y { get { return p.y; } set { p.y = value; } }
        public double z { get { return p.z; } set { p.z = value; } }

        public double u;
        public double v;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TexturedPoint(BasicPoint bp)
        {
            // Copies the position field by field and starts u and v at 0.
            p.x = bp.x;
            p.y = bp.y;
            p.z = bp.z;
            u = 0.0;
            v = 0.0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static implicit operator BasicPoint(TexturedPoint tp)
        {
            return tp.p;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Transform(ref BasicMatrix m)
        {
            // The transformed point is computed from p and written back through x, y and z.
            BasicPoint transf = p.TransformMe(m);
            x = transf.x;
            y = transf.y;
            z = transf.z;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Transform(double uOffset, double vOffset)
        {
            u += uOffset; v += vOffset;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return "[::" + x + ", " + y + ", " + z + ", " + u + ", " + v + "::]";
        }
    }
}

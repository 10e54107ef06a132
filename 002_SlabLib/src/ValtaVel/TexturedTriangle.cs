/*
 * A triangle of three TexturedPoint corners with geometric helpers. IsDegenerate, Area and Normal
 * all start from the cross product of the vectors p0 to p1 and p0 to p2, so they depend on corner
 * order, and Reverse swaps p0 and p2 to flip that order. The corners are public fields, so
 * Transform and callers such as LargeTexture.CreateTexturedTriangles change them in place.
 */
using System.Drawing.Imaging;


using GarviZo;
using PririRen;

namespace ValtaVel
{
    public class TexturedTriangle
    {
        public TexturedPoint p0;
        public TexturedPoint p1;
        public TexturedPoint p2;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TexturedTriangle(TexturedPoint tp0, TexturedPoint tp1, TexturedPoint tp2)
        {
            p0 = tp0;
            p1 = tp1;
            p2 = tp2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TexturedTriangle(BasicTriangle t)
        {
            p0 = new TexturedPoint(t.p0);
            p1 = new TexturedPoint(t.p1);
            p2 = new TexturedPoint(t.p2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TexturedTriangle(TexturedTriangle t)
        {
            p0 = t.p0;
            p1 = t.p1;
            p2 = t.p2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static explicit operator BasicTriangle(TexturedTriangle t)
        {
            return new BasicTriangle(t.p0, t.p1, t.p2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BasicLine GetEdge01()
        {
            return new BasicLine(p0, new BasicVector(p0, p1));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BasicLine GetEdge02()
        {
            return new BasicLine(p0, new BasicVector(p0, p2));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BasicLine GetEdge12()
        {
            return new BasicLine(p1, new BasicVector(p1, p2));
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BasicPoint Centroid()
        {
            return new BasicPoint((p0.x + p1.x + p2.x) / 3.0,(p0.y + p1.y + p2.y)/3.0,(p0.z + p1.z + p2.z)/3.0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsDegenerate()
        {
            BasicVector v01 = new BasicVector(p0, p1);
            BasicVector v02 = new BasicVector(p0, p2);
            BasicVector crossProduct = v01.CrossProduct(v02);

            return BasicMath.DoubleEquals(crossProduct.x, 0.0) && BasicMath.DoubleEquals(crossProduct.y, 0.0) && BasicMath.DoubleEquals(crossProduct.z, 0.0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double Area()
        {
            BasicVector v01 = new BasicVector(p0, p1);
            BasicVector v02 = new BasicVector(p0, p2);
            BasicVector crossProduct = v01.CrossProduct(v02);

            return crossProduct.n / 2.0;    // returns area of parallelogram/2 which is the area of the triangle
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BasicVector Normal()
        {
            BasicVector v01 = new BasicVector(p0, p1);
            BasicVector v02 = new BasicVector(p0, p2);
            BasicVector crossProduct = v01.CrossProduct(v02);

            crossProduct.NormaliseMe();
            return crossProduct;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reverse()
        {
            TexturedPoint temp = p0;
            p0 = p2;
            p2 = temp;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Transform(ref BasicMatrix m)
        {
            p0.Transform(ref m);
            p1.Transform(ref m);
            p2.Transform(ref m);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Transform(double uOffset, double vOffset)
        {
            p0.Transform(uOffset, vOffset);
            p1.Transform(uOffset, vOffset);
            p2.Transform(uOffset, vOffset);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return "{" + p0 + ", " + p1 + ", " + p2 + "}";
        }
    }
}

/*
 * Feeds two triangles through one LargeTexture with a single transform passed by reference: a
 * fixed triangle first, then the caller's. Each call replaces the texture's stored render order,
 * so only the caller's pieces are left for Render, and both returned lists are dropped.
 */
using System.Windows.Forms;

using GarviZo;
using PririRen;
using ValtaVel;

namespace TextureBinding
{
    class TriangleTextureBinder
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void BindTriangles(LargeTexture texture, BasicTriangle triangle)
        {
            BasicMatrix textureTransform = new BasicMatrix();

            texture.CreateTexturedTriangles(new BasicTriangle(new BasicPoint(-1.0, 0.0, -0.5), new BasicPoint(0.0, 1.1, 0.5), new BasicPoint(1.0, 0.0, 0.5)), ref textureTransform);

            texture.CreateTexturedTriangles(triangle, ref textureTransform);
        }
    }
}

/*
 * Orders triangle pieces by their texture index alone, so sorting a list groups pieces that share
 * a texture. A null compares as smaller than any piece, and the object overload treats anything
 * that is not a LargeTextureTriangle as null.
 */
using System;

using GarviZo;
using PririRen;

namespace ValtaVel
{
    public partial class LargeTextureTriangle : TexturedTriangle, IComparable<LargeTextureTriangle>, IComparable
    {
        /// <summary>
        /// Band index set by LargeTexture.CreateTexturedTriangles and passed to GetTexture when
        /// drawing.
        /// </summary>
        public int texture;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CompareTo(LargeTextureTriangle other)
        {
            if (other == null)
                return 1;

            return texture.CompareTo(other.texture);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int CompareTo(object obj)
        {
            return CompareTo(obj as LargeTextureTriangle);
        }
    }
}

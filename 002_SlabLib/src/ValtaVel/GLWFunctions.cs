/*
 * Declares the marker shapes for drawn points and a handle that pairs an integer ID with a SlimDX
 * Direct3D 9 texture.
 */
using GarviZo;
using Imaging;

namespace ValtaVel
{
    public class Styles
    {
        public enum PointStyle
        {
            Circle,
            X,
            Cross,
            Square,
            Diamond,
        }
    }

    public class TextureHandle
    {
        public int ID { get; private set; }
        /// <summary>
        /// The loaded texture the handle stands for.
        /// </summary>
        public SlimDX.Direct3D9.Texture MyTexture { get; set; }
        /// <summary>
        /// The ID is -1 when none is given.
        /// </summary>
        public TextureHandle(int id = -1)
        {
            this.ID = id;
        }
    }
}

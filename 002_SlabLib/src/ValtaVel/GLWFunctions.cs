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

    /// <summary>
    /// ID is -1 when no id is given.
    /// </summary>
    public class TextureHandle
    {
        public int ID { get; private set; }
        public TextureHandle(int id = -1)
        {
            this.ID = id;
        }
    }
}

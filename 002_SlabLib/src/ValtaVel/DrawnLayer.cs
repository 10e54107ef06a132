using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Imaging;
using GarviZo;
using PririRen;

namespace ValtaVel
{
    /// <summary>
    /// The bitmap that layers are composited onto.
    /// </summary>
    public class RenderLayerTarget
    {
        public RenderLayerTarget(EditableBitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public EditableBitmap Bitmap { get; private set; }
    }

    /// <summary>
    /// An overlay drawn over a bitmap view: it draws itself onto a target and takes the mouse
    /// events of the view, in bitmap coordinates; each returns whether the layer took it.
    /// </summary>
    public abstract class DrawnLayer
    {
        public abstract void Composite(RenderLayerTarget target, bool allowImmediate);

        public abstract bool MouseButtonDown(MouseButtons buttons, PointF cursorBitmapLocation);

        public abstract bool MouseButtonUp(MouseButtons buttons, PointF cursorBitmapLocation);

        public virtual bool MouseMove(PointF cursorBitmapLocation, PointF newBitmapLocation, out bool cursorChanged)
        {
            cursorChanged = false;
            return false;
        }

        /// <summary>
        /// The exclusion areas as given to a layer's setter, kept as BasicPoint lists.
        /// </summary>
        protected static List<List<BasicPoint>> ToBasicAreas(List<List<Point>> areas)
        {
            return areas.ConvertAll(area => area.ConvertAll(point => new BasicPoint(point.X, point.Y)));
        }

        /// <summary>
        /// Fills each exclusion area of three or more points in translucent red.
        /// </summary>
        protected static void FillExclusionAreas(Graphics g, List<List<BasicPoint>> areas)
        {
            using (Brush exclusion = new SolidBrush(Color.FromArgb(128, Color.Red)))
            {
                foreach (List<BasicPoint> area in areas)
                    if (area.Count > 2)
                        g.FillPolygon(exclusion, area.ConvertAll(p => new PointF((float)p.x, (float)p.y)).ToArray());
            }
        }
    }

    public delegate void OnL2DChanged(int index, BasicL2D l2d);
    public delegate void OnL2DSelected(int index, BasicL2D l2d);
    public delegate void OnRectangleChanged(int index, BasicRectangle2D rectangle);
    public delegate void OnRectangleSelected(int index, BasicRectangle2D rectangle);
}

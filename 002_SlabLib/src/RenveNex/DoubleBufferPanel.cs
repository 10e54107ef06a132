/*
 * A panel that paints itself, draws everything during the paint message, double-buffers its output
 * and repaints fully when resized.
 */
using System.Windows.Forms;

namespace RenveNex
{
    public class DoubleBufferPanel : Panel
    {
        public DoubleBufferPanel()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}

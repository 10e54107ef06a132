using System.Windows.Forms;
using System.Drawing;


namespace RenveNex
{
    /// <remarks>
    /// MeasureText* measures things exactly like the text is currently measured
    /// in custom controls implemented by the team. The float version returns
    /// fraction pixels for use when that makes sense. The intent is always to
    /// insure that hmi items are fully visible.
    /// </remarks>.
    public class ControlUtils
    {
        /// <summary>
        /// Measures the control's current Text with its own font.
        /// </summary>
        static public SizeF MeasureText(Control control)
        {
            return MeasureText(control, control.Text);
        }

        static public SizeF MeasureText(Control control, string text)
        {
            // 1000 by 1000 is the proposed bound handed to the measuring call, so layout is worked
            // out against that area.
            Size proposedSize = new Size(1000, 1000);

            // Builds a new Graphics from the control for each call; the control needs a handle for
            // this to work.
            return TextRenderer.MeasureText(control.CreateGraphics(), text, control.Font, proposedSize);
        }

        /// <summary>
        /// Same measuring path as MeasureText, returned as whole pixels.
        /// </summary>
        static public Size MeasureTextInt(Control control)
        {
            return MeasureTextInt(control, control.Text);
        }

        static public Size MeasureTextInt(Control control, string text)
        {
            Size proposedSize = new Size(1000, 1000);

            // TextRenderer returns a Size, so this overload and the float one give the same
            // numbers.
            return TextRenderer.MeasureText(control.CreateGraphics(), text, control.Font, proposedSize);
        }

        /// <summary>
        /// Fills the bounds with the background colour.
        /// </summary>
        static public void CanvasClear(Graphics g, Rectangle bounds, Color back)
        {
            using (Brush brush = new SolidBrush(back))
                g.FillRectangle(brush, bounds);
        }

        /// <summary>
        /// The size of a string in pixels when laid out in the given width and height.
        /// </summary>
        static public Size CalculateStringSizeByPixel(string text, Font font, int width, int height)
        {
            return TextRenderer.MeasureText(text, font, new Size(width, height), TextFormatFlags.WordBreak);
        }
    }
}

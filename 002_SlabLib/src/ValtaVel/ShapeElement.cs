/*
 * Draws a line, box or ellipse within the bounds, turned by Angle. It uses a pen and a solid brush
 * made lazily from the stored pen colour, fill colour and pen width. Render first brings those
 * tools into line with the current values, then sets the rotated transform, draws, and restores
 * the earlier transform. For XML the colours go through string properties holding eight hex ARGB
 * digits, while the Color properties themselves are ignored. Dispose releases the pen and brush,
 * and the next draw would make them again.
 */
using GarviZo.Unit;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.Serialization;

namespace ValtaVel
{
	[Serializable]
	public class ShapeElement : CustomElementBase, IDisposable
	{
		public enum Shapes { Line, Box, Ellipse };

        /// <summary>
        /// Both cached tools are null before the first Render and after ApplyDeserializedData or
        /// Dispose, and they are always set or cleared together.
        /// </summary>
        private Brush cr_brFill;
        private Pen cr_penLine;
        private Shapes shpShape;
        private Color clPen;
        private Color clFill;
        private float spPen;
        private Degree angAngle;
        protected bool disposed;
        #region Constructors and Destructors
        /// <summary>
        /// This constructor leaves the colours as Color.Empty and the pen width at 0 until
        /// properties are set, as XmlSerializer does when it reads an element back.
        /// </summary>
        public ShapeElement()
        {
        }
        public ShapeElement(string id, Shapes shape, Color penColor, Color fillColor, RectangleF bounds)
        {
            ID = id;
            Location = bounds.Location;
            Size = bounds.Size;
            shpShape = shape;
            clPen = penColor;
            clFill = fillColor;
            spPen = 1f;
        }
        /// <summary>
        /// Draws the shape in its bounds, turned by Angle about their centre.
        /// </summary>
        public override void Render(Graphics g)
        {
            // The tools must exist before the draw methods run, because those methods use
            // cr_penLine and cr_brFill directly.
            CreateDrawingTools();
            Matrix before = g.Transform;
            g.Transform = CreateTransform(g);
            // A Shapes value outside the three members draws nothing, but the transform is still
            // restored.
            switch (shpShape)
            {
                case Shapes.Line: DrawLine(g); break;
                case Shapes.Box: DrawBox(g); break;
                case Shapes.Ellipse: DrawEllipse(g); break;
            }
            g.Transform = before;
        }
        /// <summary>
        /// The pen and brush follow the current colours and width; they are made again when one
        /// of them has changed since the last draw.
        /// </summary>
        private void CreateDrawingTools()
        {
            // If PenColor changes from Black to Red after a draw, cr_penLine.Color no longer
            // matches, so the old tools are disposed and the block below makes new ones. The cast
            // holds because cr_brFill is only ever assigned a SolidBrush.
            if (cr_penLine != null && (cr_penLine.Color != clPen || cr_penLine.Width != spPen || ((SolidBrush)cr_brFill).Color != clFill))
                ApplyDeserializedData();
            if (cr_penLine == null)
            {
                cr_penLine = new Pen(clPen, spPen);
                cr_brFill = new SolidBrush(clFill);
            }
        }
        private Matrix CreateTransform(Graphics graphics)
        {
            return RotatedTransform(graphics, angAngle);
        }
        /// <summary>
        /// A line runs from the top left to the bottom right corner of the bounds.
        /// </summary>
        private void DrawLine(Graphics graphics)
        {
            RectangleF b = Bounds;
            // Bounds (0,0,50,20) gives a line from (0,0) to (50,20) before rotation.
            graphics.DrawLine(cr_penLine, b.Left, b.Top, b.Right, b.Bottom);
        }
        private void DrawBox(Graphics graphics)
        {
            RectangleF b = Bounds;
            // The fill goes first so the outline is drawn on top of it.
            graphics.FillRectangle(cr_brFill, b);
            graphics.DrawRectangle(cr_penLine, b.X, b.Y, b.Width, b.Height);
        }
        private void DrawEllipse(Graphics graphics)
        {
            graphics.FillEllipse(cr_brFill, Bounds);
            graphics.DrawEllipse(cr_penLine, Bounds);
        }
        #endregion
        #region Serialization and Deserialization
        /// <summary>
        /// A colour given as data fills the shape.
        /// </summary>
        public override void SetContents(object data)
        {
            // Data of any other type is ignored. A new fill colour is picked up at the next Render
            // through the brush colour check.
            if (data is Color)
                FillColor = (Color)data;
        }
        /// <summary>
        /// A colour as it is written to XML: its ARGB value in hexadecimal, so transparency stays.
        /// </summary>
        private static string PrepareSerialization(Color color)
        {
            // Color.Red gives "FFFF0000", and an alpha of 0x80 shows up in the first two digits.
            return color.ToArgb().ToString("X8");
        }
        private static Color ReadSerialized(string value)
        {
            // HexNumber parsing wraps the top bit, so "FFFF0000" becomes the int -65536, which
            // FromArgb turns back into the same colour. A string that is not hex throws.
            return Color.FromArgb(int.Parse(value, System.Globalization.NumberStyles.HexNumber));
        }
        /// <summary>
        /// Drops the pen and brush, so the next draw makes them from the values read.
        /// </summary>
        private void ApplyDeserializedData()
        {
            if (cr_penLine != null)
                cr_penLine.Dispose();
            if (cr_brFill != null)
                cr_brFill.Dispose();
            cr_penLine = null;
            cr_brFill = null;
        }
        #endregion
        public Shapes Shape
        {
            get
            {
                return shpShape;
            }            set            {
                shpShape = value;
            }
        }
        /// <summary>
        /// This colour is written and read through XMLPenColor instead.
        /// </summary>
        [XmlIgnore]
        public Color PenColor
        {
            get
            {
                return clPen;
            }
            set
            {
                clPen = value;
            }
        }
        [XmlIgnore]
        public Color FillColor
        {
            get
            {
                return clFill;
            }
            set
            {
                clFill = value;
            }
        }
        /// <summary>
        /// The XML element carries the same name as the ignored Color property.
        /// </summary>
        [XmlElement("PenColor")]
        public string XMLPenColor
        {
            get
            {
                return PrepareSerialization(clPen);
            }            set            {
                clPen = ReadSerialized(value);
            }
        }
        public float PenWidth
        {
            get
            {
                return spPen;
            }            set            {
                spPen = value;
            }
        }
        [XmlElement("FillColor")]
        public string XMLfillColor
        {
            get
            {
                return PrepareSerialization(clFill);
            }            set            {
                clFill = ReadSerialized(value);
            }
        }
        public Degree Angle
        {
            get
            {
                return angAngle;
            }
            set
            {
                angAngle = value;
            }
        }
        #region IDisposable Members
        public Boolean Disposed
        {
            get
            {
                return disposed;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes a second call do nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
                ApplyDeserializedData();
            disposed = true;
        }
        #endregion
    }
}

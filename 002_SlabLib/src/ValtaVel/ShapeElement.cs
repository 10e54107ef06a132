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
		/// <summary>
		/// XmlSerializer writes enum values by member name, so renaming a member breaks existing
		/// XML.
		/// </summary>
		public enum Shapes { Line, Box, Ellipse };

        /// <summary>
        /// Private, so XmlSerializer never writes the pen and brush. Only the public shape, colour,
        /// width and angle properties are stored.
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
        /// Required by XmlSerializer to rebuild the shape from XML.
        /// </summary>
        public ShapeElement()
        {
        }
        public ShapeElement(string id, Shapes shape, Color penColor, Color fillColor, RectangleF bounds)
        {
        }
        public override void Render(Graphics g)
        {
        }
        private void CreateDrawingTools()
        {
        }
        private Matrix CreateTransform(Graphics graphics)
        {
            return default(Matrix);
        }
        private void DrawLine(Graphics graphics)
        {
        }
        private void DrawBox(Graphics graphics)
        {
        }
        private void DrawEllipse(Graphics graphics)
        {
        }
        #endregion
        #region Serialization and Deserialization
        public override void SetContents(object data)
        {
        }
        private void PrepareSerialization()
        {
        }
        private void ApplyDeserializedData()
        {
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
        /// Excluded from XML. The pen colour goes through XMLPenColor, stored under the element
        /// name PenColor.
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
        /// <summary>
        /// Excluded from XML like PenColor. The fill colour goes through XMLfillColor as element
        /// FillColor.
        /// </summary>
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
        /// Renaming this element changes the XML format. XmlSerializer ignores unknown elements, so
        /// older files would load without a pen colour.
        /// </summary>
        [XmlElement("PenColor")]
        public string XMLPenColor
        {
            get
            {
                return null;
            }            set            {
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
                return null;
            }            set            {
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
        /// <summary>
        /// Read-only, so it is not written to XML.
        /// </summary>
        public Boolean Disposed
        {
            get
            {
                return disposed;
            }
        }

        public void Dispose()
        {
        }

        protected void Dispose(bool disposing)
        {
        }
        #endregion
    }
}

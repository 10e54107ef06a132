using System;
using System.Drawing;
using System.Xml.Serialization;
using GarviZo.Unit;

namespace ValtaVel
{
	[Serializable]
	public class TextElement : CustomElementBase
    {
        /// <summary>
        /// The font is kept as family name, em size and style, which XmlSerializer can store. The
        /// Font and Brush fields below are private and never written.
        /// </summary>
        private string zStrFontFamilyName;
        private float zfltFontEmSize;
        /// <summary>
        /// FontStyle is a flags enum. Bold | Italic (1 | 2 = 3) is written to XML as "Bold Italic".
        /// </summary>
        private FontStyle zFontStyle;
        private Degree zAng;
        private string zstrContents;
        private Brush cr_text;
        private Font zTextFont;
        /// <summary>
        /// Protected so derived types can set the flag that Disposed reports.
        /// </summary>
        protected bool disposed;
        #region Properties
        public string FontFamilyName
        {
            get
            {
                return zStrFontFamilyName;
            }
            set
            {
                zStrFontFamilyName = value;
            }
        }
        public float FontEmSize
        {
            get
            {
                return zfltFontEmSize;
            }
            set
            {
                zfltFontEmSize = value;
            }
        }
        public FontStyle FontStyle
        {
            get
            {
                return zFontStyle;
            }
            set
            {
                zFontStyle = value;
            }
        }
        public string Contents
        {
            get
            {
                return zstrContents;
            }
            set
            {
                zstrContents = value;
            }
        }
        #endregion
        public Degree Angle
        {
            get
            {
                return zAng;
            }            set            {
                zAng = value;
            }
        }
        #region Constructors
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor.
        /// </summary>
        public TextElement()
        {
        }
        public TextElement(string id, string contents, Brush brush, Font font, RectangleF bounds)
        {
        }
        #endregion
        #region Rendering
        private void CreateTextFont()
        {
        }
        public override void Render(Graphics g)
        {
        }
        #endregion
        #region Deserialization
        public override void SetContents(object data)
        {
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Read-only, so XmlSerializer skips it.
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

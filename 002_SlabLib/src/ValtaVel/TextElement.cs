/*
 * Draws a string wrapped within the bounds, turned by Angle about their centre. The font is stored
 * as family name, size in points and style, so it can be written to XML and built again. The Font
 * and the brush are made at the first Render when they are missing, with defaults that cover an
 * element read back from XML. SetContents replaces the text with the string form of the data, and
 * Dispose releases the font and brush.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using GarviZo.Unit;

namespace ValtaVel
{
	[Serializable]
	public class TextElement : CustomElementBase
    {
        private string zStrFontFamilyName;
        private float zfltFontEmSize;
        private FontStyle zFontStyle;
        private Degree zAng;
        private string zstrContents;
        /// <summary>
        /// Dispose also disposes this brush, including one handed to the constructor.
        /// </summary>
        private Brush cr_text;
        /// <summary>
        /// This font is made once. Later changes to FontFamilyName, FontEmSize or FontStyle do not
        /// reach it while it is non-null.
        /// </summary>
        private Font zTextFont;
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
        public TextElement()
        {
        }
        /// <summary>
        /// Only the font's name, size and style are kept. The size is taken in points whatever unit
        /// the font used, and the Font built later uses points as its unit, so both match.
        /// </summary>
        public TextElement(string id, string contents, Brush brush, Font font, RectangleF bounds)
        {
            ID = id;
            Location = bounds.Location;
            Size = bounds.Size;
            zstrContents = contents;
            cr_text = brush;
            zStrFontFamilyName = font.FontFamily.Name;
            zfltFontEmSize = font.SizeInPoints;
            zFontStyle = font.Style;
        }
        #endregion
        #region Rendering
        /// <summary>
        /// The font is built from the stored family, size (points) and style, as it is again when
        /// the element is read back from XML.
        /// </summary>
        private void CreateTextFont()
        {
            if (zTextFont == null)
                zTextFont = new Font(zStrFontFamilyName ?? FontFamily.GenericSansSerif.Name, zfltFontEmSize > 0 ? zfltFontEmSize : 10f, zFontStyle);
            // No public brush property exists for XML, so an element read back draws in black.
            if (cr_text == null)
                cr_text = new SolidBrush(Color.Black);
        }
        /// <summary>
        /// Draws the contents wrapped inside the bounds, turned by Angle about their centre.
        /// </summary>
        public override void Render(Graphics g)
        {
            CreateTextFont();
            System.Drawing.Drawing2D.Matrix before = g.Transform;
            g.Transform = RotatedTransform(g, zAng);
            // Null contents draw as an empty string. The layout rectangle makes DrawString wrap
            // the text and clip it to Bounds.
            g.DrawString(zstrContents ?? "", zTextFont, cr_text, Bounds);
            g.Transform = before;
        }
        #endregion
        #region Deserialization
        public override void SetContents(object data)
        {
            // Null clears the text, and any other value is stored as its ToString, so 42 becomes
            // "42".
            zstrContents = data == null ? null : data.ToString();
        }
        #endregion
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

        protected void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                if (zTextFont != null)
                    zTextFont.Dispose();
                if (cr_text != null)
                    cr_text.Dispose();
            }
            // Both fields are cleared so that nothing disposed is used again.
            zTextFont = null;
            cr_text = null;
            disposed = true;
        }
        #endregion
    }
}

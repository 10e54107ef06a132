using GarviZo.Unit;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace ValtaVel
{
	[Serializable]
	public class ImageElement : CustomElementBase, IDisposable
    {
        private string sImageRef;
        /// <summary>
        /// Private, so XmlSerializer never writes the bitmap. Of the image, only the ImageRef
        /// string is stored.
        /// </summary>
        private Bitmap bmpContents;
        private Degree angAngle;
        /// <summary>
        /// Protected so derived types can set the flag that Disposed reports.
        /// </summary>
        protected bool disposed;
        #region Constructors and Destructors
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the element from XML.
        /// </summary>
        public ImageElement()
        {
        }
        public ImageElement(string id, string filename, RectangleF bounds)
        {
        }
        #endregion
        public string ImageRef
        {
            get
            {
                return sImageRef;
            }            set            {
                sImageRef = value;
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
        #region Public_Function
        public override void Render(Graphics g)
        {
        }
        public override void SetContents(object data)
        {
        }
        private void LoadContents()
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

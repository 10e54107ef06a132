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
            ID = id;
            Location = bounds.Location;
            Size = bounds.Size;
            sImageRef = filename;
            LoadContents();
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
        /// <summary>
        /// Draws the image stretched over the bounds, turned by Angle about their centre. An
        /// element read back from XML loads its image from ImageRef on the first draw.
        /// </summary>
        public override void Render(Graphics g)
        {
            if (bmpContents == null)
                LoadContents();
            if (bmpContents == null)
                return;
            Matrix before = g.Transform;
            g.Transform = RotatedTransform(g, angAngle);
            g.DrawImage(bmpContents, Bounds);
            g.Transform = before;
        }
        /// <summary>
        /// An image is drawn as given (a copy is kept); a string is taken as the image's file.
        /// </summary>
        public override void SetContents(object data)
        {
            Image image = data as Image;
            if (image != null)
            {
                ReleaseContents();
                bmpContents = new Bitmap(image);
            }
            else if (data is string)
            {
                sImageRef = (string)data;
                LoadContents();
            }
        }
        /// <summary>
        /// Loads the file ImageRef names; the file is not kept open.
        /// </summary>
        private void LoadContents()
        {
            ReleaseContents();
            if (string.IsNullOrEmpty(sImageRef) || !System.IO.File.Exists(sImageRef))
                return;
            using (Image image = Image.FromFile(sImageRef))
                bmpContents = new Bitmap(image);
        }
        private void ReleaseContents()
        {
            if (bmpContents != null)
                bmpContents.Dispose();
            bmpContents = null;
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
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
                ReleaseContents();
            disposed = true;
        }
        #endregion
    }
}

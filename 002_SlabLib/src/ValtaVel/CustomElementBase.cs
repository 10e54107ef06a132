/*
 * Abstract base for drawable elements that hold an ID, a location and a size, and draw themselves
 * with Render and take new content through SetContents. Bounds joins location and size into one
 * rectangle. Subclasses get a rotated transform from RotatedTransform, set it on the Graphics
 * before drawing, and set the earlier transform back afterwards.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace ValtaVel
{
	[Serializable]
	public abstract class CustomElementBase
    {
        private string mstrID;
		private PointF pt_LocationGlobal;
		private SizeF sizeSize;
		public abstract void Render(Graphics g);
		public abstract void SetContents(object data);

		public RectangleF Bounds 
        {            get            {
                return new RectangleF(pt_LocationGlobal, sizeSize);
            }
        }
        public string ID 
        {            get            {
                return mstrID;
            }            set            {
                mstrID = value;
            }
        }
        public PointF Location
        {
            get
            {
                return pt_LocationGlobal;
            }
            set
            {
                pt_LocationGlobal = value;
            }
        }
        public SizeF Size
        {
            get
            {
                return sizeSize;
            }            set            {
                sizeSize = value;
            }
        }

		/// <summary>
		/// The graphics' transform turned by the angle (degrees) about the element's centre.
		/// </summary>
		protected System.Drawing.Drawing2D.Matrix RotatedTransform(Graphics g, GarviZo.Unit.Degree angle)
		{
			System.Drawing.Drawing2D.Matrix transform = g.Transform;
			RectangleF bounds = Bounds;
			// The pivot is the middle of Bounds. For location (10,20) and size (100,40) it is
			// (60,40). RotateAt prepends the rotation, so it acts in element coordinates before
			// the existing transform.
			transform.RotateAt((float)angle.angle, new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
			return transform;
		}

		protected CustomElementBase()
		{
		}
	}
}

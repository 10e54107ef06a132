/*
 * Converts between pixel counts and millimetre lengths using a Ratio of millimetres over pixels:
 * GetMM multiplies by the ratio and GetPixels divides by it. The point overloads map image rows to
 * a world Y that is zero at row ySize and negative above it, and the two point methods invert each
 * other. Scaling operators return new instances, and XML persistence is left to Ratio.
 */
using GarviZo;
using GarviZo.Unit;
using System.Drawing;
using System.Drawing.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace ValtaVel
{
    public class MillimetersPerPixel : Ratio, IXmlSerializable
    {
        public MillimetersPerPixel()
            : base()
        {
        }
        public MillimetersPerPixel(Millimeter mm, double pixels)
            : base((double)mm, pixels)
        {
        }
        public MillimetersPerPixel(Millimeter mm, Pixel pixels)
            : base((double)mm, (double)pixels)
        {
        }
        public Millimeter GetMM(double pixels)
        {
            return (Millimeter)((double?)this * pixels);
        }
        public Millimeter GetMM(Pixel pixels)
        {
            return (Millimeter)((double?)this * (double?)pixels);
        }
        /// <summary>
        /// With a ratio of 0.5 and ySize 100, pixel (10, 40) gives X 5 mm and Y -(100 - 40) * 0.5 =
        /// -30 mm.
        /// </summary>
        public BasicPoint GetMM(Pixel x, Pixel y, int ySize)
        {
            return new BasicPoint(GetMM(x), -GetMM(new Pixel(ySize) - y));
        }
        public UnitOfMeasurement GetSystemUnits(double pixels)
        {
            return ((UnitOfMeasurement)GetMM(pixels)).ToSystemUnits();
        }
        public UnitOfMeasurement GetSystemUnits(Pixel pixels)
        {
            return ((UnitOfMeasurement)GetMM(pixels)).ToSystemUnits();
        }
        public double GetPixels(Millimeter mm)
        {
            return (double)((double?)mm / (double?)this);
        }
        /// <summary>
        /// Reverses GetMM(x, y, ySize): with the same ratio and ySize, (5 mm, -30 mm) gives x 10
        /// and y 100 + (-60) = 40. The int casts truncate toward zero.
        /// </summary>
        public Point GetPixels(BasicPoint worldInMM, int ySize)
        {
            return new Point((int)GetPixels((Millimeter)worldInMM.X), (int)(ySize + GetPixels((Millimeter)worldInMM.Y)));
        }
        /// <summary>
        /// Multiplies only Top and keeps Bottom. Unlike the Ratio overload, there is no null check,
        /// so l must not be null.
        /// </summary>
        public static MillimetersPerPixel operator *(MillimetersPerPixel l, double r)
        {
            MillimetersPerPixel mpp = new MillimetersPerPixel();
            mpp.Top = l.Top * r;
            mpp.Bottom = l.Bottom;
            return mpp;
        }
        public static MillimetersPerPixel operator *(MillimetersPerPixel l, Ratio r)
        {
            if (l == null || r == null)
                return null;
            MillimetersPerPixel mpp = new MillimetersPerPixel();
            mpp.Top = l.Top * r.Top;
            mpp.Bottom = l.Bottom * r.Bottom;
            return mpp;
        }
        /// <summary>
        /// Both parts are truncated to int, so Top 2.7 and Bottom 3 print as "2:3mm". A zero Bottom
        /// is tested before a zero Top.
        /// </summary>
        public override string ToString()
        {
            if (Bottom == 0.0)
                return string.Format("x{0}mm", (int)Top, false);
            if (Top == 0)
                return string.Format("x0mm");
            return string.Format("{0}:{1}mm", (int)Top, (int)Bottom, false);
        }


        #region IXmlSerializable Members

        /// <summary>
        /// Reading and writing go straight to Ratio's ReadXml and WriteXml, and no schema is
        /// supplied.
        /// </summary>
        XmlSchema IXmlSerializable.GetSchema()
        {
            return (null);
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            base.ReadXml(reader);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
        }

        #endregion
    }
}

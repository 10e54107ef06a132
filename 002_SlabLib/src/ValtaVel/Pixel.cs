/*
 * Pixel is a UnitOfMeasurement for image or screen distances. Its operators wrap base-class
 * arithmetic and comparison in Pixel-typed results and return null when an operand is null.
 * Conversions to and from millimetres go through a MillimetersPerPixel ratio and can optionally
 * flip rows against an image height ySize. PixelExtensions adds .pixel() shorthands.
 * PixelsPerMillimeter holds the inverse ratio, pixels over millimetres, with its own conversions
 * and the same text and XML handling as MillimetersPerPixel.
 */
using System;
using System.Collections.Generic;
using GarviZo;
using GarviZo.Unit;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ValtaVel
{
    public class Pixel : UnitOfMeasurement
    {
        public static readonly List<string> UnitsTags = new List<string> { "px", "pix", "pixel" };
        /// <summary>
        /// Divides the length by the ratio. When ySize is 0 or more, the result is counted from
        /// that row: with a ratio of 0.5 and ySize 100, 30 mm gives 60 and then 100 - 60 = 40. The
        /// default of -1 skips the flip.
        /// </summary>
        public Pixel(Millimeter world, MillimetersPerPixel mpp, int ySize = -1)
        {
            _value = (world / (double)mpp).value;
            if (ySize > -1)
                _value = ySize - _value;
        }
        public Pixel(double d)
        {
            _value = d;
        }
        public Pixel()
        {
            _value = 0;
        }

        public override UnitOfMeasurement Clone()
        {
            return new Pixel(_value);
        }
        public Millimeter GetWorld(MillimetersPerPixel mpp, int ySize = -1)
        {
            return GetWorld(_value, mpp, ySize);
        }
        /// <summary>
        /// This is the inverse of the converting constructor: the flip is undone before
        /// multiplying, so 40 px with ySize 100 and a ratio of 0.5 returns 60 * 0.5 = 30 mm. Unlike
        /// MillimetersPerPixel.GetMM(x, y, ySize), the flipped result here is positive, not
        /// negated.
        /// </summary>
        public static Millimeter GetWorld(double pixels, MillimetersPerPixel mpp, int ySize = -1)
        {
            if (ySize > -1)
                pixels = ySize - pixels;
            return pixels * (double)mpp;
        }
        /// <summary>
        /// Math.Round with no mode rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public int ToScreen()
        {
            return (int)System.Math.Round(_value, 0);
        }
        public override String UnitsText
        {
            get
            {
                return UnitsTags[0];
            }
        }
        /// <summary>
        /// The casts to UnitOfMeasurement select the base-class operators. Comparing as Pixel here
        /// would call this same operator again and recurse.
        /// </summary>
        public static bool operator >(Pixel l, Pixel r)
        {
            return ((l as UnitOfMeasurement) > (r as UnitOfMeasurement));
        }
        public static bool operator <(Pixel l, Pixel r)
        {
            return ((l as UnitOfMeasurement) < (r as UnitOfMeasurement));
        }
        public static bool operator >=(Pixel l, Pixel r)
        {
            return ((l as UnitOfMeasurement) >= (r as UnitOfMeasurement));
        }
        public static bool operator <=(Pixel l, Pixel r)
        {
            return ((l as UnitOfMeasurement) <= (r as UnitOfMeasurement));
        }
        /// <summary>
        /// Casting to object tests for null by reference without re-entering this overload. When
        /// only one side is null, the base operator decides.
        /// </summary>
        public static bool operator ==(Pixel l, Pixel r)
        {
            if (l as object == null && r as object == null)
                return true;
            else
                return (l as UnitOfMeasurement == r as UnitOfMeasurement);
        }
        public static bool operator !=(Pixel l, Pixel r)
        {
            if (l as object == null && r as object == null)
                return false;
            else
                return (l as UnitOfMeasurement != r as UnitOfMeasurement);
        }
        public override bool Equals(object o)
        {
            return (this as UnitOfMeasurement == o as UnitOfMeasurement);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public static Pixel operator -(Pixel d)
        {
            return (Pixel)(-((UnitOfMeasurement)d));
        }
        public static Pixel operator +(Pixel d)
        {
            return (d != null) ? new Pixel(d._value) : null;
        }
        public static Pixel operator +(Pixel l, Pixel r)
        {
            return (l != null && r != null) ? new Pixel(l._value + r._value) : null;
        }
        public static Pixel operator -(Pixel l, Pixel r)
        {
            return (l != null && r != null) ? new Pixel(l._value - r._value) : null;
        }
        public static UnitArea<Pixel> operator *(Pixel l, Pixel r)
        {
            return (l != null && r != null) ? new UnitArea<Pixel>(l._value * r._value) : null;
        }
        /// <summary>
        /// A null r makes the result null anyway. A zero r._value follows double division, so 4 / 0
        /// gives positive infinity and 0 / 0 gives NaN.
        /// </summary>
        public static UnitlessMeasurement operator /(Pixel l, Pixel r)
        {
            double denominator = r != null ? r._value : 0;
            return (l != null && r != null) ? new UnitlessMeasurement(l._value / denominator) : null;
        }
        /// <summary>
        /// Only l is checked for null; t is dereferenced to read t.Top.value.
        /// </summary>
        public static Pixel operator *(Pixel l, TParameter t)
        {
            return (l != null) ? new Pixel(l._value * t.Top.value) : null;
        }
        public static Pixel operator *(double d, Pixel t)
        {
            return (t != null) ? new Pixel(d * t._value) : null;
        }
        /// <summary>
        /// Divides the scalar by the pixel value, so 10 / 4 px gives 2.5 px, and a zero pixel value
        /// gives infinity.
        /// </summary>
        public static Pixel operator /(double d, Pixel t)
        {
            return (t != null) ? new Pixel(d / t._value) : null;
        }
        public static Pixel operator *(Pixel ml, Ratio r)
        {
            return (ml != null && r != null) ? new Pixel(ml._value * (double)r) : null;
        }
        public static Pixel operator /(Pixel ml, Ratio r)
        {
            return (ml != null && r != null) ? new Pixel(ml._value / (double)r) : null;
        }
        public static Pixel Abs(Pixel d)
        {
            return (Pixel)Abs((UnitOfMeasurement)d);
        }
        public static Pixel Ceiling(Pixel d)
        {
            return (Pixel)Ceiling((UnitOfMeasurement)d);
        }
        public static Pixel Floor(Pixel d)
        {
            return (Pixel)Floor((UnitOfMeasurement)d);
        }
    }

    /// <summary>
    /// Shorthands such as 3.pixel() or 2.5f.pixel() that widen the number to double before wrapping
    /// it.
    /// </summary>
    public static class PixelExtensions
    {
        public static Pixel pixel(this double value)
        {
            return new Pixel(value);
        }
        public static Pixel pixel(this float value)
        {
            return new Pixel((double)value);
        }
        public static Pixel pixel(this int value)
        {
            return new Pixel((double)value);
        }
    }

    public class PixelsPerMillimeter : Ratio, IXmlSerializable
    {
        public PixelsPerMillimeter()
            : base()
        {
        }
        /// <summary>
        /// Stores pixels as the first Ratio value and millimetres as the second, the reverse of
        /// MillimetersPerPixel.
        /// </summary>
        public PixelsPerMillimeter(double pixels, Millimeter mm)
            : base(pixels, (double)mm)
        {
        }
        /// <summary>
        /// Divides by the ratio where GetPixels multiplies. With a ratio of 4, 10 pixels give 2.5
        /// mm, and 2.5 mm gives back 10 pixels.
        /// </summary>
        public Millimeter GetMM(double pixels)
        {
            return (Millimeter)(pixels / (double?)this);
        }
        public double GetPixels(Millimeter mm)
        {
            return (double)((double?)this * (double?)mm);
        }
        /// <summary>
        /// Scales Top only and keeps Bottom. l is not checked for null.
        /// </summary>
        public static PixelsPerMillimeter operator *(PixelsPerMillimeter l, double r)
        {
            PixelsPerMillimeter ppm = new PixelsPerMillimeter();
            ppm.Top = l.Top * r;
            ppm.Bottom = l.Bottom;
            return ppm;
        }
        public override string ToString()
        {
            if (Bottom == 0.0)
                return string.Format("x{0}mm", (int)Top, false);
            if (Top == 0)
                return string.Format("x0mm");
            return string.Format("{0}:{1}mm", (int)Top, (int)Bottom, false);
        }


        #region IXmlSerializable Members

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

using System;
using GarviZo;
using System.Xml.Serialization;
using PelleVio;

namespace PririRen
{
    /// <summary>
    /// A plain value holder; Equals compares it field by field.
    /// </summary>
    public struct BasicHelix
    {
        public BasicPoint start;                                // Cartesian coordinates for start of geometry
        public BasicPoint end;                                  // Cartesian coordinates for end of geometry
        public BasicPoint center;                               // Cartesian coordinates for center of the helix
        public BasicVector normal; // a vector normal to the axis of the helix
        public BasicHelix(BasicPoint startval, BasicPoint endval, BasicPoint centerval, BasicVector normalval)
        {
            start = startval;
            end = endval;
            center = centerval;
            normal = normalval;
        }
        #region Compare
        /// <summary>
        /// indicates of the other helix is the same as this one
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BasicHelix)
            {
                BasicHelix l = (BasicHelix)obj;
                return (l.start == start && l.end == end && l.center == center && l.normal == normal);
            }
            // For other types this falls back to ValueType equality, which is false for a
            // non-helix object.
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", start, end, center, normal);
        }
    }
}

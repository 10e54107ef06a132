using GarviZo;
using System.Xml.Serialization;

namespace PririRen
{
    /// <summary>
    /// XML name for this type is "BasicArc", so serialized documents use that element name rather
    /// than the struct name.
    /// </summary>
    [XmlType("BasicArc")]
    public struct BasicArcSerialized
    {
        public BasicPointSerialized start;
        public BasicPointSerialized end;
        public BasicPointSerialized center;
        public BasicVectorSerialized normal;

        /// <summary>
        /// Fields are left at their default values, so the constructed value carries no data from
        /// ba.
        /// </summary>
        public BasicArcSerialized(BasicArc ba)
        {
        }

        /// <summary>
        /// Always yields null, so assigning a deserialized value to a BasicArc produces null.
        /// </summary>
        public static implicit operator BasicArc(BasicArcSerialized bas)
        {
            return null;
        }
    }

}

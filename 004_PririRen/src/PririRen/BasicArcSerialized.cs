/*
 * Carries a BasicArc's start, end, center and normal as public fields so XmlSerializer can write
 * and read it under the type name BasicArc; the constructor wraps each part, and the implicit
 * operator builds a BasicArc back from the four fields.
 */
using GarviZo;
using System.Xml.Serialization;

namespace PririRen
{
    [XmlType("BasicArc")]
    public struct BasicArcSerialized
    {
        public BasicPointSerialized start;
        public BasicPointSerialized end;
        public BasicPointSerialized center;
        public BasicVectorSerialized normal;

        public BasicArcSerialized(BasicArc ba)
        {
            start = new BasicPointSerialized(ba.start);
            end = new BasicPointSerialized(ba.end);
            center = new BasicPointSerialized(ba.center);
            normal = new BasicVectorSerialized(ba.normal);
        }

        public static implicit operator BasicArc(BasicArcSerialized bas)
        {
            return new BasicArc(bas.start, bas.end, bas.center, bas.normal);
        }
    }

}

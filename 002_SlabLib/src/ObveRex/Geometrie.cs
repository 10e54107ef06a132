/*
 * Declares Arc, a BasicArc carrying attributes, together with the standard attribute keys and the
 * XML form of the attribute map. Arc exposes the arc's points and normal for XML serialisation and
 * can write the arc as a DXF entity. AttributeDictionary writes each supported value as an
 * "attribute" element with key and type attributes. ReadXml dispatches on that type name to parse
 * the text back into the same value type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviZo;
using System.Xml.Serialization;
using System.Xml;
using PririRen;
using System.Xml.Schema;
using ValtaVel;
using System.Diagnostics;
using PelleVio;
using Unit = GarviZo.Unit;

namespace ObveRex
{
    [Serializable()]
    [DebuggerStepThrough()]
    public class Arc : AttributedGeometry<BasicArc>, IBasicArc, IBasicGeometry
    {
        public Arc()
        {
        }

        public Arc(BasicArc a)
            : base(a)
        {
        }

        public Arc(BasicArc a, Dictionary<string, object> attributes)
            : base(a, attributes)
        {
        }

        public Arc(BasicArc a, object[] attributes)
            : base(a, attributes)
        {
        }

        public Arc(AttributedGeometry<BasicArc> g)
            : base(g)
        {
        }

        public override IBasicGeometry Clone()
        {
            // Returns an Arc with a fresh attribute copy, so the clone keeps its Arc members.
            return new Arc(geometry, GetClonedAttributes());
        }

        protected override List<IBasicGeometry> ApplyAttributes(List<IBasicGeometry> pureGeometry)
        {
            // Keeps Break and GetOffset results as Arc objects rather than plain attributed
            // geometry.
            return pureGeometry.ConvertAll(g => g is BasicArc ? new Arc((BasicArc)g, GetClonedAttributes()) : g);
        }

        /// <summary>
        /// Invariant culture gives a '.' decimal point in every locale. A missing Level attribute
        /// is written as layer 0, and any other level value through its ToString.
        /// </summary>
        public string WriteDXF()
        {
            // An ARC entity: centre, radius and the angles in degrees, counterclockwise from start.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "0\nARC\n8\n{0}\n10\n{1}\n20\n{2}\n30\n{3}\n40\n{4}\n50\n{5}\n51\n{6}\n",
                this[StandardAttributes.Level] ?? 0, geometry.center.x, geometry.center.y, geometry.center.z, Radius, StartAngle().angle, EndAngle().angle);
        }

        #region IBasicArc Member

        /// <summary>
        /// Setters write straight into the wrapped arc. Along with the base Attributes element,
        /// start, end, center and normal are what XML serialisation carries. Radius and Length are
        /// ignored, and Geometry has no setter.
        /// </summary>
        [XmlElement("start")]
        public BasicPoint Start
        {
            get
            {
                return geometry.start;
            }
            set
            {
                geometry.start = value;
            }
        }

        [XmlElement("end")]
        public BasicPoint End
        {
            get
            {
                return geometry.end;
            }
            set
            {
                geometry.end = value;
            }
        }

        [XmlElement("center")]
        public BasicPoint Center
        {
            get
            {
                return geometry.center;
            }
            set
            {
                geometry.center = value;
            }
        }

        [XmlElement("normal")]
        public BasicVector Normal
        {
            get
            {
                return geometry.normal;
            }
            set
            {
                geometry.normal = value;
            }
        }

        [XmlIgnore()]
        public double Radius
        {
            get
            {
                return geometry.Radius;
            }
        }

        public Unit.Degree Sweep()
        {
            return geometry.Sweep();
        }

        public bool PointInSweep(BasicPoint p)
        {
            return geometry.PointInSweep(p);
        }

        public BasicPoint GetPoint(Unit.Degree angle, bool restrict)
        {
            return geometry.GetPoint(angle, restrict);
        }

        public Unit.Degree GetAngle(ref BasicPoint target)
        {
            return geometry.GetAngle(ref target);
        }

        public Unit.Degree StartAngle()
        {
            return geometry.StartAngle();
        }

        public Unit.Degree EndAngle()
        {
            return geometry.EndAngle();
        }

        #endregion
    }

    #region sonstiges
    /// <summary>
    /// Keys under which Render reads the colour and WriteDXF reads the level.
    /// </summary>
    public class StandardAttributes
    {
        public static readonly string Color = "__color";

        public static readonly string Level = "__level";

        public static readonly string Weight = "__weight";

        public StandardAttributes()
        {
        }
    }
    #endregion

    #region Geometry Attribute Dictionary Handling

    [XmlRoot("attribute_dictionary")]
    public class AttributeDictionary : Dictionary<string, object>, IXmlSerializable
    {
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Returning null is the usual IXmlSerializable answer; no schema is described.
            return null;
        }

        private void processElement(XmlReader reader, string typename)
        {
            // A missing type attribute gives null, which falls to the default case, so the value
            // reads back as a string.
            switch (typename)
            {
                case "int":
                case "color":
                    processInteger(reader, typename);
                    break;
                case "double":
                    processDouble(reader, typename);
                    break;
                case "bool":
                    // The key is read before the content, because ReadElementContentAsString moves
                    // the reader past the element and its attributes.
                    string key = reader.GetAttribute("key");
                    this[key] = processBool(reader);
                    break;
                default:
                    processString(reader, typename);
                    break;
            }
        }

        private void processInteger(XmlReader reader, string typename)
        {
            // A colour is stored as its ARGB integer.
            string key = reader.GetAttribute("key");
            // XmlConvert.ToInt32 throws FormatException on text that is not an integer.
            int value = XmlConvert.ToInt32(reader.ReadElementContentAsString());
            // A named colour such as Color.Red is written as -65536 and reads back as an unnamed
            // colour with the same ARGB value, which Color's own equality treats as different.
            this[key] = typename == "color" ? (object)System.Drawing.Color.FromArgb(value) : value;
        }

        private void processDouble(XmlReader reader, string typename)
        {
            string key = reader.GetAttribute("key");
            // XmlConvert reads the same culture-independent forms that writeDouble produces,
            // including INF, -INF and NaN.
            this[key] = XmlConvert.ToDouble(reader.ReadElementContentAsString());
        }

        private void processString(XmlReader reader, string typename)
        {
            string key = reader.GetAttribute("key");
            // Any unknown type name, not only "string", is read as plain text.
            this[key] = reader.ReadElementContentAsString();
        }

        private bool processBool(XmlReader reader)
        {
            // XmlConvert.ToBoolean accepts true, false, 1 and 0.
            return XmlConvert.ToBoolean(reader.ReadElementContentAsString());
        }

        public void ReadXml(XmlReader reader)
        {
            // Each attribute is an element "attribute" with its key and type name as attributes.
            bool empty = reader.IsEmptyElement;
            // IsEmptyElement had to be read before this call moves past the start tag. An empty
            // element has no end tag, so returning early avoids ReadEndElement.
            reader.ReadStartElement();
            if (empty)
                return;
            reader.MoveToContent();
            // MoveToContent skips whitespace and comments, and the loop stops at the first
            // non-element node, the closing tag. Entries already in the dictionary are kept, and a
            // repeated key takes the last value.
            while (reader.NodeType == XmlNodeType.Element)
            {
                processElement(reader, reader.GetAttribute("type"));
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        private static void writeColor(XmlWriter writer, string key, System.Drawing.Color v)
        {
            writeElement(writer, key, "color", XmlConvert.ToString(v.ToArgb()));
        }

        private static void writeDouble(XmlWriter writer, string key, double v)
        {
            writeElement(writer, key, "double", XmlConvert.ToString(v));
        }

        private static void writeInteger(XmlWriter writer, string key, int v)
        {
            writeElement(writer, key, "int", XmlConvert.ToString(v));
        }

        private static void writeString(XmlWriter writer, string key, string v)
        {
            writeElement(writer, key, "string", v);
        }

        private static bool writeTyped(XmlWriter writer, string key, object v)
        {
            // Tests use exact boxed types, so a long, float or null value matches nothing and
            // returns false. Each type name written here is one that processElement switches on,
            // so these five types read back as the same type.
            if (v is System.Drawing.Color)
                writeColor(writer, key, (System.Drawing.Color)v);
            else if (v is double)
                writeDouble(writer, key, (double)v);
            else if (v is int)
                writeInteger(writer, key, (int)v);
            else if (v is string)
                writeString(writer, key, (string)v);
            else if (v is bool)
                writeElement(writer, key, "bool", XmlConvert.ToString((bool)v));
            else
                return false;
            return true;
        }

        private static void writeElement(XmlWriter writer, string key, string typename, string value)
        {
            writer.WriteStartElement("attribute");
            writer.WriteAttributeString("key", key);
            writer.WriteAttributeString("type", typename);
            // WriteString escapes the text for XML.
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// XmlSerializer writes the enclosing element itself, so only the child elements are
        /// written here.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Values of other types are left out.
            foreach (KeyValuePair<string, object> pair in this)
                writeTyped(writer, pair.Key, pair.Value);
        }

        public override string ToString()
        {
            // For __level=3 and a=true this gives "__level=3; a=True", in the dictionary's
            // enumeration order.
            return string.Join("; ", this.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
    #endregion
}

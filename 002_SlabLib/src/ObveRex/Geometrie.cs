using System;
using System.Collections.Generic;
using GarviZo;
using System.Xml.Serialization;
using System.Xml;
using PririRen;
using System.Xml.Schema;
using ValtaVel;
using FENDETOCore;
using System.Diagnostics;
using PelleVio;
using Unit = GarviZo.Unit;

namespace ObveRex
{
    /// <summary>
    /// DebuggerStepThrough on the class applies to every member of Arc.
    /// </summary>
    [Serializable()]
    [DebuggerStepThrough()]
    public class Arc : AttributedGeometry<BasicArc>, IBasicArc, IBasicGeometry
    {
        /// <summary>
        /// A parameterless constructor is needed for XmlSerializer.
        /// </summary>
        public Arc()
        {
        }

        public Arc(BasicArc a)
        {
        }

        public Arc(BasicArc a, Dictionary<string, object> attributes)
        {
        }

        public Arc(BasicArc a, object[] attributes)
        {
        }

        /// <summary>
        /// Builds an Arc from a generic attributed arc.
        /// </summary>
        public Arc(AttributedGeometry<BasicArc> g)
        {
        }

        public override IBasicGeometry Clone()
        {
            return null;
        }

        protected override List<IBasicGeometry> ApplyAttributes(List<IBasicGeometry> pureGeometry)
        {
            return null;
        }

        /// <summary>
        /// Returns the arc as DXF text.
        /// </summary>
        public string WriteDXF()
        {
            return null;
        }

        #region IBasicArc Member

        /// <summary>
        /// Start, end, center and normal are the XML element names. Renaming any of them stops
        /// existing files from loading.
        /// </summary>
        [XmlElement("start")]
        public BasicPoint Start
        {
            get
            {
                return default(BasicPoint);
            }
            set
            {
            }
        }

        [XmlElement("end")]
        public BasicPoint End
        {
            get
            {
                return default(BasicPoint);
            }
            set
            {
            }
        }

        [XmlElement("center")]
        public BasicPoint Center
        {
            get
            {
                return default(BasicPoint);
            }
            set
            {
            }
        }

        [XmlElement("normal")]
        public BasicVector Normal
        {
            get
            {
                return default(BasicVector);
            }
            set
            {
            }
        }

        /// <summary>
        /// Kept out of XML, and has no setter. Only the four elements above are stored.
        /// </summary>
        [XmlIgnore()]
        public double Radius
        {
            get
            {
                return 0;
            }
        }

        public Unit.Degree Sweep()
        {
            return default(Unit.Degree);
        }

        /// <summary>
        /// restrict on GetPoint and PointInSweep both relate positions to the arc's sweep between
        /// StartAngle and EndAngle.
        /// </summary>
        public bool PointInSweep(BasicPoint p)
        {
            return true;
        }

        public BasicPoint GetPoint(Unit.Degree angle, bool restrict)
        {
            return default(BasicPoint);
        }

        public Unit.Degree GetAngle(ref BasicPoint target)
        {
            return default(Unit.Degree);
        }

        public Unit.Degree StartAngle()
        {
            return default(Unit.Degree);
        }

        public Unit.Degree EndAngle()
        {
            return default(Unit.Degree);
        }

        #endregion
    }

    #region sonstiges
    /// <summary>
    /// Standard attribute keys, with a double underscore prefix. They are static readonly rather
    /// than const, so other assemblies read the value at run time.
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

    /// <summary>
    /// Implements IXmlSerializable because XmlSerializer cannot handle a Dictionary on its own. The
    /// root element is attribute_dictionary.
    /// </summary>
    [XmlRoot("attribute_dictionary")]
    public class AttributeDictionary : Dictionary<string, object>, IXmlSerializable
    {
        /// <summary>
        /// IXmlSerializable expects GetSchema to return null.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The read-side helpers choose parsing by typename, one each for integer, double, string
        /// and bool values.
        /// </summary>
        private void processElement(XmlReader reader, string typename)
        {
        }

        private void processInteger(XmlReader reader, string typename)
        {
        }

        private void processDouble(XmlReader reader, string typename)
        {
        }

        private void processString(XmlReader reader, string typename)
        {
        }

        private bool processBool(XmlReader reader)
        {
            return true;
        }

        /// <summary>
        /// ReadXml must accept the same element and type names that WriteXml produces. Otherwise
        /// saved attributes do not load back.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
        }

        /// <summary>
        /// Typed write helpers for Color, double, int and string. They pair with the process
        /// helpers on the read side.
        /// </summary>
        private static void writeColor(XmlWriter writer, string key, System.Drawing.Color v)
        {
        }

        private static void writeDouble(XmlWriter writer, string key, double v)
        {
        }

        private static void writeInteger(XmlWriter writer, string key, int v)
        {
        }

        private static void writeString(XmlWriter writer, string key, string v)
        {
        }

        /// <summary>
        /// The bool result tells whether the value's type was one that writeTyped handles.
        /// </summary>
        private static bool writeTyped(XmlWriter writer, string key, object v)
        {
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
        }

        public override string ToString()
        {
            return null;
        }
    }
    #endregion
}

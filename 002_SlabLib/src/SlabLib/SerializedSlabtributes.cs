/*
 * Holds slabtributes for XmlSerializer as one Slabtributes element whose items are tagged by their
 * listed type.
 */
namespace SlabLib
{
    using System.Xml.Serialization;
    using SlabLib.Slabtributes;

    public class SerializedSlabtributes
    {
        /// <summary>
        /// An item is read back as the type its element name names; XmlSerializer cannot write an
        /// item of an unlisted type.
        /// </summary>
        [XmlArray("Slabtributes")]
        [XmlArrayItem(typeof(SlabtributeDate), ElementName = "SlabtributeDate")]
        [XmlArrayItem(typeof(SlabtributeData), ElementName = "SlabtributeData")]
        [XmlArrayItem(typeof(SlabtributeText), ElementName = "SlabtributeText")]
        [XmlArrayItem(typeof(SlabtributeBoolean), ElementName = "SlabtributeBoolean")]
        [XmlArrayItem(typeof(SlabtributeL), ElementName = "SlabtributeL")]
        [XmlArrayItem(typeof(SlabtributeNumeric), ElementName = "SlabtributeNumeric")]
        public SlabtributeData[] Slabtributes;

        public SerializedSlabtributes() { }
    }
}

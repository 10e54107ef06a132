/*
 * Lets a Dictionary be written and read by XmlSerializer through IXmlSerializable. WriteXml writes
 * only the content: one item element per pair, with key and value children that an XmlSerializer
 * for each type fills. ReadXml reads the enclosing element itself, then walks the same item, key
 * and value shape back, adding each pair.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PelleVio
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one item element a pair, each with a
    /// key and a value element written by XmlSerializer for the key and value types.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keys = new XmlSerializer(typeof(TKey)), values = new XmlSerializer(typeof(TValue));
            // This is checked before entering the element because an empty <dictionary/> has no
            // end tag, so the loop and the final ReadEndElement would run past it.
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;
            // MoveToContent skips whitespace, so the loop sees either the next item or the
            // wrapper's end tag.
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)keys.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)values.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Indexer assignment, so a repeated key keeps its last value instead of throwing.
                this[key] = value;
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // The serializers are built once per call and reused for every pair.
            XmlSerializer keys = new XmlSerializer(typeof(TKey)), values = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keys.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                values.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}

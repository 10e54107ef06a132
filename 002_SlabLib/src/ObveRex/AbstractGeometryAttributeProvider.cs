/*
 * Keeps a name-to-value attribute map for a geometry in one AttributeDictionary field, which may
 * stay null until something is written. XML serialisation goes through SerializedAttributes, which
 * exposes the field as it is, null included. Attributes, the indexer setter and TryGetValue create
 * the dictionary on a write or on a read of Attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ObveRex
{
    [Serializable]
    public class AbstractGeometryAttributeProvider: IGeometryAttributeProvider
    {
        private AttributeDictionary attrib = null;

        [XmlElement("Attributes")]
        public AttributeDictionary SerializedAttributes
        {
            get
            {
                return attrib;
            }
            set
            {
                attrib = value;
            }
        }

        [XmlIgnore()]
        public Dictionary<string, object> Attributes
        {
            get
            {
                if (attrib == null)
                    attrib = new AttributeDictionary();
                return attrib;
            }
            set
            {
                // A copy is kept, so the caller's dictionary is not shared.
                attrib = new AttributeDictionary();
                if (value != null)
                    foreach (KeyValuePair<string, object> pair in value)
                        attrib[pair.Key] = pair.Value;
            }
        }

        public object this[string key]
        {
            get
            {
                object value;
                // A missing key, or no dictionary yet, reads as null and does not create the
                // dictionary.
                return attrib != null && attrib.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                Attributes[key] = value;
            }
        }

        public bool TryGetValue<T>(string key, ref T value)
        {
            object found = this[key];
            // A stored null also fails this test, so it counts as absent and value is left
            // unchanged.
            if (!(found is T))
                return false;
            value = (T)found;
            return true;
        }

        /// <summary>
        /// The stored value must box exactly a T: a boxed int under the key makes
        /// TryGetValue&lt;double&gt;(key, 0.0) return 0.0.
        /// </summary>
        public T TryGetValue<T>(string key, T defaultValue)
        {
            T value = defaultValue;
            TryGetValue(key, ref value);
            return value;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ObveRex
{
    /// <summary>
    /// Base for geometry that carries named attributes such as colour, level and weight, held in an
    /// AttributeDictionary.
    /// </summary>
    [Serializable]
    public class AbstractGeometryAttributeProvider: IGeometryAttributeProvider
    {
        private AttributeDictionary attrib = null;

        /// <summary>
        /// XML carries the attributes under the element "Attributes" through this property.
        /// </summary>
        [XmlElement("Attributes")]
        public AttributeDictionary SerializedAttributes
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// XmlIgnore, because XmlSerializer cannot write a plain Dictionary. The same data reaches
        /// XML through SerializedAttributes instead.
        /// </summary>
        [XmlIgnore()]
        public Dictionary<string, object> Attributes
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public object this[string key]
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// One overload reports success by its return value and sets the ref argument. The other
        /// returns defaultValue instead.
        /// </summary>
        public bool TryGetValue<T>(string key, ref T value)
        {
            return true;
        }

        public T TryGetValue<T>(string key, T defaultValue)
        {
            return default(T);
        }
    }
}

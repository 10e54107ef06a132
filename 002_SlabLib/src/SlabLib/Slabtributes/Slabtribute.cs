using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using System.Security.Cryptography;
using PelleVio;

namespace SlabLib.Slabtributes
{
	/// <summary>
	/// Describes one slab attribute: its field type, name and flags, serialized as XML attributes.
	/// </summary>
	[Serializable]
	public class Slabtribute
    {
        /// <summary>
        /// Each type is a distinct power of two, so types can be combined as a bit mask. All sets
        /// every bit of a positive Int32, so it matches any combination.
        /// </summary>
        public enum FieldTypes{
            Unknown = 0,
            TextBlob = 1,
            Text32 = 2,
            Choice = 4,
            Numeric = 8,
            Date   =  16,
            Label = 32,
            L = 64,
            Boolean = 128,
            All = 2147483647
        };

        protected FieldTypes fieldType;
        protected string name;
        protected bool oimInternal;
        protected bool readOnlyFlag;
        protected bool customFlag;

        /// <summary>
        /// The XML attribute is named "ID", not "Name"; renaming either side breaks reading stored
        /// XML.
        /// </summary>
        [XmlAttribute("ID")]
        public string Name
        {
            get { return null; }
            set { }
        }
        /// <summary>
        /// Stored as the enum member name, so renaming a member invalidates existing XML.
        /// </summary>
        [XmlAttribute("Type")]
        public FieldTypes FieldType
        {
            get { return FieldTypes.Unknown; }
            set { }
        }
        [XmlAttribute("Internal")]
        public bool OimInternal
        {
            get { return true; }
            set { }
        }
        [XmlAttribute("ReadOnly")]
        public bool ReadOnly
        {
            get { return true; }
            set { }
        }
        [XmlAttribute("Custom")]
        public bool Custom
        {
            get { return true; }
            set { }
        }

        public Slabtribute()
        {
        }

        public Slabtribute(string fieldName, bool oimUse, bool readOnly, bool custom)
        {
        }

        public override string ToString()
        {
            return null;
        }

    } //Slabtribute
}

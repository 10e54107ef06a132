/*
 * Describes one slabtribute field: its name, its kind and the internal, read-only and custom
 * flags, which XmlSerializer writes as the XML attributes ID, Type, Internal, ReadOnly and Custom.
 * The display and value properties marked XmlIgnore live only in memory and are lost in a
 * serialization round trip.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using System.Security.Cryptography;
using PelleVio;

namespace SlabLib.Slabtributes
{
	[Serializable]
	public class Slabtribute
    {
        /// <summary>
        /// Each kind is its own bit, so kinds can be combined, e.g. Text32 | Numeric gives 10; All
        /// is int.MaxValue, every bit but the sign.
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

        [XmlAttribute("ID")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        [XmlAttribute("Type")]
        public FieldTypes FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }
        [XmlAttribute("Internal")]
        public bool OimInternal
        {
            get { return oimInternal; }
            set { oimInternal = value; }
        }
        [XmlAttribute("ReadOnly")]
        public bool ReadOnly
        {
            get { return readOnlyFlag; }
            set { readOnlyFlag = value; }
        }
        [XmlAttribute("Custom")]
        public bool Custom
        {
            get { return customFlag; }
            set { customFlag = value; }
        }

        // How the attribute is shown and filled, shared by definitions and their data.
        [XmlIgnore]
        public string DisplayName { get; set; }
        [XmlIgnore]
        public object DefaultValue { get; set; }
        [XmlIgnore]
        public object MapDataItem { get; set; }
        [XmlIgnore]
        public object Special { get; set; }
        [XmlIgnore]
        public object StatusItem { get; set; }
        [XmlIgnore]
        public object SpecMarker { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when reading.
        /// </summary>
        public Slabtribute()
        {
        }

        /// <summary>
        /// fieldType is not set here and stays Unknown (0) until FieldType is assigned.
        /// </summary>
        public Slabtribute(string fieldName, bool oimUse, bool readOnly, bool custom)
        {
            name = fieldName;
            oimInternal = oimUse;
            readOnlyFlag = readOnly;
            customFlag = custom;
        }

        /// <summary>
        /// Returns the name, so null when none is set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

    } //Slabtribute
}

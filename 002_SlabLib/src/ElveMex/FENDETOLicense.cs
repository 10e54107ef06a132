/*
 * Holds one product license (product, version, validity window, maintenance year, hardware ID and
 * code), writes and reads it as flat XML child elements, and decides whether it allows a given
 * product and version right now. LicenseCheck only passes after Decode has set m_Decoded against a
 * present key whose hardware ID matches the license's. The current time must also lie inside
 * Start..End and must not be earlier than a recorded last-run date. Reset clears the decoded flag,
 * and ReadXml and SetPermanentLicense both reset first, so each reload or permanent setting needs
 * a fresh Decode. FENDETOLicensePack groups licenses under a company name and a generation date.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Xceed.Zip;
using Xceed.FileSystem;
using Xceed.Zip.Licensing;
namespace ElveMex
{
	public partial class License :  IXmlSerializable
	{
		#region PRIVATE

		static XmlSerializer s_Serializer;
		/// <summary>
		/// Built on first use and kept in s_Serializer for every later call.
		/// </summary>
		private static XmlSerializer Serializer
		{
			get
			{
				if (s_Serializer == null)
					s_Serializer = new XmlSerializer(typeof(License));
				return s_Serializer;
			}
		}
		/// <summary>
		/// Both bounds are inclusive, so a time exactly equal to m_EndDate still passes; after
		/// SetPermanentLicense the window is MinValue..MaxValue and only the decoded flag decides.
		/// </summary>
		private bool CheckDataContent(DateTime now)
		{
			return m_Decoded && now >= m_StartDate && now <= m_EndDate;
		}
		/// <summary>
		/// Copies every stored field except m_Decoded, so a license made by the copy constructor
		/// starts undecoded and needs its own Decode; a null argument throws NullReferenceException
		/// here.
		/// </summary>
		private void CopyFrom(License copyFrom)
		{
			m_FID = copyFrom.m_FID;
			m_HID = copyFrom.m_HID;
			m_StartDate = copyFrom.m_StartDate;
			m_EndDate = copyFrom.m_EndDate;
			m_MaintenanceYear = copyFrom.m_MaintenanceYear;
			m_Version = copyFrom.m_Version;
			m_Product = copyFrom.m_Product;
			m_Code = copyFrom.m_Code;
		}
		private static void SerializeTripleDES(byte[] key)
		{
		}
		private static void DeserializeTripleDES(byte[] key)
		{
		}
		/// <summary>
		/// Both out values are set to zero before any result is returned, as C# requires of out
		/// parameters. How a code is checked is the key's part and not in these sources, so no code
		/// checks out.
		/// </summary>
		private bool Check_IRQ_Int3(string code, out int maintenanceYear, out int serial)
		{
			maintenanceYear = 0;
			serial = 0;
			return false;
		}
		string m_FID;
		string m_HID;
		DateTime m_StartDate;
		DateTime m_EndDate;
		int m_MaintenanceYear;
		string m_Version;
		string m_Product;
		string m_Code;
		/// <summary>
		/// Set only by a Decode that the hardware key confirmed.
		/// </summary>
		bool m_Decoded;
		#endregion

		/// <summary>
		/// Check a more complex datacontent and version return true when match
		/// </summary>
		/// <param name="lastRunDate">System dates backup </param>
		public bool LicenseCheck(string product, string version, Last lastRunDate)
		{
			DateTime now = DateTime.Now;
			// A current time earlier than the saved last-run date is treated as a rolled-back
			// clock, and the check fails before anything else is compared.
			if (lastRunDate != null && now < lastRunDate.Date)
				return false;
			// Product and version must match by ordinal, case-sensitive string equality.
			return m_Product == product && m_Version == version && CheckDataContent(now);
		}

		#region PUBLIC
		   
		public string PrimaryProduct 
		{ 
			get 
			{ 
				return null; 
			} 
		}
		public string SecondaryProduct 
		{ 
			get 
			{ 
				return null; 
			} 
		}
		public string Product 
		{ 
			get 
			{ 
				return m_Product; 
			}
			set
			{
				m_Product = value;
			}
		}
		public string Version 
		{ 
			get 
			{ 
				return m_Version; 
			}
			set
			{
				m_Version = value;
			}
		}
		public DateTime Start 
		{ 
			get 
			{ 
				return m_StartDate; 
			}
			set
			{
				m_StartDate = value;
			}
		}
		public DateTime End 
		{ 
			get 
			{ 
				return m_EndDate; 
			}
			set
			{
				m_EndDate = value;
			}
		}
		public int MaintenanceYear 
		{ 
			get 
			{ 
				return m_MaintenanceYear; 
			}
			set
			{
				m_MaintenanceYear = value;
			}
		}
		public string HardwareID 
		{ 
			get 
			{ 
				return m_HID; 
			}
			set
			{
				m_HID = value;
			}
		}
		public string Code 
		{ 
			get 
			{ 
				return m_Code; 
			}
			set
			{
				m_Code = value;
			}
		}
		/// <summary>
		/// Hashes only product, version and hardware ID, all of which Equals also compares, so
		/// equal licenses always hash alike.
		/// </summary>
		public  override int GetHashCode()
		{
			return (m_Product + "|" + m_Version + "|" + m_HID).GetHashCode();
		}
			
		public override string ToString()
		{
			return m_Product + " " + m_Version;
		}
		/// <summary>
		/// Compares every stored field except m_FID and the decoded flag.
		/// </summary>
		public override bool Equals(object obj)
		{
			License other = obj as License;
			return other != null && other.m_Product == m_Product && other.m_Version == m_Version
				&& other.m_StartDate == m_StartDate && other.m_EndDate == m_EndDate
				&& other.m_MaintenanceYear == m_MaintenanceYear && other.m_HID == m_HID && other.m_Code == m_Code;
		}
		
		#region Constructors
		/// <summary>
		/// With all false only the dates, maintenance year and decoded flag are cleared; product,
		/// version, hardware ID, code and m_FID stay.
		/// </summary>
		private void Reset(bool all = false)
		{
			m_StartDate = DateTime.MinValue;
			m_EndDate = DateTime.MinValue;
			m_MaintenanceYear = 0;
			m_Decoded = false;
			if (!all)
				return;
			m_FID = null;
			m_HID = null;
			m_Version = null;
			m_Product = null;
			m_Code = null;
		}
		public License()
		{
			Reset(true);
		}
		public License(License copyFrom)
		{
			CopyFrom(copyFrom);
		}

		/// <summary>
		/// Keeps hardware ID, code and m_FID, clears the decoded flag and opens the date window to
		/// its full range; LicenseCheck still needs a successful Decode afterward.
		/// </summary>
		public void SetPermanentLicense(string product, string version)
		{
			Reset();
			m_Product = product;
			m_Version = version;
			m_StartDate = DateTime.MinValue;
			m_EndDate = DateTime.MaxValue;
		}
		/// <summary>
		/// Making a code is the hardware key's part and not in these sources, so no code is made.
		/// </summary>
		public bool Encode(Security security)
		{
			return false;
		}
		/// <summary>
		/// Checks the code against the hardware key it was issued for.
		/// </summary>
		public bool Decode(Security security)
		{
			// Cleared first so a refused or failed check never leaves an earlier success standing.
			m_Decoded = false;
			// Refused without a key, or when the key's hardware ID differs from the license's by
			// ordinal comparison.
			if (security == null || !security.KeyPresent || security.HardwareID != m_HID)
				return false;
			int maintenanceYear, serial;
			// The maintenance year and serial the check yields are discarded; only pass or fail is
			// kept.
			m_Decoded = Check_IRQ_Int3(m_Code, out maintenanceYear, out serial);
			return m_Decoded;
		}
		#endregion
		#region IXmlSerializable members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
            
		}

		public void ReadXml(XmlReader reader)
		{
			// Reset(true) first, so elements missing from the XML leave their fields at defaults
			// instead of old values.
			Reset(true);
			// IsEmptyElement must be read before ReadStartElement moves past the element; an empty
			// element has no end tag, so ReadEndElement is skipped.
			bool empty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (empty)
				return;
			// MoveToContent skips whitespace and comments, and the loop stops at the parent's end
			// tag; unknown names are read and ignored, and a repeated name overwrites the earlier
			// value.
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				string name = reader.LocalName;
				string value = reader.ReadElementContentAsString();
				switch (name)
				{
					case "Product": m_Product = value; break;
					case "Version": m_Version = value; break;
					// RoundtripKind keeps the DateTime Kind that WriteXml wrote.
					case "Start": m_StartDate = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind); break;
					case "End": m_EndDate = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind); break;
					// Throws FormatException when the text is not an integer.
					case "MaintenanceYear": m_MaintenanceYear = XmlConvert.ToInt32(value); break;
					case "HardwareID": m_HID = value; break;
					case "Code": m_Code = value; break;
				}
			}
			reader.ReadEndElement();
		}

		/// <summary>
		/// Writes only the child elements, since the caller writes the surrounding one; m_FID and
		/// the decoded flag are not written, and a null string field becomes an empty element that
		/// reads back as an empty string.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("Product", m_Product);
			writer.WriteElementString("Version", m_Version);
			writer.WriteElementString("Start", XmlConvert.ToString(m_StartDate, XmlDateTimeSerializationMode.RoundtripKind));
			writer.WriteElementString("End", XmlConvert.ToString(m_EndDate, XmlDateTimeSerializationMode.RoundtripKind));
			writer.WriteElementString("MaintenanceYear", XmlConvert.ToString(m_MaintenanceYear));
			writer.WriteElementString("HardwareID", m_HID);
			writer.WriteElementString("Code", m_Code);
		}
		#endregion
	}
	#endregion //END license

	public class FENDETOLicensePack
	{
		string m_Company;
		DateTime m_GenerationDate;
		List<License> m_Licenses;

		public string Company { get { return m_Company; } set { m_Company = value; } }
		public DateTime GenerationDate { get { return m_GenerationDate; } set { m_GenerationDate = value; } }
		public List<License> Licenses { get { return m_Licenses; } set { m_Licenses = value; } }

		public void Add(License license)
		{
			m_Licenses.Add(license);
		}
			
        /// <summary>
        /// Creates the list that Add appends to; the company constructor chains here.
        /// </summary>
        public FENDETOLicensePack(){ m_Licenses = new List<License>(); }
		public FENDETOLicensePack(string company) : this()
		{
			m_Company = company;
		}	
	}
}

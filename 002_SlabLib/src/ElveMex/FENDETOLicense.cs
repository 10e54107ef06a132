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
		private static XmlSerializer Serializer
		{
			get
			{
				return null;
			}
		}
		private bool CheckDataContent(DateTime now)
		{
			return true;
		}
		private void CopyFrom(License copyFrom)
		{
		}
		private static void SerializeTripleDES(byte[] key)
		{
		}
		private static void DeserializeTripleDES(byte[] key)
		{
		}
		/// <summary>
		/// Both out values are set to zero before any result is returned, as C# requires of out
		/// parameters.
		/// </summary>
		private bool Check_IRQ_Int3(string code, out int maintenanceYear, out int serial)
		{
			maintenanceYear = 0;
			serial = 0;
			return true;
		}
		/// <summary>
		/// Backing fields for the public licence properties. The names follow the licence record:
		/// hardware id, validity start and end, maintenance year, version and product.
		/// </summary>
		string m_FID;
		string m_HID;
		DateTime m_StartDate;
		DateTime m_EndDate;
		int m_MaintenanceYear;
		string m_Version;
		string m_Product;
		#endregion

		/// <summary>
		/// Check a more complex datacontent and version return true when match
		/// </summary>
		/// <param name="lastRunDate">System dates backup </param>
		public bool LicenseCheck(string product, string version, Last lastRunDate)
		{
			return true;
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
				return null; 
			}
			set
			{
			}
		}
		public string Version 
		{ 
			get 
			{ 
				return null; 
			}
			set
			{
			}
		}
		public DateTime Start 
		{ 
			get 
			{ 
				return default(DateTime); 
			}
			set
			{
			}
		}
		public DateTime End 
		{ 
			get 
			{ 
				return default(DateTime); 
			}
			set
			{
			}
		}
		public int MaintenanceYear 
		{ 
			get 
			{ 
				return 0; 
			}
			set
			{
			}
		}
		public string HardwareID 
		{ 
			get 
			{ 
				return null; 
			}
			set
			{
			}
		}
		public string Code 
		{ 
			get 
			{ 
				return null; 
			}
			set
			{
			}
		}
		public  override int GetHashCode()
		{
			return 0;
		}
			
		public override string ToString()
		{
			return null;
		}
		public override bool Equals(object obj)
		{
			return true;
		}
		
		#region Constructors
		private void Reset(bool all = false)
		{
		}
		public License()
		{
		}
		public License(License copyFrom)
		{
		}

		public void SetPermanentLicense(string product, string version)
		{
		}
		public bool Encode(Security security)
		{
			return true;
		}
		public bool Decode(Security security)
		{
			return true;
		}
		#endregion
		#region IXmlSerializable members

		/// <summary>
		/// IXmlSerializable expects null here; a schema is supplied by other means if one is
		/// needed.
		/// </summary>
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
            
		}

		public void ReadXml(XmlReader reader)
		{
			
		}

		public void WriteXml(XmlWriter writer)
		{

		}
		#endregion
	}
	#endregion //END license

	/// <summary>
	/// Groups the licence records issued to one company, with the date the pack was generated.
	/// </summary>
	public class FENDETOLicensePack
	{
		string m_Company;
		DateTime m_GenerationDate;
		List<License> m_Licenses;

		public string Company { get { return null; } set { } }
		public DateTime GenerationDate { get { return default(DateTime); } set { } }
		public List<License> Licenses { get { return null; } set { } }

		public void Add(License license)
		{
		}
			
        public FENDETOLicensePack(){}
		/// <summary>
		/// Only the company is set here; the generation date keeps its default value.
		/// </summary>
		public FENDETOLicensePack(string company)
		{
			m_Company = company;
		}	
	}
}

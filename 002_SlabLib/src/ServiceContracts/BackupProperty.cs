using System;
using System.Xml.Serialization;

namespace ServiceContracts
{
	/// <summary>
	/// Serializable Class to Save out the backup properties
	/// </summary>
	[Serializable]
	public class BackupProperty
	{

		/// <summary>
		/// Time to run
		/// </summary>
		[XmlAttribute]
		public string Time { get; set; }

		/// <summary>
		/// Temp Directory to Create
		/// </summary>
		[XmlAttribute]
		public string Directory { get; set; }

		/// <summary>
		/// Day (Monday, Tuesday, etc) to run
		/// </summary>
		[XmlAttribute]
		public string Day { get; set; }

		/// <summary>
		/// Day (Monday, Tuesday, etc) to run if only two runs
		/// </summary>
		[XmlAttribute]
		public string Day2 { get; set; }

		/// <summary>
		/// How often to Run (Daily, Weekly) how many times per day, swith, etc
		/// </summary>
		[XmlAttribute]
		public string Frequency { get; set; }

		/// <summary>
		/// How long to keep the data (weeks)
		/// </summary>
		[XmlAttribute]
		public int Expire { get; set; }

	}

}

using System;

namespace ElveMex
{
	/// <summary>
	/// The date the program last ran, kept so that License.LicenseCheck notices a clock set back.
	/// </summary>
	public class Last
	{
		public DateTime Date { get; set; }
	}
}

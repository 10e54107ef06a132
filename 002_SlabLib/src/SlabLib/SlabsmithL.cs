using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ServiceContracts;
using Slabtributes = SlabLib.Slabtributes;
using GarviZo;
using PelleVio;
using ElveMex;

namespace SlabLib
{
	/// <summary>
	/// Holds the hardware key, the licences read from the database and a background thread for
	/// licence checks.
	/// </summary>
	public class SlabsmithL
	{
		private string haspId;
		private Security security;
		/// <summary>
		/// Static, so every instance shares one licence key name.
		/// </summary>
		private static string licenseKeyName;
		private List<License> licenses;
		private Thread checkThread;

		public Security H
		{
			get
			{
				return null;
			}
		}

		public SlabsmithL(Security hasp, ServiceContracts.SlabsmithDBDataContext database)
		{
		}

		private void LoadLicenses(ServiceContracts.SlabsmithDBDataContext database)
		{
		}

		private void CheckLicenses()
		{
		}

		public bool VerifyHardware()
		{
			return true;
		}

		/// <summary>
		/// Both lists are out parameters and must be assigned on every return path.
		/// </summary>
		private void GetLicenses(out List<License> available, out List<License> limited)
		{
			available = null;
			limited = null;
		}

		public bool PMCE
		{
			get
			{
				return true;
			}
		}

		public bool PMCEDB
		{
			get
			{
				return true;
			}
		}

		public bool PM
		{
			get
			{
				return true;
			}
		}

		public bool PMAnyAvailable
		{
			get
			{
				return true;
			}
		}

		public bool SM
		{
			get
			{
				return true;
			}
		}

		public bool E
		{
			get
			{
				return true;
			}
		}

		public bool I
		{
			get
			{
				return true;
			}
		}

		public bool J
		{
			get
			{
				return true;
			}
		}

		public Dictionary<string, int> T
		{
			get
			{
				return null;
			}
		}

		public Dictionary<string, int> BT
		{
			get
			{
				return null;
			}
		}
	}
}

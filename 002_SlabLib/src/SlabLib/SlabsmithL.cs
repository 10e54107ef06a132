using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ServiceContracts;
using Slabtributes = SlabLib.Slabtributes;
using GarviZo;
using PelleVio;
using ElveMex;
using License = ElveMex.License;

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
				return security;
			}
		}

		public SlabsmithL(Security hasp, ServiceContracts.SlabsmithDBDataContext database)
		{
			security = hasp;
			haspId = hasp == null ? null : hasp.HardwareID;
			LoadLicenses(database);
			checkThread = new Thread(CheckLicenses) { IsBackground = true };
			checkThread.Start();
		}

		private void LoadLicenses(ServiceContracts.SlabsmithDBDataContext database)
		{
			licenses = database.Licenses.ToList().Select(l => new License
			{
				Product = l.Product,
				Version = l.Version,
				HardwareID = l.HardwareID,
				MaintenanceYear = l.Maintenance ?? 0,
				Start = l.StartDate ?? DateTime.MinValue,
				End = l.EndDate ?? DateTime.MaxValue,
				Code = l.Code
			}).ToList();
		}

		/// <summary>
		/// Keeps the licences whose codes the hardware key confirms.
		/// </summary>
		private void CheckLicenses()
		{
			licenses = licenses.Where(l => l.Decode(security)).ToList();
		}

		public bool VerifyHardware()
		{
			return security != null && security.KeyPresent && haspId != null && haspId == security.HardwareID;
		}

		/// <summary>
		/// Both lists are out parameters and must be assigned on every return path. Available are
		/// the licences that pass their check on this key for this version; limited are those of
		/// them that end.
		/// </summary>
		private void GetLicenses(out List<License> available, out List<License> limited)
		{
			checkThread.Join();
			string version = Versions.APP_MAJOR_VERSION + "." + Versions.APP_MINOR_VERSION;
			available = VerifyHardware() ? licenses.Where(l => l.LicenseCheck(l.Product, version, null)).ToList() : new List<License>();
			limited = available.Where(l => l.End != DateTime.MaxValue).ToList();
		}

		private bool Licensed(string product)
		{
			List<License> available, limited;
			GetLicenses(out available, out limited);
			return available.Any(l => l.Product == product);
		}

		public bool PMCE
		{
			get
			{
				return Licensed("PMCE");
			}
		}

		public bool PMCEDB
		{
			get
			{
				return Licensed("PMCEDB");
			}
		}

		public bool PM
		{
			get
			{
				return Licensed("PM");
			}
		}

		public bool PMAnyAvailable
		{
			get
			{
				return PM || PMCE || PMCEDB;
			}
		}

		public bool SM
		{
			get
			{
				return Licensed("SM");
			}
		}

		public bool E
		{
			get
			{
				return Licensed("E");
			}
		}

		public bool I
		{
			get
			{
				return Licensed("I");
			}
		}

		public bool J
		{
			get
			{
				return Licensed("J");
			}
		}

		/// <summary>
		/// Days left of each time-limited licence, by product.
		/// </summary>
		public Dictionary<string, int> T
		{
			get
			{
				List<License> available, limited;
				GetLicenses(out available, out limited);
				return limited.GroupBy(l => l.Product).ToDictionary(g => g.Key, g => g.Max(l => (int)(l.End - DateTime.Now).TotalDays));
			}
		}

		/// <summary>
		/// Maintenance year of each available licence, by product.
		/// </summary>
		public Dictionary<string, int> BT
		{
			get
			{
				List<License> available, limited;
				GetLicenses(out available, out limited);
				return available.GroupBy(l => l.Product).ToDictionary(g => g.Key, g => g.Max(l => l.MaintenanceYear));
			}
		}
	}
}

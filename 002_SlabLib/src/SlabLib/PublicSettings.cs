using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Assistants;
using ServiceContracts;
using Xceed.Zip;
using Xceed.FileSystem;


namespace SlabLib
{
	/// <summary>
	/// Contains data that is common to all Slablib programs.
	/// </summary>
	public partial class PublicSettings
	{
		static List<GallevanDBDataContext.ConnectionParameters> savedConnections;
		static GallevanDBDataContext.ConnectionParameters currentConnection;
		static double pickToleranceMultiplier;
		static string zipLicenseKey;
		static string fileSystemLicenseKey;

		/// <summary>
		/// Writes the connections, which of them is current and the pick tolerance to the
		/// user's settings file, where the next process reads them.
		/// </summary>
		public static void Save ()
		{
			Directory.CreateDirectory (Path.GetDirectoryName (SettingsFile));
			using (StreamWriter writer = new StreamWriter (SettingsFile))
				new XmlSerializer (typeof (StoredSettings)).Serialize (writer, new StoredSettings {
					Connections = savedConnections,
					HasCurrentConnection = currentConnection != null,
					PickToleranceMultiplier = pickToleranceMultiplier
				});
		}

		static string SettingsFile {
			get { return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), PelleVio.Program.ApplicationName, "PublicSettings.xml"); }
		}

		/// <summary>
		/// Reads what Save wrote; without a file there are no connections and the multiplier is
		/// 100.
		/// </summary>
		static void Load ()
		{
			StoredSettings stored = new StoredSettings { Connections = new List<GallevanDBDataContext.ConnectionParameters> (), PickToleranceMultiplier = 100 };
			if (File.Exists (SettingsFile))
				using (StreamReader reader = new StreamReader (SettingsFile))
					stored = (StoredSettings)new XmlSerializer (typeof (StoredSettings)).Deserialize (reader);
			SavedConnections = stored.Connections;
			if (stored.HasCurrentConnection)
				CurrentConnection = savedConnections [0];
			PickToleranceMultiplier = stored.PickToleranceMultiplier;
		}

		/// <summary>
		/// The settings file's content.
		/// </summary>
		public class StoredSettings
		{
			public List<GallevanDBDataContext.ConnectionParameters> Connections;
			public bool HasCurrentConnection;
			public double PickToleranceMultiplier;
		}
		/// <summary>
		/// Gets or sets the live (primary) database connection as a connection parameters object (GallevanDBDataContext)
		/// </summary>
		public static GallevanDBDataContext.ConnectionParameters CurrentConnection {
			get {
				return currentConnection;
			}
			set {
				currentConnection = value;
				if (currentConnection != null) {
					// Matching is by reference (==) unless ConnectionParameters overloads the
					// operator.
					int i = savedConnections.FindIndex (c => c == currentConnection);
					if (i < 0) {
						// savedConnections holds the list the static constructor loaded, or the
						// one last assigned to SavedConnections.
						savedConnections.Insert (0, currentConnection);//Add it if it isn't already found.
					}
					else if (i != 0) {
						//put it at the top of the list
						GallevanDBDataContext.ConnectionParameters temp = savedConnections [0];
						savedConnections [0] = currentConnection;
						savedConnections [i] = temp;
					}
				}
			}
		}
		public static void SetSingleConnection (GallevanDBDataContext.ConnectionParameters connection)
		{
			CurrentConnection = connection;
			// Clearing after CurrentConnection has inserted the connection, then re-adding it,
			// leaves a list holding only that connection, or an empty list for null.
			savedConnections.Clear ();
			if (connection != null)
				savedConnections.Add (connection);
		}

		public static bool SetLogin (string username, string password)
		{
			if (CurrentConnection == null)
				return false;
			CurrentConnection.Username = username;
			CurrentConnection.Password = password;
			
			return true;
		}

		/// <summary>
		/// Gets or sets a list of saved live database connections 
		/// </summary>
		public static List<GallevanDBDataContext.ConnectionParameters> SavedConnections {
			get {
				return savedConnections;
			}
			set {
				savedConnections=value;
				// Replacing the list drops the current connection, so CurrentConnection is null
				// until it is set again.
				currentConnection = null;
			}
		}

		public static double PickToleranceMultiplier {
			get {
				return pickToleranceMultiplier;
			}
			set {
				// Clamped to 1..800; for example 0 becomes 1 and 1000 becomes 800.
				value = Math.Min (800, Math.Max (1, value));
				if (value!= pickToleranceMultiplier) {
					pickToleranceMultiplier = value;
					pickToleranceScale = value / 100;
				}
			}
		}

		public static double CurrentPickTolerance {
			get {
				// One point, scaled by PickToleranceMultiplier percent and by the display.
				return pixelsPerPoint * pickToleranceScale * displayScale;
			}
		}


		static PublicSettings()
		{
			string zipLicense = "XCEED-ZIP-LICENSE-KEY";
			// The license keys are assigned to both Xceed licensers on first use of
			// PublicSettings, before any zip or file-system call made through this class.
			Xceed.Zip.Licenser.LicenseKey = zipLicense;
			zipLicenseKey = zipLicense;
			string fileSystemLicense = "XCEED-FILESYSTEM-LICENSE-KEY";
			Xceed.FileSystem.Licenser.LicenseKey = fileSystemLicense;
			fileSystemLicenseKey = fileSystemLicense;
			pixelsPerPoint = 96.0 / 72;
			Load ();
		}
		public static System.Drawing.PointF zero;
		internal static double pixelsPerPoint;
		static double pickToleranceScale;
		/// <summary>
		/// The display's scale from the standard 96 dots per inch.
		/// </summary>
		static double displayScale = 1;
	}
}

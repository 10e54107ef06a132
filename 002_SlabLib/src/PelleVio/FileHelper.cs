using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using ServiceContracts;

namespace PelleVio
{
	/// <summary>
	/// The files that belong to a database: its data folder (which the database records in its
	/// System table property DataDirectory) and the folders of jobs, job items, calibrations,
	/// quick slabs and labels under it.
	/// </summary>
	public class FileHelper
	{
		public const string LabelExtension = "label";

		readonly string connectionString;
		readonly FaultHandler faultHandler;
		string dataDirectory;

		public FileHelper()
		{
		}

		public FileHelper(string connectionString, FaultHandler faultHandler)
		{
			this.connectionString = connectionString;
			this.faultHandler = faultHandler ?? FaultHandler.DefaultFaultHandler;
		}

		public string Password { get; set; }

		/// <summary>
		/// The data folder: the one set, else the one the database records, else a folder of the
		/// program under the common application data.
		/// </summary>
		public string DataDirectory
		{
			get
			{
				if (dataDirectory == null)
					dataDirectory = RecordedDataDirectory() ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Program.ApplicationName);
				return dataDirectory;
			}
			set { dataDirectory = value; }
		}

		public string ConnectionParameters
		{
			get { return "DataDirectory=" + DataDirectory; }
		}

		/// <summary>
		/// Where the database file is taken to be: beside the data, named after the database.
		/// </summary>
		public string ExistingDatabaseFileName
		{
			get
			{
				string database = connectionString == null ? "SlabsmithMDF" : new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString).InitialCatalog;
				return Path.Combine(DataDirectory, database + ".mdf");
			}
		}

		string RecordedDataDirectory()
		{
			if (connectionString == null)
				return null;
			try
			{
				using (SqlConnection connection = new SqlConnection(connectionString))
				using (SqlCommand command = new SqlCommand("SELECT p.Value FROM ssAdmin.globalColumnProperty p JOIN ssAdmin.globalTable t ON t.TableID = p.TableID WHERE t.TableName = N'System' AND p.Property = N'DataDirectory'", connection))
				{
					connection.Open();
					string recorded = command.ExecuteScalar() as string;
					return string.IsNullOrEmpty(recorded) ? null : recorded.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
				}
			}
			catch (SqlException e)
			{
				faultHandler.Fault("DataDirectory", e);
				return null;
			}
		}

		public string GetJobDirectory(Job job)
		{
			return Path.Combine(DataDirectory, "Jobs", job.JobID.ToString());
		}

		public string GetJobItemDirectory(JobItem jobItem)
		{
			return Path.Combine(DataDirectory, "JobItems", jobItem.JobItemID.ToString());
		}

		public string GetCalibrationDirectory()
		{
			return Path.Combine(DataDirectory, "Calibrations");
		}

		public string GetQuickSlabsDirectory()
		{
			return Path.Combine(DataDirectory, "QuickSlabs");
		}

		public string GetLabelDirectory()
		{
			return Path.Combine(DataDirectory, "Labels");
		}

		/// <summary>
		/// The files matching a path whose file name may hold wildcards.
		/// </summary>
		public IEnumerable<string> FindMatchingFiles(string pathPattern)
		{
			string folder = Path.GetDirectoryName(pathPattern);
			if (!Directory.Exists(folder))
				return new string[0];
			return Directory.GetFiles(folder, Path.GetFileName(pathPattern));
		}

		public void RemoveJobData(Job job)
		{
			RemoveFolder(GetJobDirectory(job));
		}

		public void RemoveJobItemData(JobItem jobItem)
		{
			RemoveFolder(GetJobItemDirectory(jobItem));
		}

		void RemoveFolder(string folder)
		{
			try
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
			catch (IOException e)
			{
				(faultHandler ?? FaultHandler.DefaultFaultHandler).Fault("Remove " + folder, e);
			}
		}

		/// <summary>
		/// The user the program runs as: with integrated security the Windows form DOMAIN\user.
		/// </summary>
		public static string GetUser(bool integratedSecurity)
		{
			return integratedSecurity ? Environment.UserDomainName + "\\" + Environment.UserName : Environment.UserName;
		}

		/// <summary>
		/// True when nothing is at the path yet and its folder exists.
		/// </summary>
		public bool FileProbablyCanBeCreatedAtLocation(string path)
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			return !File.Exists(path) && !Directory.Exists(path) && Directory.Exists(folder);
		}

		public override bool Equals(object obj)
		{
			FileHelper other = obj as FileHelper;
			return other != null && other.DataDirectory == DataDirectory;
		}

		public override int GetHashCode()
		{
			return DataDirectory.GetHashCode();
		}
	}
}

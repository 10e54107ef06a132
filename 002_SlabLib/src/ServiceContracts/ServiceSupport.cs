using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using PelleVio;

namespace ServiceContracts
{
	/// <summary>
	/// Line breaks used when scripts are put together.
	/// </summary>
	public static class Strings
	{
		public const string NewLine = "\r\n";
	}

	/// <summary>
	/// The versions of the program and of its database schema.
	/// </summary>
	public static class Versions
	{
		public const int APP_MAJOR_VERSION = 5;
		public const int APP_MINOR_VERSION = 0;
		public const int DB_CURRENT_VERSION = 50;
		public const int DB_INVALID_VERSION = -1;
	}

	public enum VersionCheckResult
	{
		VC_OK,
		VC_DBMinorVersionError,
		VC_DBMajorVersionError,
		VC_ServerIncorrect
	}

	/// <summary>
	/// The outcome of comparing a database's version with the program's.
	/// </summary>
	public class VersionCheck
	{
		public VersionCheckResult Compared { get; set; }

		public VersionCheckResult ServerIncorrect { get; set; }
	}

	/// <summary>
	/// The construction script of a schema version, and the version as a SELECT for a UNION.
	/// </summary>
	public class DBSchemaVersion
	{
		readonly int version;

		public DBSchemaVersion(int schemaVersion, int forcedVersion = -1)
		{
			version = forcedVersion > -1 ? forcedVersion : schemaVersion;
		}

		/// <summary>
		/// T-SQL that creates what is missing of the tables, views and procedures; run in the
		/// database, it keeps what is there.
		/// </summary>
		public string MDFConstructionScript
		{
			get { return Properties.Resources.MDFConstructionScript.Replace("{SchemaVersion}", version.ToString()); }
		}

		public string SQLVersionUnion
		{
			get { return " SELECT " + version; }
		}
	}

	/// <summary>
	/// Upgrading an older database.
	/// </summary>
	public static class SlabsmithDBUpgrade
	{
		public delegate bool CreateSlabtributes(string connectionString);
		public delegate bool CopyCustomSlabtributeDefs(string fromConnectionString, string toConnectionString);
		public delegate bool UpgradeSlabsTo21(bool convertUnits, int brand);
		public delegate bool UpgradeJobs(bool convertUnits);

		/// <summary>
		/// Upgrades from the version given; the number of steps applied (none).
		/// </summary>
		public static int UpgradeDB(SlabsmithDBDataContext.DBSetupAndUpgradeParameters parameters, int fromVersion)
		{
			return 0;
		}

		public static void UpgradeMessage(SlabsmithDBDataContext.DBSetupAndUpgradeParameters parameters, string message, int fromVersion, int steps, int toVersion)
		{
			MessageManager.DisplayMessage("{0}: database {1} upgraded from version {2} in {3} steps to {4}", message, parameters.ConnectionDatabase, fromVersion, steps, toVersion);
		}
	}

	/// <summary>
	/// The database context under the name the settings and admin code use.
	/// </summary>
	public class GallevanDBDataContext : SlabsmithDBDataContext
	{
		public GallevanDBDataContext(string connection)
			: base(connection)
		{
		}

		public GallevanDBDataContext(System.Data.IDbConnection connection)
			: base(connection)
		{
		}
	}

	/// <summary>
	/// The names of the five standard slab browser views.
	/// </summary>
	public static class SlabBrowserViewConstants
	{
		public const string job = "job";
		public const string match = "match";
		public const string sink = "sink";
		public const string slab = "slab";
		public const string sofsextrusion = "sofsextrusion";
	}

	/// <summary>
	/// Connection string settings, over the SqlClient builder.
	/// </summary>
	public class SqlConnectionStringBuilder
	{
		readonly System.Data.SqlClient.SqlConnectionStringBuilder builder;

		public SqlConnectionStringBuilder()
			: this("")
		{
		}

		public SqlConnectionStringBuilder(string connectionString)
		{
			builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
		}

		public string DataSource { get { return builder.DataSource; } set { builder.DataSource = value; } }
		public string InitialCatalog { get { return builder.InitialCatalog; } set { builder.InitialCatalog = value; } }
		public string UserID { get { return builder.UserID; } set { builder.UserID = value; } }
		public string Password { get { return builder.Password; } set { builder.Password = value; } }
		public bool IntegratedSecurity { get { return builder.IntegratedSecurity; } set { builder.IntegratedSecurity = value; } }
		public string ConnectionString { get { return builder.ConnectionString; } set { builder.ConnectionString = value; } }

		public override string ToString()
		{
			return ConnectionString;
		}
	}

	/// <summary>
	/// Settings of this computer's installation.
	/// </summary>
	public class SystemSettings
	{
		/// <summary>
		/// The server a client installation connects to; empty on the server itself.
		/// </summary>
		public string ServerConnection { get; set; } = "";
	}

	/// <summary>
	/// Assertions and problem reports, written to the trace.
	/// </summary>
	public static class DebugAssert
	{
		public enum eIgnorable
		{
			IgnoreAllSimilar
		}

		public static void Show(eIgnorable ignorable, string title, string message)
		{
			Trace.WriteLine(title + ": " + message);
		}

		public static void Show(string message, string title)
		{
			Trace.WriteLine(title + ": " + message);
		}

		public static void Error(string message)
		{
			Trace.WriteLine("Error: " + message);
		}

		public static class Consequence
		{
			public static void Report(string title, Exception exception)
			{
				Trace.WriteLine(title + ": " + exception);
			}
		}
	}

	/// <summary>
	/// Messages for the user. Without a window to show them in they go to the trace, and a
	/// question is answered with its second button (the "No").
	/// </summary>
	public static class MessageManager
	{
		public static class ButtonIndices
		{
			public enum Indices
			{
				Idx0,
				Idx1,
				Idx2
			}
		}

		public static void DisplayMessage(string format, params object[] args)
		{
			Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args));
		}

		public static ButtonIndices.Indices DisplayCustomMessage(string title, string format, string button0, string button1, string button2 = null, params object[] args)
		{
			DisplayMessage(title + ": " + format, args);
			return ButtonIndices.Indices.Idx1;
		}
	}

	/// <summary>
	/// SQL tracing for diagnostics (SlabsmithDBDataContext.DebugDiagnostics).
	/// </summary>
	public static class DebugMonitor
	{
		public static void SqlLog()
		{
			if (SlabsmithDBDataContext.DebugDiagnostics)
				Trace.WriteLine("SQL: " + new StackFrame(1).GetMethod().Name);
		}

		public static void SqlLog(string what, string details)
		{
			if (SlabsmithDBDataContext.DebugDiagnostics)
				Trace.WriteLine("SQL: " + what + " " + details);
		}
	}

	public static class NWConstants
	{
		public const int DefaultInvalidUsedAreaValue = -1;
	}

	/// <summary>
	/// This computer on the network.
	/// </summary>
	public static class PMNetInfo
	{
		public static string HostNameOrAddress
		{
			get { return Dns.GetHostName(); }
		}
	}

	public static class StringExtensions
	{
		/// <summary>
		/// True when the strings differ, case ignored (the comparison is not zero).
		/// </summary>
		public static bool StringCompareIgnoreCase(this string a, string b)
		{
			return string.Compare(a, b, StringComparison.OrdinalIgnoreCase) != 0;
		}
	}

	/// <summary>
	/// Asks that exceptions not be shown to the user; none is shown (they go to the trace), so
	/// there is nothing to switch.
	/// </summary>
	public class FendetoSuppressExceptionDisplay
	{
		public FendetoSuppressExceptionDisplay(bool suppress)
		{
		}
	}

	/// <summary>
	/// A script run's progress, for RunScript.
	/// </summary>
	public class ScriptStatus
	{
		public int StatementsRun { get; set; }

		public string LastError { get; set; }
	}

	public delegate void ReaderDelegate(System.Data.SqlClient.SqlDataReader reader);

	namespace Content.Polish
	{
		/// <summary>
		/// The built-in sink polish slabtributes: the polish of a sink cut-out's edge and its
		/// finish, shown by the sink view.
		/// </summary>
		public static class SinkPolish
		{
			public static IEnumerable<SlabtributeDefinition> GetAllSinkPolishDefinitions()
			{
				yield return new SlabtributeDefinition { Name = "SINK_POLISH_EDGE", Type = "6", Applies = SlabBrowserViewConstants.sink };
				yield return new SlabtributeDefinition { Name = "SINK_POLISH_FINISH", Type = "6", Applies = SlabBrowserViewConstants.sink };
			}
		}
	}
}

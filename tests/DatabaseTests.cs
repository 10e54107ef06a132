/*
 * Creates a fresh SQL Server database for each test through SlabsmithDBDataContext.SetupDatabase,
 * then drives the context against it: its static checks of connection, server, version and
 * extended property, and its instance members for state rows, table properties, data folders, the
 * admin mutex and cache counters. CreateDatabase and Setup build the database and its temp data
 * folder. Execute and Count run raw SQL on their own connections, either to prepare rows the
 * context doesn't expose, such as an older db_version, or to inspect them. AsCurrentDatabase sets
 * the context's static default parameters and clears them in a finally block, so the setting never
 * outlives the job.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PelleVio;
using ServiceContracts;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The database jobs against the SQL Server stand-in that run-tests.sh starts; its address is
	/// in SLABSMITH_SQL_SERVER. Each test creates its own database as the program does.
	/// </summary>
	public class DatabaseTests
	{
		/// <summary>
		/// The server comes from SLABSMITH_SQL_SERVER when it is set. The fallback uses SqlClient's
		/// host,port form, a non-default port on the loopback address.
		/// </summary>
		internal static string Server => Environment.GetEnvironmentVariable("SLABSMITH_SQL_SERVER") ?? "127.0.0.1,14330";

		/// <summary>
		/// Builds a SQL-login connection string for a database on Server. The user parameter lets a
		/// test open a second login to the same database, as the mutex test does by swapping the
		/// User ID.
		/// </summary>
		public static string ConnectionString(string database, string user = "alice")
		{
			return string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password=secret;Persist Security Info=True", Server, database, user);
		}

		/// <summary>
		/// Runs the job with the database as the program's current one, then leaves none current.
		/// </summary>
		internal static void AsCurrentDatabase(string connection, string data, Action job)
		{
			// The parameters go into a static property, so every context created during the job
			// sees this database and data folder. Unlike Setup, no FileHelper is passed here.
			SlabsmithDBDataContext.DefaultDBSetupAndUpgradeParameters = new SlabsmithDBDataContext.DBSetupAndUpgradeParameters(0, connection, null, null, null, null, null, data);
			try
			{
				job();
			}
			finally
			{
				// Cleared in finally, so an exception from the job still leaves no database
				// current for later tests.
				SlabsmithDBDataContext.DefaultDBSetupAndUpgradeParameters = null;
			}
		}

		/// <summary>
		/// Creates a new database with SetupDatabase and its data folder; the connection string.
		/// </summary>
		public static string CreateDatabase(out string dataDirectory)
		{
			// Eight hex digits of a new GUID make the name unique per call, so tests never share a
			// database. The same name is used for the temp data folder.
			string name = "Slabs" + Guid.NewGuid().ToString("N").Substring(0, 8);
			dataDirectory = Path.Combine(Path.GetTempPath(), name);
			// The folder must exist before setup, which records it as the data directory;
			// GetDataDirectory later returns it unchanged.
			Directory.CreateDirectory(dataDirectory);
			string connection = ConnectionString(name);
			// With true as the first flag, setup creates the missing database. With false, as in
			// the next test, SetupDatabase fails on a missing one.
			Assert.True(Setup(connection, dataDirectory));
			return connection;
		}

		static bool Setup(string connection, string dataDirectory)
		{
			// Both the parameters and the FileHelper built from the same connection string are
			// disposed once SetupDatabase returns.
			using (var parameters = new SlabsmithDBDataContext.DBSetupAndUpgradeParameters(0, connection, null, null, null, null, new FileHelper(connection, null), dataDirectory))
				return SlabsmithDBDataContext.SetupDatabase(parameters, true, false, false);
		}

		/// <summary>
		/// Each call opens and closes its own connection, so the statement is committed apart from
		/// any context a test holds open.
		/// </summary>
		internal static void Execute(string connection, string sql)
		{
			using (var c = new SqlConnection(connection))
			using (var command = new SqlCommand(sql, c))
			{
				c.Open();
				command.ExecuteNonQuery();
			}
		}

		internal static int Count(string connection, string sql)
		{
			using (var c = new SqlConnection(connection))
			using (var command = new SqlCommand(sql, c))
			{
				c.Open();
				// Convert.ToInt32 accepts whichever integer type the scalar comes back as.
				return Convert.ToInt32(command.ExecuteScalar());
			}
		}

		[Fact]
		public void SetupDatabase_CreatesAWorkingDatabase_AndASecondCreateKeepsItsRows()
		{
			string connection = CreateDatabase(out string dataDirectory);
			// A set-up database tests as true, with error left null and existsButEmpty false.
			Assert.True(SlabsmithDBDataContext.TestConnection(connection, out string error, out bool existsButEmpty));
			Assert.Null(error);
			Assert.False(existsButEmpty);
			using (var db = new SlabsmithDBDataContext(connection))
			{
				// This row's target differs from that of the seeded job-layout states, so it can
				// be told apart after the second setup.
				db.States.InsertOnSubmit(new State { StateID = Guid.NewGuid(), Target = "slab", Ordinal = 0, State1 = "Kept" });
				db.SubmitChanges();
			}

			// Running setup again on an existing database must succeed without recreating it. The
			// inserted row survives, and the four seeded job-layout states are not duplicated.
			Assert.True(Setup(connection, dataDirectory));
			using (var db = new SlabsmithDBDataContext(connection))
			{
				Assert.Equal(1, db.States.Count(s => s.State1 == "Kept"));
				Assert.Equal(4, db.GetJobLayoutStates().Count());
			}
		}

		[Fact]
		public void SetupDatabase_FailsWithoutADatabase_AndTellsThatAnOlderOneWasNotUpgraded()
		{
			// A random name gives a database that surely doesn't exist on the server.
			string missing = ConnectionString("Missing" + Guid.NewGuid().ToString("N"));
			using (var parameters = new SlabsmithDBDataContext.DBSetupAndUpgradeParameters(0, missing, null, null, null, null, null, Path.GetTempPath()))
				Assert.False(SlabsmithDBDataContext.SetupDatabase(parameters, false, false, false));
			// Port 1 has no server listening, so setup fails at the connection.
			Assert.False(Setup("Data Source=127.0.0.1,1;Initial Catalog=Slabs;User ID=alice;Password=x", Path.GetTempPath()));

			string connection = CreateDatabase(out string dataDirectory);
			// Version 49 is one below the 50 that setup writes, as the CheckVersion test shows, so
			// the database looks older than the schema.
			Execute(connection, "UPDATE ssAdmin.globalLicense SET db_version = 49");
			var messages = new StringWriter();
			// The upgrade failure is checked through Trace output, so a listener captures the
			// messages into a StringWriter.
			var listener = new TextWriterTraceListener(messages);
			Trace.Listeners.Add(listener);
			try
			{
				// The return value isn't asserted here; only the trace text is checked.
				using (var parameters = new SlabsmithDBDataContext.DBSetupAndUpgradeParameters(0, connection, null, null, null, null, null, dataDirectory))
					SlabsmithDBDataContext.SetupDatabase(parameters, false, false, false);
			}
			finally
			{
				// Removed in finally so later tests don't write into this writer.
				Trace.Listeners.Remove(listener);
			}
			Assert.Contains("Database upgrade failure", messages.ToString());
		}

		[Fact]
		public void TestConnection_TellsAMissingDatabaseFromAnEmptyOne()
		{
			string name = "Empty" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// For a database that doesn't exist the result is false, and existsButEmpty stays
			// false.
			Assert.False(SlabsmithDBDataContext.TestConnection(ConnectionString(name), out string error, out bool existsButEmpty));
			Assert.False(existsButEmpty);

			// Created from master with plain SQL, so the database has none of the schema that
			// setup adds.
			Execute(ConnectionString("master"), "CREATE DATABASE [" + name + "]");
			// A database that exists but lacks the schema gives false with no error and
			// existsButEmpty true. This is how a caller tells it apart from a missing one.
			Assert.False(SlabsmithDBDataContext.TestConnection(ConnectionString(name), out error, out existsButEmpty));
			Assert.Null(error);
			Assert.True(existsButEmpty);
		}

		[Fact]
		public void ServerChecks_AnswerForAnExistingAndAMissingDatabase()
		{
			string connection = CreateDatabase(out _);
			Assert.True(SlabsmithDBDataContext.TestForServer(connection, out string error));
			// For a missing database TestForServer returns false and also fills in an error text.
			Assert.False(SlabsmithDBDataContext.TestForServer(ConnectionString("Missing" + Guid.NewGuid().ToString("N")), out error));
			Assert.NotNull(error);
			Assert.True(SlabsmithDBDataContext.TestForDBOwner(connection));
			// Setup stores this extended property on the database. An unknown property name reads
			// back as null instead of throwing.
			Assert.Equal("SlabSmith", SlabsmithDBDataContext.GetExtendedProperty(connection, "EngineProperty"));
			Assert.Null(SlabsmithDBDataContext.GetExtendedProperty(connection, "NoSuchProperty"));
			using (var db = new SlabsmithDBDataContext(connection))
				Assert.Equal(Versions.DB_CURRENT_VERSION, db.GetDBVersion().Single().DBVersion);
		}

		[Fact]
		public void CheckVersion_FlagsOnlyADatabaseOlderThanTheSchema()
		{
			string connection = CreateDatabase(out _);
			// The detected version 50 equals the schema's, so the check is VC_OK.
			Assert.Equal(VersionCheckResult.VC_OK, SlabsmithDBDataContext.CheckVersion(connection, out int detected).Compared);
			Assert.Equal(50, detected);

			Execute(connection, "UPDATE ssAdmin.globalLicense SET db_version = 49");
			Assert.Equal(VersionCheckResult.VC_DBMinorVersionError, SlabsmithDBDataContext.CheckVersion(connection, out detected).Compared);
			Assert.Equal(49, detected);

			// A newer database version, 51, is still VC_OK; only an older one is flagged.
			Execute(connection, "UPDATE ssAdmin.globalLicense SET db_version = 51");
			Assert.Equal(VersionCheckResult.VC_OK, SlabsmithDBDataContext.CheckVersion(connection, out detected).Compared);
			Assert.Equal(51, detected);

			// An unreachable database sets ServerIncorrect and reports the detected version as
			// Versions.DB_INVALID_VERSION.
			VersionCheck unreachable = SlabsmithDBDataContext.CheckVersion(ConnectionString("Missing" + Guid.NewGuid().ToString("N")), out detected);
			Assert.Equal(VersionCheckResult.VC_ServerIncorrect, unreachable.ServerIncorrect);
			Assert.Equal(Versions.DB_INVALID_VERSION, detected);
		}

		[Fact]
		public void StandardizedSubmitChanges_ResolvesAChangeConflictAndRetries()
		{
			string connection = CreateDatabase(out _);
			using (var first = new SlabsmithDBDataContext(connection))
			using (var second = new SlabsmithDBDataContext(connection))
			{
				// Both contexts load the same first job-layout state row, and each tracks its own
				// copy.
				State mine = first.GetJobLayoutStates().First();
				State theirs = second.GetJobLayoutStates().First();
				theirs.State1 = "Theirs";
				// The second context commits first, so the first context's original values no
				// longer match the stored row.
				second.SubmitChanges();

				// ChangeConflictRetryCount is static and other tests may raise it too, so the test
				// compares against the count taken just before this submit.
				int retries = SlabsmithDBDataContext.ChangeConflictRetryCount;
				mine.State1 = "Mine";
				// The submit meets a change conflict, resolves it and retries. The first context's
				// value wins, both in the object and in the row that a fresh context reads.
				Assert.True(first.StandardizedSubmitChanges());
				Assert.True(SlabsmithDBDataContext.ChangeConflictRetryCount > retries);
				Assert.Equal("Mine", mine.State1);
			}
			using (var db = new SlabsmithDBDataContext(connection))
				Assert.Equal("Mine", db.GetJobLayoutStates().First().State1);
		}

		[Fact]
		public void TableProperties_JobLayoutStatesAndUser()
		{
			string connection = CreateDatabase(out _);
			using (var db = new SlabsmithDBDataContext(connection))
			{
				// A new database has no presentation options.
				Assert.Null(db.PresentationOptions);
				db.PresentationOptions = "grid";
				// SetTableProperty overwrites the value just set through PresentationOptions; the
				// fresh context below reads "list".
				Assert.True(db.SetTableProperty("presentation", "options", "list"));
				// For an unknown table, setting returns false and getting returns null.
				Assert.False(db.SetTableProperty("NoSuchTable", "options", "list"));
				Assert.Null(db.GetTableProperty("NoSuchTable", "options"));
				// The seeded states come back in this fixed order.
				Assert.Equal(new[] { "Layout", "Approved", "Cut", "Complete" }, db.GetJobLayoutStates().Select(s => s.State1).ToArray());
				// GetUser gives the operating-system user name, not the SQL login in the
				// connection string.
				Assert.Equal(Environment.UserName, db.GetUser());
			}
			using (var db = new SlabsmithDBDataContext(connection))
				Assert.Equal("list", db.PresentationOptions);
		}

		[Fact]
		public void DataDirectories_AreUnderTheRecordedFolder_AndJobDataIsRemoved()
		{
			string connection = CreateDatabase(out string dataDirectory);
			using (var db = new SlabsmithDBDataContext(connection))
			{
				Assert.Equal(dataDirectory, db.GetDataDirectory());
				var job = new Job { JobID = Guid.NewGuid() };
				var item = new JobItem { JobItemID = Guid.NewGuid() };
				// Each folder must start with the data directory plus a separator, so a sibling
				// folder that only shares the name's prefix would not pass.
				foreach (string folder in new[] { db.GetJobDirectory(job), db.GetJobItemDirectory(item), db.GetCalibrationDirectory(), db.GetQuickSlabsDirectory(), db.GetLabelDirectory() })
					Assert.StartsWith(dataDirectory + Path.DirectorySeparatorChar, folder);

				// Before the label folder exists the list is empty instead of failing.
				Assert.Empty(db.GetLabelFileNames());
				Directory.CreateDirectory(db.GetLabelDirectory());
				File.WriteAllText(Path.Combine(db.GetLabelDirectory(), "a.label"), "");
				File.WriteAllText(Path.Combine(db.GetLabelDirectory(), "b.txt"), "");
				// Only files ending in .label are listed, so b.txt is skipped.
				Assert.Equal(new[] { "a.label" }, db.GetLabelFileNames().Select(Path.GetFileName).ToArray());

				Directory.CreateDirectory(db.GetJobDirectory(job));
				File.WriteAllText(Path.Combine(db.GetJobDirectory(job), "layout.xml"), "");
				Directory.CreateDirectory(db.GetJobItemDirectory(item));
				// The job folder holds a file and the item folder is empty; both are removed
				// whole.
				db.RemoveJobData(job);
				db.RemoveJobItemData(item);
				Assert.False(Directory.Exists(db.GetJobDirectory(job)));
				Assert.False(Directory.Exists(db.GetJobItemDirectory(item)));
			}
		}

		[Fact]
		public void AdminMutex_HasOneHolderAtATime()
		{
			string connection = CreateDatabase(out _);
			// Same database under a second login, so each context acts as a separate holder.
			string bobs = connection.Replace("User ID=alice", "User ID=bob");
			using (var alice = new SlabsmithDBDataContext(connection))
			using (var bob = new SlabsmithDBDataContext(bobs))
			{
				// Nothing is held yet, so validation fails.
				Assert.False(alice.ValidateMutex());
				Assert.True(alice.CreateMutex());
				// The holder can create the mutex again and still succeed, so the call can be
				// repeated.
				Assert.True(alice.CreateMutex());
				Assert.True(alice.ValidateMutex());
				// While the mutex is held, the other login can neither take nor validate it.
				Assert.False(bob.CreateMutex());
				Assert.False(bob.ValidateMutex());

				// After release, the first context no longer holds the mutex and the second can
				// take it.
				alice.ReleaseMutex();
				Assert.False(alice.ValidateMutex());
				Assert.True(bob.CreateMutex());
			}
		}

		[Fact]
		public void CacheValidation_IsCountedAndFlushed()
		{
			string connection = CreateDatabase(out _);
			using (var db = new SlabsmithDBDataContext(connection))
			{
				// Each call adds one to the validation counter in ssAdmin.globalCache, so two
				// calls give 2 below.
				db.ForceCacheValidation();
				db.ForceCacheValidation();
				// FlushCache stamps the flushed column, which is checked only for being non-null.
				db.FlushCache();
			}
			// Read with raw SQL, since the context offers no getter for these columns.
			using (var c = new SqlConnection(connection))
			using (var command = new SqlCommand("SELECT validation, flushed FROM ssAdmin.globalCache", c))
			{
				c.Open();
				using (SqlDataReader reader = command.ExecuteReader())
				{
					Assert.True(reader.Read());
					Assert.Equal(2, reader.GetInt32(0));
					Assert.False(reader.IsDBNull(1));
				}
			}
		}
	}
}

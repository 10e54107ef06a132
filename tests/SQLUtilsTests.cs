/*
 * Exercises the database administration helpers in SQLUtils, ViewDefinition and ViewPermissions
 * against a live SQL Server, each test on a fresh database from DatabaseTests.CreateDatabase. Most
 * tests go through Database, which creates the database, optionally runs the three-view script and
 * returns a connection that has not been opened. Whole-database jobs run through the master
 * catalog, while view, permission, logging and data jobs use the per-test connection. Within a
 * test the assertions build on each other: later checks read state left by earlier commands, such
 * as denied permissions, removed columns or a cleared log, so reordering steps changes what is
 * being asserted.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ServiceContracts;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The database administration utilities (SQLUtils, ViewDefinition, ViewPermissions) against
	/// the SQL Server stand-in, each on a database made by SetupDatabase.
	/// </summary>
	public class SQLUtilsTests
	{
		/// <summary>
		/// Connection string for the server's master catalog; backup, copy and remove take it
		/// instead of a connection to the database they act on.
		/// </summary>
		static readonly string Master = DatabaseTests.ConnectionString("master");

		/// <summary>
		/// Builds a chain across two schemas: dbo.SlabSizes reads dbo.Slabs, Audit.SlabTemplates
		/// reads dbo.SlabSizes, and dbo.Templates reads Audit.SlabTemplates and renames Template to
		/// Kind. The GO lines split batches because CREATE VIEW must open its batch. The dependency
		/// and column-removal tests rely on exactly this chain.
		/// </summary>
		const string Views = @"CREATE VIEW dbo.SlabSizes AS SELECT SlabID, Template, UpdatePresentation FROM dbo.Slabs
GO
CREATE VIEW Audit.SlabTemplates AS SELECT SlabID, Template FROM dbo.SlabSizes
GO
CREATE VIEW dbo.Templates AS SELECT SlabID, Template AS Kind FROM Audit.SlabTemplates";

		/// <summary>
		/// A new database with three views (each selecting from the one before) and its name.
		/// </summary>
		static SqlConnection Database(out string name, bool views = true)
		{
			// The out value is not needed; the catalog name is read back from the connection
			// string on the next line.
			string connection = DatabaseTests.CreateDatabase(out _);
			// The InitialCatalog of the new connection string is the database name, which the
			// master-side jobs take as their argument.
			name = new System.Data.SqlClient.SqlConnectionStringBuilder(connection).InitialCatalog;
			var sqlCon = new SqlConnection(connection);
			// Passing false leaves the schema without the three views, for tests that never touch
			// them.
			if (views)
				Assert.True(SQLUtils.RunScript(sqlCon, Views));
			return sqlCon;
		}

		/// <summary>
		/// DatabaseExists takes a connection string, not a name, so tests build one for the catalog
		/// they ask about.
		/// </summary>
		static string Catalog(string name) => DatabaseTests.ConnectionString(name);

		[Fact]
		public void WholeDatabases_AreBackedUpCopiedLocatedAndRemoved()
		{
			using (var sqlCon = Database(out string name, false))
			using (var master = new SqlConnection(Master))
			{
				// One row gives the copy content to check, not just existence.
				SQLUtils.ExecuteCommand(sqlCon, "INSERT INTO dbo.Users (UserID, [Login]) VALUES (NEWID(), 'carol')");
				Assert.True(SQLUtils.DatabaseExists(Catalog(name)));
				// Single requires the new database to report exactly one file location, and that
				// file must exist on disk.
				string file = SQLUtils.GetDBLocations(master, name).Values.Single();
				Assert.True(File.Exists(file));

				// Naming the backup after the database keeps tests running side by side from
				// writing the same file.
				string backup = Path.Combine(Path.GetTempPath(), name + ".bak");
				Assert.True(SQLUtils.BackupDatabase(Master, name, backup));
				Assert.True(File.Exists(backup));

				string copy = name + "Copy";
				// The last argument false means no overwrite; this first copy succeeds only
				// because the target does not exist yet.
				Assert.True(SQLUtils.CopyDatabase(Master, name, copy, false));
				using (var copied = new SqlConnection(Catalog(copy)))
				{
					Assert.Equal(1, SQLUtils.ReadScalar(copied, "SELECT COUNT(*) FROM dbo.Users"));
					// Emptying the copy lets the later overwrite be detected: the count returns to
					// 1 only if the copy is rebuilt from the source.
					SQLUtils.ExecuteCommand(copied, "DELETE FROM dbo.Users");
				}
				// With the target now present and overwrite false, the copy is refused.
				Assert.False(SQLUtils.CopyDatabase(Master, name, copy, false));
				Assert.True(SQLUtils.CopyDatabase(Master, name, copy, true));
				using (var copied = new SqlConnection(Catalog(copy)))
				{
					Assert.Equal(1, SQLUtils.ReadScalar(copied, "SELECT COUNT(*) FROM dbo.Users"));
					// An open connection keeps the copy unless connections are forced closed.
					copied.Open();
					// With false, removal fails while this connection is open; passing true on the
					// line after forces it through.
					Assert.False(SQLUtils.RemoveDatabase(Master, copy, false));
					Assert.True(SQLUtils.DatabaseExists(Catalog(copy)));
					Assert.True(SQLUtils.RemoveDatabase(Master, copy, true));
				}
				// The copy must be gone once the forced removal has run.
				Assert.False(SQLUtils.DatabaseExists(Catalog(copy)));
			}
		}

		[Fact]
		public void MissingDatabase_IsReportedByEachWholeDatabaseJob()
		{
			// A random suffix keeps the name from matching any existing database; the "N" format
			// gives 32 hex digits, of which the first 8 are kept.
			string missing = "Missing" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Assert.False(SQLUtils.DatabaseExists(Catalog(missing)));
			// Each whole-database job reports a missing database by returning false, and
			// GetDBLocations below by an empty result.
			Assert.False(SQLUtils.BackupDatabase(Master, missing, Path.Combine(Path.GetTempPath(), missing + ".bak")));
			Assert.False(SQLUtils.CopyDatabase(Master, missing, missing + "Copy", true));
			Assert.False(SQLUtils.RemoveDatabase(Master, missing, false));
			using (var master = new SqlConnection(Master))
				Assert.Empty(SQLUtils.GetDBLocations(master, missing));
		}

		[Fact]
		public void Views_TheirDependantsAndColumns_AreFound()
		{
			using (var sqlCon = Database(out _))
			{
				// Both the dotted and the bracketed name forms are accepted.
				Assert.True(SQLUtils.ViewExists(sqlCon, "dbo.SlabSizes"));
				Assert.True(SQLUtils.ViewExists(sqlCon, "[Audit].[SlabTemplates]"));
				// An unqualified name resolves to dbo, and dbo.Slabs is the table the views read,
				// not a view.
				Assert.False(SQLUtils.ViewExists(sqlCon, "Slabs"));
				Assert.True(SQLUtils.StoredProcedureExists(sqlCon, "ssAdmin.FlushCache"));
				Assert.False(SQLUtils.StoredProcedureExists(sqlCon, "ssAdmin.Missing"));

				// Without a schema argument the names come back schema-qualified, Audit before
				// dbo.
				Assert.Equal(new[] { "Audit.SlabTemplates", "dbo.SlabSizes", "dbo.Templates" }, SQLUtils.GetViewableViews(sqlCon));
				// With a schema argument the names come back bare.
				Assert.Equal(new[] { "SlabTemplates" }, SQLUtils.GetViewableViews(sqlCon, "Audit"));
				// The list follows the current user's permissions: after SELECT is denied to the
				// connecting login, dbo.Templates drops out.
				SQLUtils.ExecuteCommand(sqlCon, "DENY SELECT ON dbo.Templates TO alice");
				Assert.Equal(new[] { "SlabSizes" }, SQLUtils.GetViewableViews(sqlCon, "dbo"));

				// Only direct dependants are returned: Audit.SlabTemplates, not dbo.Templates,
				// which depends on it in turn. Names are bare unless the last argument is true, as
				// in the next line.
				Assert.Equal(new[] { "SlabTemplates" }, SQLUtils.GetImmediateChildrenViews(sqlCon, null, "dbo.SlabSizes"));
				Assert.Equal(new[] { "Audit.SlabTemplates" }, SQLUtils.GetImmediateChildrenViews(sqlCon, null, "SlabSizes", true));
				// GetDependentViews follows the chain transitively and lists it from the table
				// outward: dbo.SlabSizes, then Audit.SlabTemplates, then dbo.Templates.
				Assert.Equal(new[] { "dbo.SlabSizes", "Audit.SlabTemplates", "dbo.Templates" }, SQLUtils.GetDependentViews(sqlCon, "dbo.Slabs", true));
				Assert.Equal(new[] { "SlabTemplates", "Templates" }, SQLUtils.GetDependentViews(sqlCon, "[dbo].[SlabSizes]"));
				// Columns come back in the view's select order.
				Assert.Equal(new[] { "SlabID", "Template", "UpdatePresentation" }, SQLUtils.GetColumns(sqlCon, "dbo.SlabSizes"));
			}
		}

		[Fact]
		public void SplitSchema_AndDitchBrackets_TakeBothNameForms()
		{
			// SplitSchema returns the schema and rewrites its ref argument to the bare name with
			// brackets removed; the embedded space survives.
			string view = "[Audit].[Slab Templates]";
			Assert.Equal("Audit", SQLUtils.SplitSchema(ref view));
			Assert.Equal("Slab Templates", view);
			view = "Templates";
			// A name with no schema gets dbo.
			Assert.Equal("dbo", SQLUtils.SplitSchema(ref view));
			Assert.Equal("Templates", view);

			// DitchBrackets has a form returning the stripped name and a form rewriting its ref
			// argument.
			Assert.Equal("dbo.Slabs", SQLUtils.DitchBrackets("[dbo].[Slabs]"));
			string item = "[Kind]";
			SQLUtils.DitchBrackets(ref item);
			Assert.Equal("Kind", item);
		}

		[Fact]
		public void RemoveColumns_DropsThemFromTheViewAndEachViewThatUsesThem()
		{
			using (var sqlCon = Database(out _))
			{
				// The inserted row lets the altered chain be read after the change, checked by the
				// count further down.
				SQLUtils.ExecuteCommand(sqlCon, "INSERT INTO dbo.Slabs (SlabID, Template, UpdatePresentation) VALUES (NEWID(), 3, 1)");
				var queries = new Dictionary<string, string>();
				// RemoveColumns takes the view, its base table, the column names (bracketed here)
				// and a dictionary it fills with the script run for each altered view, keyed by
				// qualified name.
				Assert.True(SQLUtils.RemoveColumns(sqlCon, null, "dbo.SlabSizes", "dbo.Slabs", new List<string> { "[Template]" }, queries));

				Assert.Equal(new[] { "SlabID", "UpdatePresentation" }, SQLUtils.GetColumns(sqlCon, "dbo.SlabSizes"));
				// Removal cascades through the chain: Audit.SlabTemplates loses Template, and
				// dbo.Templates loses Kind, the alias of the removed column.
				Assert.Equal(new[] { "SlabID" }, SQLUtils.GetColumns(sqlCon, "Audit.SlabTemplates"));
				Assert.Equal(new[] { "SlabID" }, SQLUtils.GetColumns(sqlCon, "dbo.Templates"));
				// Keys are sorted before comparing because dictionary order is not defined.
				Assert.Equal(new[] { "Audit.SlabTemplates", "dbo.SlabSizes", "dbo.Templates" }, queries.Keys.OrderBy(k => k));
				Assert.StartsWith("ALTER VIEW", queries["dbo.Templates"]);
				Assert.Equal(1, SQLUtils.ReadScalar(sqlCon, "SELECT COUNT(*) FROM dbo.Templates"));
				// A view that uses none of the columns is left as it is.
				Assert.True(SQLUtils.RemoveColumns(sqlCon, null, "dbo.SlabSizes", "dbo.Slabs", new List<string> { "Template" }, queries = new Dictionary<string, string>()));
				Assert.Empty(queries);
			}
		}

		[Fact]
		public void ViewDefinition_RecreatesTheViewWithItsPermissionsInAnotherSchema()
		{
			using (var sqlCon = Database(out _))
			{
				// Two permissions granted in one statement come back as one script line each.
				SQLUtils.ExecuteCommand(sqlCon, "GRANT SELECT, UPDATE ON dbo.SlabSizes TO bob");
				// GetViewDescription reads the MS_Description extended property set here.
				Assert.True(SQLUtils.SetExtendedProperty("dbo.SlabSizes", SQLUtils.DBObjectType.View, "MS_Description", "Sizes of the slabs", sqlCon));
				Assert.Equal("Sizes of the slabs", SQLUtils.GetViewDescription("dbo.SlabSizes", sqlCon));

				// ViewDefinition reads the view's definition and its permissions from sqlCon when
				// constructed.
				var definition = new ViewDefinition(sqlCon, "dbo", "SlabSizes");
				Assert.Equal(new[] { "GRANT SELECT ON [dbo].[SlabSizes] TO [bob]", "GRANT UPDATE ON [dbo].[SlabSizes] TO [bob]" }, definition.Permissions.ScriptLines);
				// Given a schema name, the creation script builds the view and its grants in that
				// schema rather than in dbo.
				Assert.True(SQLUtils.RunScript(sqlCon, definition.BuildCreationScript("NWD")));

				Assert.Equal(SQLUtils.GetColumns(sqlCon, "dbo.SlabSizes"), SQLUtils.GetColumns(sqlCon, "NWD.SlabSizes"));
				// The recreated view carries the same permissions, differing only in schema.
				Assert.Equal(definition.Permissions.Script.Replace("[dbo]", "[NWD]"), new ViewPermissions(sqlCon, "NWD", "SlabSizes").Script);
				// With no argument the script creates the view in its own schema.
				Assert.Contains("CREATE VIEW [NWD].[SlabSizes]", new ViewDefinition(sqlCon, "NWD", "SlabSizes").BuildCreationScript());
			}
		}

		[Fact]
		public void MissingView_HasNoColumnsDependantsDescriptionOrPermissions()
		{
			using (var sqlCon = Database(out _, false))
			{
				Assert.False(SQLUtils.ViewExists(sqlCon, "dbo.Missing"));
				Assert.Empty(SQLUtils.GetColumns(sqlCon, "dbo.Missing"));
				Assert.Empty(SQLUtils.GetDependentViews(sqlCon, "dbo.Missing"));
				// A missing view gives null, not an empty string, as its description.
				Assert.Null(SQLUtils.GetViewDescription("dbo.Missing", sqlCon));
				Assert.False(SQLUtils.GetPermissionForCurrentUser(sqlCon, null, "dbo.Missing", "OBJECT", "SELECT"));
				Assert.Empty(new ViewPermissions(sqlCon, "dbo", "Missing").ScriptLines);
			}
		}

		[Fact]
		public void ExtendedProperties_AreKeptPerObjectAndUpdated()
		{
			// Pins the enum's numeric values to 0 to 3; anything storing them as integers depends
			// on this order.
			Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { SQLUtils.DBObjectType.Database, SQLUtils.DBObjectType.View, SQLUtils.DBObjectType.Table, SQLUtils.DBObjectType.Role }.Cast<int>());
			using (var sqlCon = Database(out string name))
			{
				// One object of each kind: the database by its catalog name, a view, a table and
				// the db_owner role.
				var objects = new[] { Tuple.Create(name, SQLUtils.DBObjectType.Database), Tuple.Create("Audit.SlabTemplates", SQLUtils.DBObjectType.View), Tuple.Create("dbo.Slabs", SQLUtils.DBObjectType.Table), Tuple.Create("db_owner", SQLUtils.DBObjectType.Role) };
				foreach (var o in objects)
					Assert.True(SQLUtils.SetExtendedProperty(o.Item1, o.Item2, "Owner", o.Item2 + " owner", sqlCon));
				// Setting an existing property again overwrites its value rather than failing.
				Assert.True(SQLUtils.SetExtendedProperty("dbo.Slabs", SQLUtils.DBObjectType.Table, "Owner", "changed", sqlCon));
				Assert.Equal(new[] { "Database owner", "View owner", "changed", "Role owner" }, objects.Select(o => SQLUtils.GetExtendedProperty(o.Item1, o.Item2, "Owner", sqlCon)));
				// Properties are looked up by object type as well as name, so the table asked for
				// as a view yields null.
				Assert.Null(SQLUtils.GetExtendedProperty("dbo.Slabs", SQLUtils.DBObjectType.View, "Owner", sqlCon));
			}
		}

		[Fact]
		public void Permissions_HoldWhatTheServerSays()
		{
			using (var sqlCon = Database(out _, false))
			{
				// Before any denial the connecting login may update the table.
				Assert.True(SQLUtils.GetPermissionForCurrentUser(sqlCon, null, "dbo.Slabs", "OBJECT", "UPDATE"));
				SQLUtils.ExecuteCommand(sqlCon, "DENY UPDATE ON OBJECT::dbo.Slabs TO alice");
				// A database-wide permission is denied alongside the object one, to check the
				// DATABASE class separately.
				SQLUtils.ExecuteCommand(sqlCon, "DENY CREATE TABLE TO alice");
				// The bracketed name reaches the same object as the dotted form.
				Assert.False(SQLUtils.GetPermissionForCurrentUser(sqlCon, null, "[dbo].[Slabs]", "OBJECT", "UPDATE"));
				// A null object name with the DATABASE class checks the database-wide permission.
				Assert.False(SQLUtils.GetPermissionForCurrentUser(sqlCon, null, null, "DATABASE", "CREATE TABLE"));

				SQLUtils.Permissions permissions = SQLUtils.GetPermissionsForCurrentUser(sqlCon, null, "dbo.Slabs");
				// Only Update reflects the object-level denial; Create is left true by the
				// database-level CREATE TABLE denial.
				Assert.Equal(new[] { true, true, false, true }, new[] { permissions.Create, permissions.Read, permissions.Update, permissions.Delete });
				// Reset clears all four flags to false.
				permissions.Reset();
				Assert.Equal(new[] { false, false, false, false }, new[] { permissions.Create, permissions.Read, permissions.Update, permissions.Delete });

				// Revoking removes the denial, so the earlier grant applies and Update is true
				// again.
				SQLUtils.ExecuteCommand(sqlCon, "REVOKE UPDATE ON dbo.Slabs FROM alice");
				Assert.True(SQLUtils.GetPermissionsForCurrentUser(sqlCon, null, "dbo.Slabs").Update);
			}
		}

		[Fact]
		public void Commands_RunReadAndAreLogged()
		{
			using (var sqlCon = Database(out _, false))
			{
				// Logging is static state: ClearLog(true) empties the log and turns logging on,
				// and ClearLog() further down turns it off.
				SQLUtils.ClearLog(true);
				Assert.True(SQLUtils.Logging);
				// ExecuteCommand returns the number of rows affected, 2 for the two-row insert.
				Assert.Equal(2, SQLUtils.ExecuteCommand(sqlCon, "INSERT INTO dbo.Users (UserID, [Login]) VALUES (NEWID(), 'dave'), (NEWID(), 'erin')"));
				// The log holds the command text, literals included.
				Assert.Contains("'erin'", SQLUtils.Log);
				SQLUtils.LogCommand("-- a note");
				Assert.Contains("-- a note", SQLUtils.Log);
				SQLUtils.ClearLog();
				Assert.False(SQLUtils.Logging);
				// With logging off, LogCommand keeps nothing and the log stays an empty string.
				SQLUtils.LogCommand("-- not kept");
				Assert.Equal("", SQLUtils.Log);

				var logins = new List<string>();
				// The connection and connection-string overloads both call the callback once per
				// row, so the list ends with each login twice.
				Assert.True(SQLUtils.ReadSqlCommandResults(sqlCon, "SELECT [Login] FROM dbo.Users ORDER BY [Login]", r => logins.Add(r.GetString(0))));
				Assert.True(SQLUtils.ReadSqlCommandResults(sqlCon.ConnectionString, "SELECT [Login] FROM dbo.Users ORDER BY [Login]", r => logins.Add(r.GetString(0))));
				Assert.Equal(new[] { "dave", "erin", "dave", "erin" }, logins);
				// A failing query makes ReadSqlCommandResults return false rather than throw.
				Assert.False(SQLUtils.ReadSqlCommandResults(sqlCon, "SELECT x FROM dbo.Missing", r => { }));
				Assert.Equal(2, SQLUtils.ReadScalar(sqlCon, "SELECT COUNT(*) FROM dbo.Users"));
				// With the third argument true, a failing query yields null.
				Assert.Null(SQLUtils.ReadScalar(sqlCon, "SELECT COUNT(*) FROM dbo.Missing", true));
			}
		}

		[Fact]
		public void RunScript_RunsEachBatch_AndStopsAtAFailingOneUnlessToldToContinue()
		{
			using (var sqlCon = Database(out _, false))
			{
				// Three batches split by GO lines, matched in either case; the middle one fails on
				// a table that does not exist.
				const string script = "INSERT INTO dbo.Calibrations (CalibrationID, Name, Inactive) VALUES (NEWID(), 'a', 0)\r\ngo\r\n"
					+ "INSERT INTO dbo.Missing VALUES (1)\r\nGO\r\nINSERT INTO dbo.Calibrations (CalibrationID, Name, Inactive) VALUES (NEWID(), 'b', 0)\r\n";
				var status = new ScriptStatus();
				// Without continuing, the run stops at the failing batch: StatementsRun counts the
				// first batch only, LastError names the missing table, and one row exists.
				Assert.False(SQLUtils.RunScript(sqlCon, script, false, status));
				Assert.Equal(1, status.StatementsRun);
				Assert.Contains("Missing", status.LastError);
				Assert.Equal(1, SQLUtils.ReadScalar(sqlCon, "SELECT COUNT(*) FROM dbo.Calibrations"));

				status = new ScriptStatus();
				// Continuing past the failure runs the third batch too, yet the result stays
				// false; the table now holds 3 rows, 1 from the first run plus 2.
				Assert.False(SQLUtils.RunScript(sqlCon, script, true, status));
				Assert.Equal(2, status.StatementsRun);
				Assert.Equal(3, SQLUtils.ReadScalar(sqlCon, "SELECT COUNT(*) FROM dbo.Calibrations"));
			}
		}

		[Fact]
		public void Data_IsCopiedAndTransferredBetweenDatabases()
		{
			using (var from = Database(out _, false))
			using (var to = Database(out _, false))
			{
				SQLUtils.ExecuteCommand(from, "INSERT INTO dbo.Users (UserID, [Login]) VALUES (NEWID(), 'frank')");
				SQLUtils.ExecuteCommand(from, "INSERT INTO dbo.Vendors (VendorID, Name) VALUES (NEWID(), 'Quarry')");
				// TransferUsers copies the source's users into the target.
				Assert.True(SQLUtils.TransferUsers(from, to));
				Assert.Equal("frank", SQLUtils.ReadScalar(to, "SELECT [Login] FROM dbo.Users"));

				// The target table has an extra nullable column the source lacks; CopyTable fills
				// the shared columns.
				SQLUtils.ExecuteCommand(to, "CREATE TABLE dbo.VendorCopy (VendorID uniqueidentifier NOT NULL, Name nvarchar(64) NULL, Extra int NULL)");
				// BeginTransaction needs an open connection, so the target is opened by hand here
				// and closed once the transaction ends.
				to.Open();
				using (SqlTransaction transaction = to.BeginTransaction())
				{
					Assert.True(SQLUtils.CopyTable(from, "dbo.Vendors", to, "dbo.VendorCopy", transaction));
					// Rolling back removes the copied row, showing CopyTable ran inside the
					// caller's transaction.
					transaction.Rollback();
				}
				to.Close();
				Assert.Equal(0, SQLUtils.ReadScalar(to, "SELECT COUNT(*) FROM dbo.VendorCopy"));
				Assert.True(SQLUtils.CopyTable(from, "dbo.Vendors", to, "dbo.VendorCopy"));
				Assert.Equal("Quarry", SQLUtils.ReadScalar(to, "SELECT Name FROM dbo.VendorCopy"));

				// A row present only in the target; after TransferData it is gone, so the target's
				// data is replaced from the source, not merged.
				SQLUtils.ExecuteCommand(to, "INSERT INTO dbo.Customers (CustomerID, Name) VALUES (NEWID(), 'gone')");
				Assert.True(SQLUtils.TransferData(from, to));
				Assert.Equal(0, SQLUtils.ReadScalar(to, "SELECT COUNT(*) FROM dbo.Customers"));
				Assert.Equal("Quarry", SQLUtils.ReadScalar(to, "SELECT Name FROM dbo.Vendors"));
				Assert.Equal(SQLUtils.ReadScalar(from, "SELECT COUNT(*) FROM dbo.States"), SQLUtils.ReadScalar(to, "SELECT COUNT(*) FROM dbo.States"));
			}
		}
	}
}

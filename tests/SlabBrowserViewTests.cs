/*
 * Runs the UpgradeDB50 program as a separate process on a new database and checks how it rewrites
 * the enabled slabtribute lists of the standard browser views, then tests loading, saving and
 * deleting a view directly. Helpers open a connection opener, load a view by name with a fresh
 * definition set, and read enabled names back through a new opener so results come from the
 * database. Upgrade writes the database, server, user and password lines to a parameter file the
 * program reads; a file still present after the run shows it was not consumed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ServiceContracts;
using SlabLib;
using SlabLib.Slabtributes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The UpgradeDB50 program and the slab browser views it upgrades, against the stand-in.
	/// </summary>
	public class SlabBrowserViewTests
	{
		/// <summary>
		/// The built program under the repository root.
		/// </summary>
		static readonly string Exe = Path.Combine(ProgramRunner.RepoRoot, "002_SlabLib", "src", "UpgradeDB50", "bin", "Debug", "net48", "UpgradeDB50.exe");

		/// <summary>
		/// The fields an upgraded view must list first, in this order; Drawings follow for every
		/// view except sink.
		/// </summary>
		static readonly string[] Standard = { "PRODUCT_WIDTH", "PRODUCT_LENGTH", "FP_TO_FP", "STD_ANGLE_H", "STD_ANGLE_J", "STD_ANGLE_A", "STD_ANGLE_B", "STD_ANGLE_C", "STD_ANGLE_D", "STD_ANGLE_Q", "STD_ANGLE_W", "STD_ANGLE_V", "STD_ANGLE_V_LEFT", "STD_ANGLE_V_RIGHT", "STD_ANGLE_W_LEFT", "STD_ANGLE_W_RIGHT", "STD_ANGLE_N", "STD_ANGLE_S", "STATION", "JOINT" };
		static readonly string[] Drawings = { "STD_ANGLE_DRAWING_A", "STD_ANGLE_DRAWING_B", "STD_ANGLE_DRAWING_C", "STD_ANGLE_DRAWING_D" };

		/// <summary>
		/// Adds a definition row directly, so a test has a custom field that is not in the standard
		/// lists.
		/// </summary>
		public static void AddDefinition(string connection, string name, bool custom)
		{
			using (var db = new GallevanDBDataContext(connection))
			{
				db.SlabtributeDefinitions.InsertOnSubmit(new SlabtributeDefinition { DefinitionID = Guid.NewGuid(), Name = name, Type = "2", Custom = custom, Ordinal = 50, Applies = "dbo.SlabView" });
				db.SubmitChanges();
			}
		}

		static SSAdmin.SlabBrowserView Load(SQLConnectionOpener opener, string view)
		{
			// Each load builds its own definition set from the opener.
			return new SSAdmin.SlabBrowserView(opener, view, opener.SqlCon, new SlabtributeDefinitionSet(opener));
		}

		static SQLConnectionOpener Open(string connection)
		{
			return new SQLConnectionOpener(new SlabsmithDBDataContext.ConnectionParameters { Connection = new ServiceContracts.SqlConnectionStringBuilder(connection) });
		}

		static string[] Enabled(string connection, string view)
		{
			using (SQLConnectionOpener opener = Open(connection))
				return Load(opener, view).EnabledSlabtributes.Select(d => d.Name).ToArray();
		}

		static (int, string) Upgrade(string connection, params string[] lines)
		{
			var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connection);
			string file = Path.Combine(ProgramRunner.NewFolder(), "params.txt");
			// With no lines given, the four parameters come from the connection string in this
			// order; passing fewer lines gives the program a bad file.
			File.WriteAllLines(file, lines.Length > 0 ? lines : new[] { builder.InitialCatalog, builder.DataSource, builder.UserID, builder.Password });
			// The program's output is not checked; only its exit code is kept.
			var (code, output) = ProgramRunner.Run(new Dictionary<string, string>(), "", "mono", Exe, file);
			// Returns null when the program has removed the parameter file.
			return (code, File.Exists(file) ? file : null);
		}

		[Fact]
		public void UpgradeDB50_PutsTheStandardFieldsFirst_KeepsTheOthersOnce_AndSkipsDrawingsForSink()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			AddDefinition(connection, "GRAIN", true);
			using (SQLConnectionOpener opener = Open(connection))
			{
				SSAdmin.SlabBrowserView job = Load(opener, "job");
				var definitions = new SlabtributeDefinitionSet(opener);
				// After the upgrade PRODUCT_LENGTH appears once, in the standard block, and COLOR
				// then GRAIN follow in their original order.
				job.EnabledSlabtributes = new[] { "COLOR", "GRAIN", "PRODUCT_LENGTH" }.Select(n => definitions[n]).ToList();
				job.Save();
			}

			var (code, left) = Upgrade(connection);
			Assert.Equal(0, code);
			Assert.Null(left);
			Assert.Equal(Standard.Concat(Drawings).Concat(new[] { "COLOR", "GRAIN" }), Enabled(connection, "job"));
			// Sink receives the standard fields but none of the drawing fields.
			Assert.Equal(Standard.Concat(new[] { "COLOR" }), Enabled(connection, "sink"));
			foreach (string view in new[] { "match", "slab", "sofsextrusion" })
				Assert.Equal(Standard.Concat(Drawings).Concat(new[] { "COLOR" }), Enabled(connection, view));

			// A second run leaves the views as the first run did.
			Assert.Equal(0, Upgrade(connection).Item1);
			Assert.Equal(Standard.Concat(Drawings).Concat(new[] { "COLOR", "GRAIN" }), Enabled(connection, "job"));
		}

		[Fact]
		public void UpgradeDB50_IgnoresABadFile_AndStopsAtAMissingView()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			// Run with no parameter file, the program exits with 0.
			Assert.Equal(0, ProgramRunner.Run(new Dictionary<string, string>(), "", "mono", Exe).ExitCode);

			// Three lines instead of four: the program exits with 0, leaves the file and changes
			// no view.
			var (code, left) = Upgrade(connection, "db", "server", "user");
			Assert.Equal(0, code);
			Assert.NotNull(left);
			Assert.Equal(new[] { "COLOR", "PRODUCT_LENGTH" }, Enabled(connection, "job"));

			using (SQLConnectionOpener opener = Open(connection))
				Assert.True(Load(opener, "match").Delete());
			Assert.Equal(1, Upgrade(connection).Item1);
			Assert.Equal(Standard.Concat(Drawings).Concat(new[] { "COLOR" }), Enabled(connection, "job"));
			Assert.Equal(new[] { "COLOR", "PRODUCT_LENGTH" }, Enabled(connection, "sink"));
		}

		[Fact]
		public void SlabBrowserView_LoadsChangesSavesAndDeletes()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (SQLConnectionOpener opener = Open(connection))
			{
				SSAdmin.SlabBrowserView view = Load(opener, "slab");
				Assert.Equal("slab", view.Name);
				// A freshly created database gives each view a default description.
				Assert.Equal("The slab slab browser", view.Description);
				Assert.Empty(view.Queries);

				var definitions = new SlabtributeDefinitionSet(opener);
				view.Description = "Slabs in stock";
				// The enabled list is saved in the given order, STATION before COLOR, as read back
				// below.
				view.EnabledSlabtributes = new List<SlabtributeDef> { definitions["STATION"], definitions["COLOR"] };
				view.Queries.Add(new SlabtributeQuery("COLOR", false, "Red"));
				view.Save();
			}
			using (SQLConnectionOpener opener = Open(connection))
			{
				SSAdmin.SlabBrowserView view = Load(opener, "slab");
				Assert.Equal("Slabs in stock", view.Description);
				Assert.Equal(new[] { "STATION", "COLOR" }, view.EnabledSlabtributes.Select(d => d.Name));
				SlabtributeQuery query = Assert.Single(view.Queries);
				Assert.Equal("COLOR", query.Name);
				// Texts holds the query's text values.
				Assert.Equal(new[] { "Red" }, query.Texts);

				// Delete returns true and the view no longer appears in the opener's list.
				Assert.True(view.Delete());
				Assert.DoesNotContain("slab", opener.SlabBrowserViews.Select(v => v.Name).ToList());
			}
		}
	}
}

/*
 * Each test builds its own database with DatabaseTests.CreateDatabase, changes it with plain SQL
 * and then runs the administration code on it, either through a LINQ data context, through a
 * SqlConnection or inside DatabaseTests.AsCurrentDatabase. Results are read back afterwards with a
 * fresh data context or a COUNT query, so they are checked against what was committed and not
 * against what one context holds in memory. The helpers DatabaseWithColors and UpgradeJobItem set
 * up the data, and Choices and StoredTitle read the outcome back.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using ServiceContracts;
using SlabLib;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Database administration against the SQL Server stand-in: unknown slabtribute choices, the
	/// administrator lock, auditing and the upgrade of stored jobs. The job upgrade reads the
	/// current database, which SlabtributeDefinitionTests sets too: one runs after the other.
	/// </summary>
	[Collection("Current database")]
	public class AdminTests
	{
		/// <summary>
		/// A new database whose slabs hold the given colours (COLOR is a choice definition).
		/// </summary>
		static string DatabaseWithColors(params string[] colors)
		{
			// The second result of CreateDatabase is discarded here; UpgradeJobItem keeps it,
			// because AsCurrentDatabase needs it.
			string connection = DatabaseTests.CreateDatabase(out _);
			DatabaseTests.Execute(connection, "ALTER TABLE dbo.Slabtributes ADD COLOR nvarchar(64) NULL");
			foreach (string color in colors)
				DatabaseTests.Execute(connection, "INSERT INTO dbo.Slabtributes (SlabUID, COLOR) VALUES (NEWID(), N'" + color + "')");
			return connection;
		}

		static List<string> Choices(string connection, string definition)
		{
			using (var db = new SlabsmithDBDataContext(connection))
				return db.SlabtributeDefinitions.Single(d => d.Name == definition).SlabtributeChoices.OrderBy(c => c.Ordinal).Select(c => c.Choice).ToList();
		}

		[Fact]
		public void ScanForUnknownChoices_ListsAValueThatIsNoChoice_UntilItIsAdded()
		{
			// Two slabs hold Onyx, yet the scan below reports Onyx once, because found.choices is
			// expected to equal a one-element array.
			string connection = DatabaseWithColors("Onyx", "Onyx");
			using (var db = new SlabsmithDBDataContext(connection))
			{
				var scan = new SlabtributeChoiceManagement(db);
				var found = Assert.Single(scan.ScanForUnknownSlabtributeChoices());
				Assert.Equal("COLOR", found.name);
				Assert.Equal(new[] { "Onyx" }, found.choices);
				// The item that the scan found is committed as it stands, and Choices then reads
				// it back through a new context after this one is disposed.
				scan.AddChoices(new List<SlabtributeChoiceManagement.ChoiceListItem> { found });
			}
			Assert.Equal(new[] { "Onyx" }, Choices(connection, "COLOR"));
			using (var db = new SlabsmithDBDataContext(connection))
				Assert.Empty(new SlabtributeChoiceManagement(db).ScanForUnknownSlabtributeChoices());
		}

		[Fact]
		public void ScanForUnknownChoices_KnowsChoicesWhateverTheirCase_AndSkipsOtherTypes()
		{
			string connection = DatabaseWithColors("onyx", "Jade");
			DatabaseTests.Execute(connection, "ALTER TABLE dbo.Slabtributes ADD GRAIN nvarchar(64) NULL");
			DatabaseTests.Execute(connection, "UPDATE dbo.Slabtributes SET GRAIN = N'Fine'");
			// GRAIN gets a definition with the flag true, and every slab holds Fine, yet the
			// single result below is COLOR, so the scan leaves GRAIN out.
			SlabBrowserViewTests.AddDefinition(connection, "GRAIN", true);
			using (var db = new SlabsmithDBDataContext(connection))
			{
				var scan = new SlabtributeChoiceManagement(db);
				// The second item names COLOR but leaves choices unset, so the call must cope with
				// an item that has no list. After the call, Onyx is a choice and the slab value
				// onyx counts as known despite its case.
				scan.AddChoices(new List<SlabtributeChoiceManagement.ChoiceListItem> { new SlabtributeChoiceManagement.ChoiceListItem { name = "COLOR", choices = new List<string> { "Onyx" } }, new SlabtributeChoiceManagement.ChoiceListItem { name = "COLOR" } });
				var found = Assert.Single(scan.ScanForUnknownSlabtributeChoices());
				Assert.Equal(new[] { "Jade" }, found.choices);
			}
		}

		[Fact]
		public void ScanChoicesForm_ShowsTheScan_AndCommitsOnlyTheCheckedValues()
		{
			string connection = DatabaseWithColors("Onyx", "Jade");
			using (var db = new SlabsmithDBDataContext(connection))
			using (var form = new ScanChoicesForm(db))
			{
				form.Show();
				TreeView tree = form.Controls.OfType<TreeView>().Single();
				// The tree is still empty right after Show. This loop pumps the message queue for
				// up to 20 seconds until the first node appears, and the assertions below fail if
				// it never does.
				for (DateTime end = DateTime.Now.AddSeconds(20); tree.Nodes.Count == 0 && DateTime.Now < end;)
					Application.DoEvents();
				TreeNode color = Assert.Single(tree.Nodes.Cast<TreeNode>());
				Assert.Equal("COLOR", color.Text);
				// The two values are sorted before comparing, so the order in which the tree lists
				// them does not matter.
				Assert.Equal(new[] { "Jade", "Onyx" }, color.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n));
				// Only Jade is checked, so after OK the stored COLOR choices are Jade alone, and
				// Onyx stays unknown.
				color.Nodes.Cast<TreeNode>().Single(n => n.Text == "Jade").Checked = true;
				form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				Assert.Equal(DialogResult.OK, form.DialogResult);
			}
			Assert.Equal(new[] { "Jade" }, Choices(connection, "COLOR"));
		}

		[Fact]
		public void AdminMutex_TwoLoginsTakeTheLockInTurn()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			// The second login differs only in its user ID, which assumes that the connection
			// string from CreateDatabase contains "User ID=alice".
			string bobConnection = connection.Replace("User ID=alice", "User ID=bob");
			using (var alice = new GallevanDBDataContext(connection))
			using (var bob = new GallevanDBDataContext(bobConnection))
			{
				AdminMutex aliceLock = AdminMutex.Create(alice);
				Assert.NotNull(aliceLock);
				Assert.True(aliceLock.Validate());
				// While alice holds the lock, bob's claim gives null, and the last modification
				// still names the holder, alice.
				Assert.Null(AdminMutex.Create(bob));
				Assert.Equal("alice", AdminModification.GetLastModification(bob).UserName);

				aliceLock.Release();
				// After Release, the released mutex no longer validates, which frees bob's claim
				// below.
				Assert.False(aliceLock.Validate());
				AdminMutex bobLock = AdminMutex.Create(bob);
				Assert.NotNull(bobLock);
				AdminModification last = AdminModification.GetLastModification(alice);
				Assert.Equal("bob", last.UserName);
				// The claim records the computer's name as well as the login.
				Assert.False(string.IsNullOrEmpty(last.ComputerName));
				Assert.True(bobLock.Validate());
				bobLock.Release();
				// Once bob releases, alice can claim again, so the lock can pass back and forth
				// any number of times.
				Assert.NotNull(AdminMutex.Create(alice));
			}
		}

		[Fact]
		public void AdminMutex_ALaterClaimBySameLoginEndsTheEarlierOne()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var first = new GallevanDBDataContext(connection))
			using (var second = new GallevanDBDataContext(connection))
			{
				// A new database has no modification yet, so the lookup gives null rather than an
				// empty record.
				Assert.Null(AdminModification.GetLastModification(first));
				AdminMutex earlier = AdminMutex.Create(first);
				// The two claims, both by the same login, are 20 ms apart. The later one is
				// expected to validate while the earlier one stops validating.
				System.Threading.Thread.Sleep(20);
				AdminMutex later = AdminMutex.Create(second);
				Assert.False(earlier.Validate());
				Assert.True(later.Validate());
			}
		}

		[Fact]
		public void Auditing_RecordsSlabtributeAndJobItemChangesOnlyWhileOn()
		{
			string connection = DatabaseWithColors("Onyx");
			using (var sql = new SqlConnection(connection))
			{
				var audit = new AuditManagment(sql);
				// Both switches are turned on before any change, so each of the two statements
				// below adds exactly one audit row under the login alice.
				audit.UpdateSlabtributeAudting(true);
				audit.UpdateJobItemAudting(true);
				DatabaseTests.Execute(connection, "UPDATE dbo.Slabtributes SET COLOR = N'Jade'");
				DatabaseTests.Execute(connection, "INSERT INTO dbo.JobItems (JobItemID, JobUID, Name) VALUES (NEWID(), NEWID(), N'Top')");
				Assert.Equal(1, DatabaseTests.Count(connection, "SELECT COUNT(*) FROM Audit.Slab WHERE Username = N'alice'"));
				Assert.Equal(1, DatabaseTests.Count(connection, "SELECT COUNT(*) FROM Audit.JobItem WHERE [User] = N'alice'"));

				audit.UpdateSlabtributeAudting(false);
				audit.UpdateJobItemAudting(false);
				DatabaseTests.Execute(connection, "UPDATE dbo.Slabtributes SET COLOR = N'Onyx'");
				DatabaseTests.Execute(connection, "UPDATE dbo.JobItems SET Name = N'Sink'");
				// These counts have no user filter and are still 1, so the update and the rename
				// made while auditing was off added no rows.
				Assert.Equal(1, DatabaseTests.Count(connection, "SELECT COUNT(*) FROM Audit.Slab"));
				Assert.Equal(1, DatabaseTests.Count(connection, "SELECT COUNT(*) FROM Audit.JobItem"));
			}
		}

		/// <summary>
		/// Upgrades the jobs of a new database holding one job item named title, whose archive
		/// holds contour.xml with the given text; the item's folder and the result.
		/// </summary>
		static bool UpgradeJobItem(string title, string contour, out string connection, out string folder)
		{
			// The data value goes to AsCurrentDatabase, which makes this database the current one
			// while the upgrade runs.
			connection = DatabaseTests.CreateDatabase(out string data);
			var item = new JobItem { JobItemID = Guid.NewGuid(), JobUID = Guid.NewGuid(), Name = title };
			using (var db = new SlabsmithDBDataContext(connection))
			{
				db.JobItems.InsertOnSubmit(item);
				db.SubmitChanges();
				// The folder is asked for only after SubmitChanges, once the item is stored.
				folder = db.GetJobItemDirectory(item);
			}
			Directory.CreateDirectory(folder);
			// The archive is named after the title plus .zip and holds one entry, contour.xml,
			// with exactly the given text.
			using (var zip = new ZipArchive(File.Create(Path.Combine(folder, title + ".zip")), ZipArchiveMode.Create))
			using (var writer = new StreamWriter(zip.CreateEntry("contour.xml").Open()))
				writer.Write(contour);
			bool upgraded = false;
			// UpgradeJobs sees this database only inside the callback, so its result is copied out
			// through the captured local.
			DatabaseTests.AsCurrentDatabase(connection, data, () => upgraded = SSAdmin.UpgradeDatabaseJobs.UpgradeJobs(false));
			return upgraded;
		}

		static string StoredTitle(string connection)
		{
			using (var db = new SlabsmithDBDataContext(connection))
				return db.JobItems.Single().Name;
		}

		[Fact]
		public void UpgradeJobs_SavesTheArchiveUnderTheItemsSQLTitle_AndDeletesTheBackup()
		{
			Assert.True(UpgradeJobItem("Smith's Kitchen", "<Job><Contour/></Job>", out string connection, out string folder));
			// The title "Smith's Kitchen" gives the file "Smith_s Kitchen.zip", with the
			// apostrophe turned into an underscore. It is the only file left, so the old archive
			// and its backup are gone.
			Assert.Equal(new[] { "Smith_s Kitchen.zip" }, Directory.GetFiles(folder).Select(Path.GetFileName));
			using (var zip = new ZipArchive(File.OpenRead(Path.Combine(folder, "Smith_s Kitchen.zip"))))
			using (var reader = new StreamReader(zip.Entries.Single(e => e.FullName == "contour.xml").Open()))
				Assert.Equal("<Job><Contour/></Job>", reader.ReadToEnd());
			// The stored item name gets the same underscore as the file name.
			Assert.Equal("Smith_s Kitchen", StoredTitle(connection));
		}

		[Fact]
		public void UpgradeJobs_KeepsTheBackupAndTitleOfAnArchiveWhoseContourIsNoXml()
		{
			// "<Job>" is not well-formed XML, so the upgrade returns false. The listing then holds
			// both the archive and its .bak copy, and the stored name keeps its apostrophe.
			Assert.False(UpgradeJobItem("Top's", "<Job>", out string connection, out string folder));
			Assert.Equal(new[] { "Top's.zip", "Top's.zip.bak" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
			Assert.Equal("Top's", StoredTitle(connection));
		}
	}
}

/*
 * Tests saved filter sets and per-user data storage through the data context on freshly created
 * databases. Each test writes through one context, disposes it and reads through a new one, so
 * values come from the database rather than from objects already in memory. A second login is made
 * by rewriting the User ID in the connection string, showing that filters and user data are kept
 * per user and do not leak between them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using PelleVio;
using ServiceContracts;
using SlabLib;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Saved filter sets and user data values in a database on the SQL Server stand-in.
	/// </summary>
	public class SavedFiltersTests
	{
		/// <summary>
		/// Builds a named filter set from any number of queries.
		/// </summary>
		static SavedFilters.SavedFilterSet Set(string name, params SlabtributeQuery[] queries)
		{
			return new SavedFilters.SavedFilterSet { Name = name, Queries = queries.ToList() };
		}

		[Fact]
		public void SavedFilters_ReadBackForTheirUser_AndNotForAnother()
		{
			// The second connection string differs only in its login, so both reach the same
			// database.
			string alice = DatabaseTests.CreateDatabase(out _), bob = alice.Replace("User ID=alice", "User ID=bob");
			using (var db = new SlabsmithDBDataContext(alice))
			{
				var filters = new SavedFilters(db);
				Assert.Empty(filters.FilterList);
				// One text query and one numeric-range query, to check both read back in their own
				// formats.
				Assert.True(filters.AddFilterSet(Set("Red long", new SlabtributeQuery("COLOR", false, "Red"), new SlabtributeQuery("PRODUCT_LENGTH", false, new SlabtributeQuery.NumericRange(3000, 4000)))));
				// strLastFilter is a reserved name, handled apart from ordinary named sets.
				Assert.True(filters.AddFilterSet(Set(SavedFilters.strLastFilter, new SlabtributeQuery("COLOR", false, "Blue"))));
				// Save is called before the context is disposed so the sets reach the database.
				filters.Save();
			}
			using (var db = new SlabsmithDBDataContext(alice))
			{
				var filters = new SavedFilters(db);
				// The last filter is listed first, ahead of named sets, whatever the order they
				// were added in.
				Assert.Equal(new[] { SavedFilters.strLastFilter, "Red long" }, filters.FilterList.Select(f => f.ToString()));
				// Queries print as "name: value", a range as "low - high", as in "PRODUCT_LENGTH:
				// 3000 - 4000".
				Assert.Equal(new[] { "COLOR: Red", "PRODUCT_LENGTH: 3000 - 4000" }, filters.FilterList[1].Queries.Select(q => q.ToString()));
			}
			// A set saved under one login is not seen by another.
			using (var db = new SlabsmithDBDataContext(bob))
				Assert.Empty(new SavedFilters(db).FilterList);
		}

		[Fact]
		public void SavedFilters_KeepNamesUnique_AndReplaceOnlyTheLastFilter()
		{
			using (var db = new SlabsmithDBDataContext(DatabaseTests.CreateDatabase(out _)))
			{
				var filters = new SavedFilters(db);
				Assert.True(filters.AddFilterSet(Set("Mine", new SlabtributeQuery("COLOR", false, "Red"))));
				// A second set with an existing name is refused and the first is kept, as the Red
				// entry below shows.
				Assert.False(filters.AddFilterSet(Set("Mine", new SlabtributeQuery("COLOR", false, "Blue"))));
				Assert.True(filters.AddFilterSet(Set(SavedFilters.strLastFilter, new SlabtributeQuery("COLOR", false, "Green"))));
				// Adding the last filter again replaces it instead of adding a second entry,
				// leaving White then Red.
				Assert.True(filters.AddFilterSet(Set(SavedFilters.strLastFilter, new SlabtributeQuery("COLOR", false, "White"))));
				Assert.Equal(new[] { "COLOR: White", "COLOR: Red" }, filters.FilterList.Select(f => f.Queries.Single().ToString()));
			}
		}

		[Fact]
		public void UserData_ValuesStringsAndStreams_EncodedAndPlain_PerUser()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			// The same helper and password are used for writing and, in the second context, for
			// reading, so encoded values decode.
			var helper = new FileHelper { Password = "pw" };
			using (var db = new SlabsmithDBDataContext(connection))
			{
				// Without a user name, storage acts for the connecting user; with one, for that
				// user.
				var mine = new UserDataStorage(db, helper);
				var carols = new UserDataStorage(db, helper, "carol");
				Assert.True(mine.SetUserDataString(UserDataID.DataDirectoryLocation, "/srv/slabs"));
				// The last argument true stores the value encoded with the helper's password.
				Assert.True(mine.SetUserDataString(UserDataID.DataDirectoryPassword, "s3cret", true));
				Assert.True(mine.SetUserDataStream("Picture", new MemoryStream(new byte[] { 1, 2, 3 }), true));
				Assert.True(carols.SetUserDataValue("Sizes", new List<double> { 1.5, 2 }, false, true));
				Assert.True(carols.SetUserDataStream("Picture", new MemoryStream(new byte[] { 9 })));
			}
			using (var db = new SlabsmithDBDataContext(connection))
			{
				var mine = new UserDataStorage(db, helper);
				// This storage has no helper; it reads only the other user's plain stream.
				var carols = new UserDataStorage(db, null, "carol");
				Assert.Equal("/srv/slabs", mine.GetUserDataString(UserDataID.DataDirectoryLocation));
				Assert.Equal("s3cret", mine.GetUserDataString(UserDataID.DataDirectoryPassword, true));
				// Reading the encoded value without decoding gives back something other than the
				// plain text.
				Assert.NotEqual("s3cret", mine.GetUserDataString(UserDataID.DataDirectoryPassword));
				Assert.Equal(new byte[] { 1, 2, 3 }, mine.GetUserDataStream("Picture", true).ToArray());
				Assert.Equal(new byte[] { 9 }, carols.GetUserDataStream("Picture").ToArray());
				Assert.True(carols.GetUserDataValue("Sizes", out List<double> sizes));
				Assert.Equal(new[] { 1.5, 2 }, sizes);
				// Values are per user: the other user's list is not found here, and the out value
				// is set to null.
				Assert.False(mine.GetUserDataValue("Sizes", out sizes));
				Assert.Null(sizes);
				Assert.Null(carols.GetUserDataString(UserDataID.DataDirectoryLocation));
				// Another password reads no secret: its decoding fails, or now and then (padding that
				// happens to fit) gives other bytes.
				string other;
				try { other = new UserDataStorage(db, new FileHelper { Password = "other" }).GetUserDataString(UserDataID.DataDirectoryPassword, true); }
				catch (CryptographicException) { other = null; }
				Assert.NotEqual("s3cret", other);
			}
		}

		[Fact]
		public void UserData_UncommittedChangesWaitForACommit()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new SlabsmithDBDataContext(connection))
			{
				// Storage built without a helper, used here for plain values only.
				var storage = new UserDataStorage(db);
				Assert.True(storage.SetUserDataValue("Sizes", new List<double> { 1 }));
				// With the last two arguments false the change stays pending in the context until
				// a commit.
				Assert.True(storage.SetUserDataString("Name", "first", false, false));
				Assert.True(storage.SetUserDataString("Name", "second", false, false));
				// The same storage reads its own pending value back.
				Assert.Equal("second", storage.GetUserDataString("Name"));
				// A separate context sees nothing until the first one submits.
				using (var other = new SlabsmithDBDataContext(connection))
					Assert.Null(new UserDataStorage(other).GetUserDataString("Name"));
				// SubmitChanges on the context commits every change still pending in it.
				db.SubmitChanges();
			}
			using (var db = new SlabsmithDBDataContext(connection))
			{
				Assert.Equal("second", new UserDataStorage(db).GetUserDataString("Name"));
				// Setting the same name twice yields one row, not two.
				Assert.Equal(1, db.UserDatas.Count(d => d.Name == "Name"));
			}
		}
	}
}

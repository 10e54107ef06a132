/*
 * Checks the definition set that slabs read their slabtributes through. Built-in definitions are
 * merged with the rows a database adds, then looked up by name or listed by kind, read-only state
 * or custom flag. AddDefinition writes a definition row before the set is built, so the set picks
 * it up on construction. The static helpers are checked too: mapping old names to current ones,
 * storing a definition's choices (which needs a current database) and copying custom definitions
 * between two databases.
 */
using System;
using System.Linq;
using ServiceContracts;
using SlabLib;
using SlabLib.Slabtributes;
using Slabtribute = SlabLib.Slabtributes.Slabtribute;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Slabtribute definitions: the built-in ones merged with a database's, against the stand-in.
	/// </summary>
	[Collection("Current database")]
	public class SlabtributeDefinitionTests
	{
		[Fact]
		public void DefinitionSet_MergesTheDatabaseIntoTheDefaults_AndListsByKind()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			// CUST_PART is added as a plain definition and GRAIN as a custom one.
			SlabBrowserViewTests.AddDefinition(connection, "CUST_PART", false);
			SlabBrowserViewTests.AddDefinition(connection, "GRAIN", true);
			var definitions = new SlabtributeDefinitionSet(new GallevanDBDataContext(connection));

			// The indexer and GetSlabtributeDef return the same object, and an unknown name gives
			// null.
			Assert.Same(definitions["COLOR"], definitions.GetSlabtributeDef("COLOR"));
			Assert.Equal(Slabtribute.FieldTypes.Choice, definitions["COLOR"].FieldType);
			Assert.Equal(Slabtribute.FieldTypes.Numeric, definitions.Width.FieldType);
			Assert.NotNull(definitions.station);
			Assert.Null(definitions["NO_SUCH_FIELD"]);
			// CUST_PART cannot be found under the name it was added with; the set holds a single
			// CUSTOMER_PART instead.
			Assert.Null(definitions["CUST_PART"]);
			Assert.Single(definitions.SlabtributeDefinitions, d => d.Name == "CUSTOMER_PART");

			// OIM_NAME is listed only when the first argument is true. A Numeric filter returns
			// only numeric definitions, and the NoReadOnly list leaves out PRINT_ID even with that
			// argument true.
			Assert.DoesNotContain(definitions.GetSlabtributeList(false, Slabtribute.FieldTypes.All), d => d.Name == "OIM_NAME");
			Assert.Contains(definitions.GetSlabtributeList(true, Slabtribute.FieldTypes.All), d => d.Name == "OIM_NAME");
			Assert.All(definitions.GetSlabtributeList(false, Slabtribute.FieldTypes.Numeric), d => Assert.Equal(Slabtribute.FieldTypes.Numeric, d.FieldType));
			Assert.DoesNotContain(definitions.GetSlabtributeListNoReadOnly(true, Slabtribute.FieldTypes.All), d => d.Name == "PRINT_ID");
			// Only GRAIN, added as custom, appears in the custom list.
			Assert.Equal(new[] { "GRAIN" }, definitions.GetCustomSlabtributeList(Slabtribute.FieldTypes.All).Select(d => d.Name));

			// BuildSlabtributeList gives one value per definition, each of the class that matches
			// its field type.
			var values = definitions.BuildSlabtributeList();
			Assert.Equal(definitions.SlabtributeDefinitions.Count, values.Count);
			Assert.IsType<SlabtributeNumeric>(values.Single(v => v.Name == "PRODUCT_WIDTH"));
			Assert.IsType<SlabtributeBoolean>(values.Single(v => v.Name == "COAT_BAKING"));
		}

		[Fact]
		public void UpgradeSlabtributeName_FollowsTheRenamesInOrder()
		{
			// Old names map to current ones, a name with no rename comes back unchanged, and null
			// throws.
			Assert.Equal("CUSTOMER_PENDING_ORDER_LINE", SlabtributeDefinitionSet.UpgradeSlabtributeName("ORDER_LINE"));
			Assert.Equal("CUSTOMER_PURCHASE_ORDER", SlabtributeDefinitionSet.UpgradeSlabtributeName("CUSTOMER_ORDER"));
			Assert.Equal("PRODUCT_WIDTH", SlabtributeDefinitionSet.UpgradeSlabtributeName("WIDTH"));
			Assert.Equal("GRAIN", SlabtributeDefinitionSet.UpgradeSlabtributeName("GRAIN"));
			Assert.Throws<ArgumentNullException>(() => SlabtributeDefinitionSet.UpgradeSlabtributeName(null));
		}

		[Fact]
		public void UpdateSlabtributeChoices_StoresTheChoicesInTheCurrentDatabase()
		{
			string connection = DatabaseTests.CreateDatabase(out string data);
			DatabaseTests.AsCurrentDatabase(connection, data, () =>
			{
				var definitions = new SlabtributeDefinitionSet(new GallevanDBDataContext(connection));
				// The new choice goes into the in-memory definition; UpdateSlabtributeChoices
				// writes it to the current database, and a fresh set reads it back with its
				// tooltip.
				definitions["COLOR"].Choices.Add(new SlabtributeChoice("Red", "Deep red", "R"));
				Assert.True(definitions.UpdateSlabtributeChoices(definitions["COLOR"]));

				SlabtributeChoice stored = Assert.Single(new SlabtributeDefinitionSet(new GallevanDBDataContext(connection))["COLOR"].Choices);
				Assert.Equal("Red", stored.Choice);
				Assert.Equal("Deep red", stored.ToolTip);

				// A second update stores both choices in order, without a second Red.
				definitions["COLOR"].Choices.Add(new SlabtributeChoice("Blue", "Sky blue", "B"));
				Assert.True(definitions.UpdateSlabtributeChoices(definitions["COLOR"]));
				Assert.Equal(new[] { "Red Deep red", "Blue Sky blue" }, new SlabtributeDefinitionSet(new GallevanDBDataContext(connection))["COLOR"].Choices.Select(c => c.Choice + " " + c.ToolTip));
			});
		}

		[Fact]
		public void CopyCustomSlabtributeDefs_CopiesOnlyIntoADatabaseWithoutCustomDefinitions()
		{
			string from = DatabaseTests.CreateDatabase(out _);
			string to = DatabaseTests.CreateDatabase(out _);
			SlabBrowserViewTests.AddDefinition(from, "GRAIN", true);

			// The first copy succeeds and marks GRAIN custom in the target. A second copy returns
			// false because the target now has a custom definition, and a null target throws.
			Assert.True(SlabtributeDefinitionSet.CopyCustomSlabtributeDefs(from, to));
			using (var db = new GallevanDBDataContext(to))
				Assert.True(db.SlabtributeDefinitions.Single(d => d.Name == "GRAIN").Custom);
			Assert.False(SlabtributeDefinitionSet.CopyCustomSlabtributeDefs(from, to));
			Assert.Throws<ArgumentNullException>(() => SlabtributeDefinitionSet.CopyCustomSlabtributeDefs(from, null));
		}
	}
}

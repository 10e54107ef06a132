/*
 * Checks SlabtributeQueryControlManager, which builds one filter control per definition and turns
 * their contents into SlabtributeQuery objects. The tests either set queries into the controls or
 * type into them, then read back GetQuery and the queries passed to OnSlabtributeChanged as text.
 * The manager keeps the filter order and the enabled set between calls. SetQueryOrder and
 * SetEnabledQueries change them, Clear empties only the filters, and Reset enables every filter
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GarviZo;
using PririRen;
using SlabLib;
using SlabLib.Slabtributes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The filter builder (one filter control per slabtribute definition), under Xvfb.
	/// </summary>
	public class SlabtributeFilterBuilderTests
	{
		/// <summary>
		/// An L-type definition not among SlabtributeNames, so that the L filter control is
		/// covered.
		/// </summary>
		static readonly SlabtributeDef Remnant = new SlabtributeDef("REMNANT", Slabtribute.FieldTypes.L);
		/// <summary>
		/// A property, so each use gets a new list.
		/// </summary>
		static List<SlabtributeDef> Defs => new List<SlabtributeDef> { SlabtributeNames.Color, SlabtributeNames.Width, SlabtributeNames.OimName, SlabtributeNames.CoatBaking, SlabtributeNames.InspectionDate, Remnant };

		/// <summary>
		/// Definitions and queries are compared as text: their names and ToString results.
		/// </summary>
		static string[] Names(IEnumerable<SlabtributeDef> defs) => defs.Select(d => d.Name).ToArray();
		static string[] Texts(IEnumerable<SlabtributeQuery> queries) => queries.Select(q => q.ToString()).ToArray();

		[Fact]
		public void FilterBuilder_GivesBackTheFiltersSet_InTheOrderAndSelectionSet()
		{
			// Built with true, the manager leaves OIM_NAME out of the enabled filters; built with
			// false below, it includes it.
			var manager = new SlabtributeQueryControlManager(Defs, true);
			var changes = new List<string[]>();
			manager.OnSlabtributeChanged += queries => changes.Add(Texts(queries));
			Assert.Equal(new[] { "COLOR", "PRODUCT_WIDTH", "COAT_BAKING", "INSPECTION_DATE", "REMNANT" }, Names(manager.GetEnabledQueries()));
			Assert.Empty(manager.GetQuery());

			var set = new List<SlabtributeQuery>
			{
				new SlabtributeQuery("COLOR", false, "Red"),
				new SlabtributeQuery("PRODUCT_WIDTH", false, new SlabtributeQuery.NumericRange(1000, 2000)),
				new SlabtributeQuery("COLOR", false, "Blue"),
				new SlabtributeQuery("COAT_BAKING", false, true, true),
				new SlabtributeQuery("INSPECTION_DATE", false, new SlabtributeQuery.DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 2, 1))),
				new SlabtributeQuery("REMNANT", false, new BasicL2D(new BasicPoint(), 10, 20, 3, 4, 0)),
				new SlabtributeQuery("OIM_NAME", false, "x"),
				new SlabtributeQuery("PRODUCT_WIDTH", false, "12"),
			};
			// The two COLOR queries merge into one "Red or Blue". Queries the manager cannot take
			// come back in bad: OIM_NAME is not enabled, and "12" is text given to the numeric
			// PRODUCT_WIDTH.
			manager.SetQueries(set, out List<SlabtributeQuery> bad);
			Assert.Equal(new[] { "OIM_NAME: x", "PRODUCT_WIDTH: 12" }, Texts(bad));
			string[] expected = { "COLOR: Red or Blue", "PRODUCT_WIDTH: 1000 - 2000", "COAT_BAKING: True", "INSPECTION_DATE: 01/01/2024 - 02/01/2024", "REMNANT: L 10 x 20 (3, 4)" };
			Assert.Equal(expected, Texts(manager.GetQuery()));
			// Setting all the queries raises OnSlabtributeChanged only once.
			Assert.Equal(expected, changes.Single());
			Assert.Equal("PRODUCT_WIDTH: 1000 - 2000", manager.GetQuery("PRODUCT_WIDTH").ToString());

			// The first list moves to the front in its own order and the second list is disabled.
			// The rest keep their earlier order, and the change event reports the reordered
			// queries.
			manager.SetQueryOrder(new List<SlabtributeDef> { SlabtributeNames.Width, SlabtributeNames.Color }, new List<SlabtributeDef> { SlabtributeNames.CoatBaking });
			Assert.Equal(new[] { "PRODUCT_WIDTH", "COLOR", "INSPECTION_DATE", "REMNANT" }, Names(manager.GetEnabledQueries()));
			Assert.Equal(new[] { "PRODUCT_WIDTH: 1000 - 2000", "COLOR: Red or Blue", "INSPECTION_DATE: 01/01/2024 - 02/01/2024", "REMNANT: L 10 x 20 (3, 4)" }, changes.Last());

			// Only the listed definitions stay enabled, and only their queries remain.
			manager.SetEnabledQueries(new List<SlabtributeDef> { SlabtributeNames.Color, SlabtributeNames.CoatBaking });
			Assert.Equal(new[] { "COLOR", "COAT_BAKING" }, Names(manager.GetEnabledQueries()));
			Assert.Equal(new[] { "COLOR: Red or Blue", "COAT_BAKING: True" }, Texts(manager.GetQuery()));

			// Clear empties the filters and keeps the enabled set. Reset enables all of them again
			// with PRODUCT_WIDTH and COLOR still first, and the last change reports no queries.
			manager.Clear();
			Assert.Empty(manager.GetQuery());
			Assert.Equal(new[] { "COLOR", "COAT_BAKING" }, Names(manager.GetEnabledQueries()));
			manager.Reset();
			Assert.Equal(new[] { "PRODUCT_WIDTH", "COLOR", "COAT_BAKING", "INSPECTION_DATE", "REMNANT" }, Names(manager.GetEnabledQueries()));
			Assert.Empty(changes.Last());
		}

		[Fact]
		public void FilterBuilder_TurnsWhatTheUserEntersIntoQueries()
		{
			var manager = new SlabtributeQueryControlManager(Defs, false);
			Assert.Contains("OIM_NAME", Names(manager.GetEnabledQueries()));
			var changes = new List<string[]>();
			manager.OnSlabtributeChanged += queries => changes.Add(Texts(queries));
			var controls = manager.Controls[0].Controls.OfType<SlabtributeQueryControl>().ToDictionary(c => c.Definition.Name);
			// The overall width leaves room for the widest label plus the control size
			// PRODUCT_WIDTH requests.
			Assert.True(manager.OverallWidth >= controls["PRODUCT_WIDTH"].BestControlSizeRequested + manager.MaxLabelWidth);

			// A lower bound alone gives a range open to Infinity, and each edit raises a change.
			controls["PRODUCT_WIDTH"].Controls.OfType<TextBox>().First().Text = "2500";
			Assert.Equal(new[] { "PRODUCT_WIDTH: 2500 - Infinity" }, changes.Last());
			controls["COAT_BAKING"].Controls.OfType<CheckBox>().Single().CheckState = CheckState.Unchecked;
			// Four comma-separated numbers make an L, and the COLOR text is taken as typed.
			controls["REMNANT"].Controls.OfType<TextBox>().Single().Text = "10,20,3,4";
			controls["COLOR"].Controls.OfType<ComboBox>().Single().Text = "gr";
			Assert.Equal(new[] { "COLOR: gr", "PRODUCT_WIDTH: 2500 - Infinity", "COAT_BAKING: False", "REMNANT: L 10 x 20 (3, 4)" }, changes.Last());
			// Two numbers are not enough for an L, so the REMNANT filter drops out of the queries.
			controls["REMNANT"].Controls.OfType<TextBox>().Single().Text = "10,20";
			Assert.DoesNotContain(changes.Last(), q => q.StartsWith("REMNANT"));
		}
	}
}

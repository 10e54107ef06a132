using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SlabLib;
using SlabLib.Slabtributes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Slab import (slabs saved to a folder into the database) and its dialog, under Xvfb.
	/// </summary>
	public class SlabImportTests
	{
		[Fact]
		public void SlabImportForm_ListsTheUnknownDefinitions_AndOkLeavesTheCheckedOnes()
		{
			var defs = new List<SlabtributeDef> { new SlabtributeDef("GRAIN", Slabtribute.FieldTypes.Text32), new SlabtributeDef("HUE", Slabtribute.FieldTypes.Numeric), new SlabtributeDef("VEIN", Slabtribute.FieldTypes.Choice) };
			var kept = defs.ToList();
			using (var form = new SlabImportForm(kept))
			{
				form.Show();
				var list = (CheckedListBox)form.Controls["checkedListBox1"];
				Assert.Equal(new[] { "GRAIN", "HUE", "VEIN" }, list.Items.Cast<SlabtributeDef>().Select(d => d.Name));
				Assert.Equal(3, list.CheckedItems.Count);
				list.SetItemChecked(1, false);
				((Button)form.Controls["buttonOK"]).PerformClick();
				Assert.Equal(DialogResult.OK, form.DialogResult);
			}
			Assert.Equal(new[] { defs[0], defs[2] }, kept);
		}
	}
}

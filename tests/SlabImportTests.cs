/*
 * Exercises importing saved slab files into a fresh database, and two dialogs. One dialog picks
 * which unknown slabtribute definitions to bring in; the other makes photo-less quick slabs of a
 * length and width. Each database test builds its own database with DatabaseTests.CreateDatabase
 * and works through one data context, so the imports, restores and loads in a test all see the
 * same rows. SaveSlab writes the files an import reads, and the tests then check the slabs
 * reported, the alerts raised and what a DatabaseSlab restores. The quick slab tests make a source
 * first, then slabs that point back to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElveMex;
using GallevanDBDataContext = ServiceContracts.GallevanDBDataContext;
using SlabLib;
using SlabLib.Slabtributes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Slab import (slabs saved to a folder into the database) and its dialog, under Xvfb.
	/// </summary>
	[Collection("Current database")]
	public class SlabImportTests
	{
		/// <summary>
		/// A slab from the test photo saved as a slab file in the folder, with a colour and, if
		/// named, a custom slabtribute that no database defines, valued "fine".
		/// </summary>
		static SlabFile SaveSlab(string folder, string color, string custom = null)
		{
			// The file is named after the colour, so each call in one folder writes a distinct
			// file.
			var slab = new SlabFile(Path.Combine(folder, color + SlabLib.Slab.Extension));
			slab.UniqueID = Guid.NewGuid();
			var photo = DatabaseSlabTests.Photo();
			// The red channel is the name's length times 40, so each slab has a different image:
			// "Red" gives 120, "Blue" 160, "Green" 200.
			photo.SetPixel(50, 30, Color.FromArgb(color.Length * 40, 0, 0));
			DatabaseSlabTests.Trace(slab, photo);
			// COLOR is defined in every new database; the custom name set next (GRAIN or VEIN) is
			// not, so the import has to deal with a definition the database lacks.
			slab.SetSlabtributeAsText("COLOR", color, true, false);
			if (custom != null)
				slab.SetSlabtributeAsText(custom, "fine", true, true);
			// Save must succeed, since the import reads the slab back from the file on disk.
			Assert.True(slab.Save());
			return slab;
		}

		[Fact]
		public void ImportSlabsToDB_FromAFolder_StoresSlabsThatRestoreEqual_AndReportsThoseAlreadyThere()
		{
			string folder = ProgramRunner.NewFolder();
			SlabFile blue = SaveSlab(folder, "Blue", "GRAIN"), red = SaveSlab(folder, "Red");
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				// AutoImportMissingSlabtributes lets the import create the GRAIN definition the
				// new database lacks; the restored slab reads GRAIN back as "fine" only because of
				// it.
				var import = new SlabImport(null, new Security(), db, folder) { AutoImportMissingSlabtributes = true };
				Assert.True(import.ImportSlabsToDB());
				// Both files in the folder are stored and listed in ImportedSlabs, Blue before
				// Red.
				Assert.Equal(new[] { blue.UniqueID, red.UniqueID }, import.ImportedSlabs.Select(s => s.UniqueID));

				// A separate DatabaseSlab with a fresh definition set reads what the import wrote,
				// rather than the object the import held.
				var restored = new DatabaseSlab(db, "SlabView", blue.UniqueID, new SlabtributeDefinitionSet(db), true);
				Assert.True(restored.Restore());
				Assert.Equal("Blue", restored.GetSlabtributeAsText("COLOR"));
				Assert.Equal("fine", restored.GetSlabtributeAsText("GRAIN"));
				// The stored slab must restore equal in width (to six decimals), first trace
				// contour and a sample pixel of the trimmed image, and must still pass
				// IsAuthentic.
				Assert.Equal(blue.Width.value, restored.Width.value, 6);
				Assert.Equal(blue.GetBitmapTrace()[0], restored.GetBitmapTrace()[0]);
				Assert.Equal(blue.TrimmedBitmap.GetPixelAsColor(60, 30), restored.TrimmedBitmap.GetPixelAsColor(60, 30));
				Assert.True(restored.IsAuthentic());

				// Importing blue's file again: the slab is already stored, so ImportSlabsToDB
				// returns false, imports nothing and leaves one alert made of the title and the
				// reason.
				var again = new SlabImport(null, new Security(), db, new List<string> { blue.StorageID });
				Assert.False(again.ImportSlabsToDB());
				Assert.Empty(again.ImportedSlabs);
				Assert.Equal(new[] { blue.Title + ": already in the database" }, again.ImportAlerts);
			}
		}
		[Fact]
		public void ImportSlabsToDB_FromFilesAndImageInfos_IgnoresUnknownSlabtributes_AndStopsAtTheLimit()
		{
			string folder = ProgramRunner.NewFolder();
			SlabFile blue = SaveSlab(folder, "Blue", "VEIN"), red = SaveSlab(folder, "Red"), green = SaveSlab(folder, "Green");
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				// IgnoreMissingSlabtributes drops VEIN with an alert instead of defining it, so
				// afterwards the definition set still has no VEIN while COLOR is stored.
				var files = new SlabImport(null, new Security(), db, new List<string> { blue.StorageID, red.StorageID, green.StorageID }) { IgnoreMissingSlabtributes = true };
				// The limit of 2 stops the import after blue and red, which keeps green out of the
				// database for the import below.
				Assert.True(files.ImportSlabsToDB(false, 2));
				Assert.Equal(new[] { blue.UniqueID, red.UniqueID }, files.ImportedSlabs.Select(s => s.UniqueID));
				Assert.Equal(new[] { "VEIN: slabtribute not imported" }, files.ImportAlerts);
				Assert.Null(new SlabtributeDefinitionSet(db).GetSlabtributeDef("VEIN"));
				Assert.Equal("Blue", new DatabaseSlab(db, "SlabView", blue.UniqueID, new SlabtributeDefinitionSet(db), true).GetSlabtributeAsText("COLOR"));

				// Changing COLOR on the in-memory slab after it was saved makes it fail the
				// authenticity check, so the import from IImageInfo objects refuses it with a "not
				// authentic" alert.
				green.SetSlabtributeAsText("COLOR", "Teal", false);
				var infos = new SlabImport(null, new Security(), db, new List<RenveNex.MultiImageView.IImageInfo> { green });
				Assert.False(infos.ImportSlabsToDB());
				Assert.Equal(new[] { green.Title + ": not authentic" }, infos.ImportAlerts);
				// With the check skipped, the same object is imported carrying the changed value.
				infos.SkipAuthenticationCheck = true;
				Assert.True(infos.ImportSlabsToDB());
				Assert.Equal("Teal", Assert.Single(infos.ImportedSlabs).GetSlabtributeAsText("COLOR"));
			}
		}

		[Fact]
		public void SlabImportForm_ListsTheUnknownDefinitions_AndOkLeavesTheCheckedOnes()
		{
			// Three definitions of different field types, none of them in any database here.
			var defs = new List<SlabtributeDef> { new SlabtributeDef("GRAIN", Slabtribute.FieldTypes.Text32), new SlabtributeDef("HUE", Slabtribute.FieldTypes.Numeric), new SlabtributeDef("VEIN", Slabtribute.FieldTypes.Choice) };
			// The form edits the list it is given in place; defs keeps the original three to
			// compare against.
			var kept = defs.ToList();
			using (var form = new SlabImportForm(kept))
			{
				form.Show();
				var list = (CheckedListBox)form.Controls["checkedListBox1"];
				// Every definition is listed by name and starts checked.
				Assert.Equal(new[] { "GRAIN", "HUE", "VEIN" }, list.Items.Cast<SlabtributeDef>().Select(d => d.Name));
				Assert.Equal(3, list.CheckedItems.Count);
				// Unchecking HUE and pressing OK leaves only the checked ones, GRAIN and VEIN, in
				// their original order.
				list.SetItemChecked(1, false);
				((Button)form.Controls["buttonOK"]).PerformClick();
				Assert.Equal(DialogResult.OK, form.DialogResult);
			}
			Assert.Equal(new[] { defs[0], defs[2] }, kept);
		}
	}
}

namespace Tests
{
	/// <summary>
	/// Quick slabs: photo-less slabs of a length and width, kept in dbo.QuickSlabs and the quick
	/// slabs folder.
	/// </summary>
	[Collection("Current database")]
	public class QuickSlabTests
	{
		[Fact]
		public void QuickSlab_FromASourceOfALengthAndWidth_LoadsBackWithTheSourceImage()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				var definitions = new SlabtributeDefinitionSet(db);
				// A 3000 x 1500 mm source gets a 200 x 400 image. 3000 mm over 400 pixels and 1500
				// mm over 200 pixels are both 7.5 mm a pixel, and 3 m x 1.5 m gives the area of
				// 4.5, so Area and Length are in metres.
				TemplateSlab source = TemplateSlab.CreateQuickSlabSource(db, definitions, null, new GarviZo.Unit.Millimeter(3000), new GarviZo.Unit.Millimeter(1500));
				Assert.Equal(new Size(200, 400), new Size(source.TrimmedBitmap.Width, source.TrimmedBitmap.Height));
				Assert.Equal(7.5, (double)source.PixelSize, 6);
				Assert.Equal(4.5, source.Area.value, 6);

				// The quick slab gets its own id, and its source row keeps the 2900 x 1400 it was
				// given in millimetres.
				TemplateSlab quick = TemplateSlab.CreateQuickSlab(db, source.UniqueID, definitions, new GarviZo.Unit.Millimeter(2900), new GarviZo.Unit.Millimeter(1400));
				Assert.NotEqual(source.UniqueID, quick.UniqueID);
				Assert.Equal(new[] { 2900.0, 1400 }, new[] { quick.DB.Source.FullLength, quick.DB.Source.FullWidth });

				// Loading by id gives back the link to the source, the Quick slab type, the size
				// in metres (2.9 x 1.4) and an image still 400 pixels high, like the source's.
				TemplateSlab loaded = TemplateSlab.LoadQuickSlab(db, quick.UniqueID, definitions);
				Assert.Equal(quick.UniqueID, loaded.UniqueID);
				Assert.Equal(source.UniqueID, loaded.DB.Slab.SlabSource);
				Assert.Equal((int)TemplateSlab.QuickSlabTypes.Quick, loaded.DB.Slab.SlabType);
				Assert.Equal(2.9, loaded.Length.value, 6);
				Assert.Equal(1.4, loaded.Width.value, 6);
				Assert.Equal(400, loaded.TrimmedBitmap.Height);

				// The source also loads on its own by id, with its 3 m length, 200-pixel width and
				// the same trace.
				TemplateSlab loadedSource = TemplateSlab.LoadQuickSlabSource(db, source.UniqueID);
				Assert.Equal(source.UniqueID, loadedSource.UniqueID);
				Assert.Equal(3, loadedSource.Length.value, 6);
				Assert.Equal(200, loadedSource.TrimmedBitmap.Width);
				Assert.Equal(source.GetBitmapTrace()[0], loadedSource.GetBitmapTrace()[0]);
			}
		}

		/// <summary>
		/// Focus, select all, then paste, so the text replaces whatever the box held and goes
		/// through the box's paste handling as user input would.
		/// </summary>
		internal static void Type(RenveNex.TextBoxUnits box, string text)
		{
			box.Focus();
			box.SelectAll();
			box.Paste(text);
		}

		[Fact]
		public void QuickSlabForm_GivesTheSlabsOfTheSizeChoiceAndQuantity_AndRefusesAnEmptyQuantity()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				Guid source;
				using (var form = new QuickSlabForm(db, true))
				{
					form.Show();
					Application.DoEvents();
					// The TextBoxUnits controls are taken in control order: the first receives the
					// length and the second the width.
					List<RenveNex.TextBoxUnits> size = RenderingLayerTests.AllControls(form).OfType<RenveNex.TextBoxUnits>().ToList();
					var quantity = LabelTests.Find<ComboBox>(form, "comboBox2");
					var ok = LabelTests.Find<Button>(form, "buttonOK");
					// "3000" has no unit and reads back as 3.0 m, so a plain number is taken as
					// millimetres; "1.5 m" gives its unit and reads back as 1.5.
					Type(size[0], "3000");
					Type(size[1], "1.5 m");
					// With an empty quantity, OK gives no slabs and does not close the form with
					// OK.
					quantity.Text = "";
					ok.PerformClick();
					Assert.Empty(form.Slabs);
					Assert.NotEqual(DialogResult.OK, form.DialogResult);

					// A quantity of 3 gives three slabs of the one size, all sharing a single
					// source.
					quantity.Text = "3";
					ok.PerformClick();
					Assert.Equal(DialogResult.OK, form.DialogResult);
					Assert.Equal(3, form.Slabs.Count);
					Assert.All(form.Slabs, s => Assert.Equal(new[] { 3.0, 1.5 }, new[] { s.Length.value, s.Width.value }));
					source = form.Slabs[0].DB.Slab.SlabSource;
					Assert.All(form.Slabs, s => Assert.Equal(source, s.DB.Slab.SlabSource));
				}
				// Opened with false, the form lists "New size" followed by the sizes already made;
				// picking the 3000 x 1500 mm entry reuses the source made above.
				using (var form = new QuickSlabForm(db, false))
				{
					form.Show();
					Application.DoEvents();
					var choice = LabelTests.Find<ComboBox>(form, "comboBox1");
					Assert.Equal(new[] { "New size", "3000 x 1500 mm" }, choice.Items.Cast<string>());
					choice.SelectedIndex = 1;
					LabelTests.Find<Button>(form, "buttonOK").PerformClick();
					TemplateSlab slab = Assert.Single(form.Slabs);
					Assert.Equal(source, slab.DB.Slab.SlabSource);
					// Loaded back from the database, the slab still has the source's 3 m length.
					Assert.Equal(3.0, TemplateSlab.LoadQuickSlab(db, slab.UniqueID, new SlabtributeDefinitionSet(db)).Length.value, 6);
				}
			}
		}
	}
}

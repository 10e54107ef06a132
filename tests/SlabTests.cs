/*
 * Checks the slab model against a fresh database per test: tracing a calibrated photo, converting
 * usable areas between millimetres and pixels, and authenticity after changes made behind the
 * slab's back. It also covers reading and writing slabtributes by name, the database slab
 * directory and the upgrade of stored slabs. Slabs come from DatabaseSlabTests.NewSlab and are
 * often traced with DatabaseSlabTests.Trace before they are saved. Where a test reloads, it
 * restores a DatabaseSlab through a new data context, so the check sees only what reached the
 * database. The upgrade runs under DatabaseTests.AsCurrentDatabase, because UpgradeSlabsTo21 is
 * given no connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using GarviZo;
using GarviZo.Unit;
using Imaging;
using PririRen;
using ServiceContracts;
using SlabLib;
using SlabLib.Imaging.Calibration;
using ValtaVel;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The slab model: calibrated photos, usable areas, authenticity, slabtributes by name.
	/// </summary>
	[Collection("Current database")]
	public class SlabTests
	{
		[Fact]
		public void SetBitmapAndTrace_WithADotGridCalibration_TracesTheSlabInMillimetres()
		{
			Imaging.Calibration calibration = CalibrationTests.Calibrate(CalibrationTests.DotGrid());
			var data = new CalibrationData2(calibration, new Millimeter(20), Color.White);
			var photo = new EditableBitmap(260, 260);
			// A white photo with one 80 x 40 pixel rectangle at (90, 90), the only shape to trace.
			photo.WithGraphics(g => { g.Clear(Color.White); g.FillRectangle(Brushes.SlateGray, 90, 90, 80, 40); });
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), Guid.NewGuid());
				// The progress callback is ignored; the calibration data is what turns pixels into
				// sizes.
				slab.SetBitmapAndTrace(photo, data, (message, max, current) => { });
				// 80 x 40 pixels of a grid 40 pixels to 20 mm: about 40 x 20 mm at 1 mm a pixel.
				Assert.Equal(1, (double)slab.PixelSize, 6);
				// Width and Length are in metres: 0.038 and 0.020, to two decimals, match the
				// roughly 40 x 20 mm above, and Area is their product.
				Assert.Equal(0.038, slab.Width.value, 2);
				Assert.Equal(0.020, slab.Length.value, 2);
				Assert.Equal(slab.Width.value * slab.Length.value, slab.Area.value, 4);
				// The slab keeps the very calibration object it was given.
				Assert.Same(data, slab.Calibration);
			}
		}

		[Fact]
		public void UsableAreas_FromCentreLegsAndRotation_InMillimetresAndPixels()
		{
			// Centre (20, -30), legs A 40, B 10 and C 30, and a rotation given as π/4 that reads
			// back as 45 degrees.
			var area = new UsableAreas.MeasuredArea(new BasicPoint(20, -30), 40.0, 10.0, 30.0, 0.01, new Degree(System.Math.PI / 4));
			Assert.Equal(1 / 25.4, area.D, 6);
			Assert.Equal(45, area.Rotation.angle, 6);
			// Multiplying by a 2:1 ratio doubles the centre and the legs: (20, -30) becomes (40,
			// -60), and 40, 10, 30 become 80, 20, 60.
			UsableAreas.MeasuredArea doubled = area * new Ratio(2, 1);
			Assert.Equal(new[] { 40.0, -60, 80, 20, 60 }, new double[] { doubled.Center.X, doubled.Center.Y, doubled.A, doubled.B, doubled.C });
			// The cast to BasicL2D keeps the millimetre values and gives the rotation in degrees.
			BasicL2D mm = (BasicL2D)area;
			Assert.Equal(new[] { 20.0, -30, 40, 10, 30, 45 }, new[] { mm.Center.X, mm.Center.Y, mm.A, mm.B, mm.C, mm.Rotation });
			// At 2 mm a pixel and a height of 80, the centre (20, -30) becomes (10, 65). X is 20 /
			// 2, and Y is 80 + (-30 / 2), so Y is flipped against the height; the legs halve to
			// 20, 5 and 15.
			BasicL2D px = area.GetBasicL2DInPixels(new MillimetersPerPixel(new Millimeter(2), 1), 80);
			Assert.Equal(new[] { 10.0, 65, 20, 5, 15 }, new[] { px.Center.X, px.Center.Y, px.A, px.B, px.C });

			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), Guid.NewGuid());
				DatabaseSlabTests.Trace(slab);
				// Areas set in pixels are stored in millimetres. The first returns as (20, -30)
				// with legs 40, 10, 30, which shows this traced slab converts at that same scale
				// and height.
				slab.SetUsableAreasInPixels(new List<BasicL2D> { px, new BasicL2D(new BasicPoint(60, 40), 30, 10, 20, 10, 0) });
				Assert.Equal(2, slab.UsableArea.Count);
				Assert.Equal(new[] { 20.0, -30, 40, 10, 30 }, new double[] { slab.UsableArea[0].Center.X, slab.UsableArea[0].Center.Y, slab.UsableArea[0].A, slab.UsableArea[0].B, slab.UsableArea[0].C });
				List<BasicL2D> back = slab.GetUsableAreasInPixels();
				Assert.Equal(new[] { 10.0, 65, 60, 40 }, new[] { back[0].Center.X, back[0].Center.Y, back[1].Center.X, back[1].Center.Y });
				// At 2 mm a pixel, the second area's 30-pixel A leg is 60 mm, so the A legs total
				// 40 + 60 = 100.
				double total = 0;
				foreach (UsableAreas.MeasuredArea each in slab.UsableArea)
					total += each.A;
				Assert.Equal(100, total, 6);
			}
		}

		[Fact]
		public void Authenticity_HoldsForAnUntouchedSlab_AndFailsAfterAChangeBehindItsBack()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			Guid id = Guid.NewGuid();
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), id);
				// A new, unsaved slab is not authentic.
				Assert.False(slab.IsAuthentic());
				DatabaseSlabTests.Trace(slab);
				slab.SetSlabtributeAsText(SlabLib.Slab.SlabtributeStoragePath, "slabs", false);
				slab.SetSlabtributeAsText("COLOR", "Blue", false);
				// Traced and given a storage path and a colour, the slab saves and then counts as
				// authentic.
				Assert.True(slab.Save(false, null));
				Assert.True(slab.IsAuthentic());
			}
			// Each call opens a new data context and restores the slab, so every check reads the
			// database as it stands at that point.
			Func<DatabaseSlab> load = () =>
			{
				var db = new GallevanDBDataContext(connection);
				var slab = new DatabaseSlab(db, "SlabView", id, new SlabtributeDefinitionSet(db), true);
				slab.Restore();
				return slab;
			};
			Assert.True(load().IsAuthentic());

			// Changing COLOR in SQL, outside the slab, breaks only the slabtribute check; the
			// images still pass.
			DatabaseTests.Execute(connection, "UPDATE dbo.Slabtributes SET COLOR = 'Green'");
			DatabaseSlab changed = load();
			Assert.False(changed.IsSlabtributesAuthentic());
			Assert.True(changed.IsImagesAuthentic());

			// A slabtribute set through the slab is authenticated again when it is saved.
			changed.SetSlabtributeAsText("COLOR", "Red", false);
			// Saving with true after the change makes the reloaded slab authentic again.
			Assert.True(changed.Save(true, null));
			Assert.True(load().IsAuthentic());

			// Copying one image column over another breaks the image check while the slabtributes
			// still pass. Either failure alone makes IsAuthentic false.
			DatabaseTests.Execute(connection, "UPDATE dbo.Slabtributes SET ImgPreview = ImgAuxMarkup");
			changed = load();
			Assert.True(changed.IsSlabtributesAuthentic());
			Assert.False(changed.IsImagesAuthentic());
			Assert.False(changed.IsAuthentic());
		}
	
		[Fact]
		public void Slabtributes_ByName_AsTextNumberBooleanAndDate()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				var definitions = new SlabtributeDefinitionSet(db);
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, definitions, Guid.NewGuid());
				// PRODUCT_WIDTH is numeric: a double reads back as the text "1200.5", and the text
				// "3.25" reads back as a double.
				Assert.True(slab.SetSlabtributeAsDouble("PRODUCT_WIDTH", 1200.5, false));
				Assert.Equal("1200.5", slab.GetSlabtributeAsText("PRODUCT_WIDTH"));
				Assert.True(slab.SetSlabtributeAsText("PRODUCT_WIDTH", "3.25", false));
				Assert.Equal(3.25, slab.GetSlabtributeAsDouble("PRODUCT_WIDTH"));
				Assert.True(slab.SetSlabtributeAsBoolean("COAT_BAKING", true, false));
				Assert.True(slab.GetSlabtributeAsBoolean("COAT_BAKING"));

				// GRAIN has no definition here. Called with these flags, the set returns false and
				// nothing is stored; called with true alone, the value is stored and marked
				// Custom.
				Assert.False(slab.SetSlabtributeAsText("GRAIN", "fine", false, true));
				Assert.Null(slab.GetSlabtributeAsText("GRAIN"));
				Assert.True(slab.SetSlabtributeAsText("GRAIN", "fine", true));
				Assert.True(slab.FindSlabtribute("GRAIN", false).Custom);
				var when = new DateTime(2024, 3, 9, 17, 5, 30, DateTimeKind.Utc);
				// Dates are written as month/day/year with a 24-hour time and a "gmt" suffix, and
				// read back as the same UTC DateTime.
				Assert.True(slab.SetSlabtributeAsDate("CUT_ON", when, true));
				Assert.Equal("03/09/2024 17:05:30 gmt", slab.GetSlabtributeAsText("CUT_ON"));
				Assert.Equal(when, slab.GetSlabtributeAsDate("CUT_ON"));
				// Reading a text value as a date or a number gives the default DateTime and 0.
				Assert.Equal(new DateTime(), slab.GetSlabtributeAsDate("GRAIN"));
				Assert.Equal(0, slab.GetSlabtributeAsDouble("GRAIN"));

				Assert.Equal("fine", slab.SlabtributesDictionary["GRAIN"]);
				Assert.Contains(slab.SlabtributeList, s => s.Name == "COLOR");
				// SetSlabtributeList sets COLOR and QUARRY and keeps GRAIN, which the dictionary
				// does not name.
				slab.SetSlabtributeList(definitions, new Dictionary<string, object> { { "COLOR", "Grey" }, { "QUARRY", "North" } });
				Assert.Equal("Grey", slab.GetSlabtributeAsText("COLOR"));
				Assert.Equal("North", slab.GetSlabtributeAsText("QUARRY"));
				Assert.Equal("fine", slab.GetSlabtributeAsText("GRAIN"));
				Assert.True(slab.Valid());
			}
		}

		/// <summary>
		/// A new, unsaved slab with a colour and a width, for the directory to save.
		/// </summary>
		static DatabaseSlab Stored(SlabsmithDBDataContext db, SlabtributeDefinitionSet definitions, string color, double width)
		{
			DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, definitions, Guid.NewGuid());
			slab.SetSlabtributeAsText("COLOR", color, false);
			slab.SetSlabtributeAsDouble("PRODUCT_WIDTH", width, false);
			return slab;
		}

		[Fact]
		public void DBSlabDirectory_SavesFindsFiltersCountsAndDeletes_RaisingItsEvents()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				var definitions = new SlabtributeDefinitionSet(db);
				ISlabDirectory directory = new DBSlabDirectory(db, definitions);
				// Events are recorded in order, so the last assertion shows which call raises
				// which event.
				var events = new List<string>();
				directory.Added += (d, s) => events.Add("added " + s.GetSlabtributeAsText("COLOR"));
				directory.Changed += (d, s) => events.Add("changed " + s.GetSlabtributeAsText("COLOR"));
				directory.Removed += (d, id) => events.Add("removed");
				directory.DirectoryInitialize += d => events.Add("loaded " + d.Slabs.Count);

				Assert.True(directory.SaveSlab(Stored(db, definitions, "Blue", 3000), false));
				Assert.True(directory.SaveSlab(Stored(db, definitions, "Red", 1000), false));
				DatabaseSlab blue2 = Stored(db, definitions, "Blue", 2000);
				Assert.True(directory.SaveSlab(blue2, false));
				blue2.SetSlabtributeAsText("COLOR", "Navy Blue", false);
				// Saving a slab the directory already holds raises Changed, not Added: four saves
				// leave three slabs.
				Assert.True(directory.SaveSlab(blue2, false));
				Assert.Equal(3, directory.GetSlabCount());

				// ClearSlabList raises nothing. LoadSlabs raises DirectoryInitialize with the
				// three stored slabs, and blue2 comes back with its new colour.
				directory.ClearSlabList();
				directory.LoadSlabs();
				Assert.Equal("Navy Blue", directory.FindSlab(blue2.UniqueID).GetSlabtributeAsText("COLOR"));
				Assert.Null(directory.FindSlab(Guid.NewGuid()));

				// The text "blue" matches "Blue" and "Navy Blue" whatever the case; sorted by
				// PRODUCT_WIDTH ascending, they give 2000 then 3000.
				var blue = new List<SlabtributeQuery> { new SlabtributeQuery("COLOR", false, "blue") };
				Assert.Equal(new[] { 2000.0, 3000 }, directory.GetFilteredSlabs(blue, "PRODUCT_WIDTH", true).Select(s => s.GetSlabtributeAsDouble("PRODUCT_WIDTH")));
				// With no query every slab is returned, here sorted by COLOR descending.
				Assert.Equal(new[] { "Red", "Navy Blue", "Blue" }, directory.GetFilteredSlabs(null, "COLOR", false).Select(s => s.GetSlabtributeAsText("COLOR")));
				// The range 1500–5000 leaves out Red at 1000.
				var wide = new List<SlabtributeQuery> { new SlabtributeQuery("PRODUCT_WIDTH", false, new SlabtributeQuery.NumericRange(1500, 5000)) };
				Assert.Equal(new[] { "Navy Blue", "Blue" }, directory.GetFilteredSlabs(wide, "PRODUCT_WIDTH", true).Select(s => s.GetSlabtributeAsText("COLOR")));
				// The total is 3000 + 1000 + 2000 = 6000. The blue ones add to 5000 and average
				// 2500, and a query that matches nothing averages 0.
				Assert.Equal(6000, directory.GetTotal("PRODUCT_WIDTH"));
				Assert.Equal(5000, directory.GetTotal("PRODUCT_WIDTH", blue));
				Assert.Equal(2500, directory.GetAverage("PRODUCT_WIDTH", blue));
				Assert.Equal(0, directory.GetAverage("PRODUCT_WIDTH", new List<SlabtributeQuery> { new SlabtributeQuery("COLOR", false, "green") }));
				// There are three distinct colours; under the blue query, each of its two colours
				// counts once.
				Assert.Equal(3, directory.GetDistinctCounts("COLOR").Count);
				Assert.Equal(new Dictionary<string, int> { { "Blue", 1 }, { "Navy Blue", 1 } }, directory.GetDistinctCounts("COLOR", blue));

				// Deleting lowers the count, raises Removed, and leaves the slab out of any
				// layout.
				Assert.True(directory.DeleteSlab(blue2.UniqueID));
				Assert.Equal(2, directory.GetSlabCount());
				Assert.False(directory.GetSlabInLayout(blue2.UniqueID));
				Assert.False(directory.ReadOnly());
				Assert.Equal(new[] { "added Blue", "added Red", "added Blue", "changed Navy Blue", "loaded 3", "removed" }, events);
			}
		}

		[Fact]
		public void UpgradeSlabsTo21_ConvertsPixelMeasuresOnce()
		{
			string connection = DatabaseTests.CreateDatabase(out string data);
			Guid id = Guid.NewGuid();
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), id);
				DatabaseSlabTests.Trace(slab);
				// A trace with a corner at (120, -80), a width set under WIDTH (the name
				// UpgradeSlabtributeName maps to PRODUCT_WIDTH) and an angle of 10.
				slab.Trace = new List<List<BasicPoint>> { new List<BasicPoint> { new BasicPoint(0, 0), new BasicPoint(120, 0), new BasicPoint(120, -80) } };
				slab.SetSlabtributeAsDouble("WIDTH", 120, true);
				slab.SetSlabtributeAsDouble("STD_ANGLE_H", 10, false);
				slab.SetSlabtributeAsText(SlabLib.Slab.SlabtributeStoragePath, "slabs", false);
				Assert.True(slab.Save(false, null), "save");
			}
			DatabaseTests.AsCurrentDatabase(connection, data, () =>
			{
				// The second run must leave the already upgraded slab as it is, so every value is
				// doubled once only.
				Assert.True(UpgradeSlab.UpgradeSlabsTo21(true, 7), "first");
				Assert.True(UpgradeSlab.UpgradeSlabsTo21(true, 7), "second");
			});
			using (var db = new GallevanDBDataContext(connection))
			{
				var slab = new DatabaseSlab(db, "SlabView", id, new SlabtributeDefinitionSet(db), true);
				Assert.True(slab.Restore(), "restore");
				// After the upgrade the slab has format 2.1, a width of 240 from 120 and an angle
				// of 20 from 10. The trace corner moves from (120, -80) to (240, -160), the brand
				// is the 7 passed in, and the slab is still authentic.
				Assert.Equal("2.1", slab.GetSlabtributeAsText(UpgradeSlab.FormatVersion));
				Assert.Equal(240, slab.GetSlabtributeAsDouble("PRODUCT_WIDTH"));
				Assert.Equal(20, slab.GetSlabtributeAsDouble("STD_ANGLE_H"));
				Assert.Equal(new BasicPoint(240, -160).X, slab.Trace[0][2].X);
				Assert.Equal(-160, slab.Trace[0][2].Y);
				Assert.Equal(7, slab.GetSlabtributeAsDouble(UpgradeSlab.Brand));
				Assert.True(slab.IsAuthentic());
			}
		}
	}
}

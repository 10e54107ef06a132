/*
 * Builds slabs from a made-up photo, traces them with a fixed outline and stores them through
 * DatabaseSlab in a freshly created database. Photo, Outline and Trace give every test the same
 * 120 by 80 pixel slab at 2 mm a pixel, so sizes, areas and trace points can be checked as exact
 * numbers. The tests save slabs, reopen them through a new data context, update them and delete
 * them. They also check times stored by a process run in another time zone, and what saving
 * refuses. NewSlab and Photo are public and static so that the child process can call them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using GarviZo;
using GarviZo.Unit;
using Imaging;
using ServiceContracts;
using SlabLib;
using SlabLib.Imaging.Calibration;
using ValtaVel;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Slabs from photos, stored in a database of the SQL Server stand-in.
	/// </summary>
	public class DatabaseSlabTests
	{
		/// <summary>
		/// A white photo with a grey, speckled slab from (40, 20) to (159, 99).
		/// </summary>
		public static EditableBitmap Photo()
		{
			// The red channel varies with x and y between 100 and 149, so the slab is not flat
			// grey and single pixels can be matched after trimming.
			var photo = new EditableBitmap(200, 120);
			photo.WithGraphics(g => g.Clear(Color.White));
			for (int y = 20; y < 100; y++)
				for (int x = 40; x < 160; x++)
					photo.SetPixel(x, y, Color.FromArgb(100 + (x * 7 + y * 3) % 50, 110, 120));
			return photo;
		}

		/// <summary>
		/// The four corners are the first and last pixels of the slab's columns and rows, both ends
		/// included.
		/// </summary>
		public static readonly List<List<Point>> Outline = new List<List<Point>> { new List<Point> { new Point(40, 20), new Point(159, 20), new Point(159, 99), new Point(40, 99) } };

		/// <summary>
		/// Gives the slab the photo (by default the one above) on white at 2 mm a pixel, traced by
		/// the outline.
		/// </summary>
		internal static void Trace(SlabLib.Slab slab, EditableBitmap photo = null)
		{
			// Each pixel is 2 mm square. The 120 × 80 pixel slab is therefore 240 × 160 mm by
			// pixel count and 238 × 158 mm between the outline's corners.
			slab.SetBitmapAndTrace(photo ?? Photo(), Color.White, new MillimetersPerPixel(new Millimeter(2), 1), Outline, new PointF(40, 100));
		}

		public static DatabaseSlab NewSlab(SlabsmithDBDataContext db, SlabtributeDefinitionSet definitions, Guid id)
		{
			// Passing true creates the slab. The same call with false on an id that is not stored
			// gives a read error instead.
			return new DatabaseSlab(db, "SlabView", id, definitions, null, true);
		}

		[Fact]
		public void SetBitmapAndTrace_WithBackgroundAndPixelSize_GivesBitmapsTraceAndMeasures()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = NewSlab(db, new SlabtributeDefinitionSet(db), Guid.NewGuid());
				Assert.False(slab.MarkupAvailable);
				Trace(slab);

				Assert.True(slab.MarkupAvailable);
				// Trimming cuts the photo to the outline's box, 120 by 80 from (40, 20), and the
				// pixels inside are fully opaque.
				Assert.Equal(new Size(120, 80), new Size(slab.TrimmedBitmap.Width, slab.TrimmedBitmap.Height));
				Assert.Equal(new Point(40, 20), new Point(slab.TrimmedMinx, slab.TrimmedMiny));
				Assert.Equal(255, slab.TrimmedBitmap.GetPixelAsColor(60, 40).A);
				Assert.Equal(120, slab.PartialRes.Width);
				Assert.Equal(slab.TrimmedBitmap.GetPixelAsColor(60, 40), slab.MarkupBitmap.GetPixelAsColor(60, 40));
				Assert.Equal(256, slab.Thumbnail.Width);
				// Area counts all 120 × 80 pixels at 4 mm² each, 0.0384 m². Width and length span
				// the corner points: 119 × 2 = 238 mm and 79 × 2 = 158 mm, given in metres.
				Assert.Equal(120 * 80 * 4 / 1e6, slab.Area.value, 6);
				Assert.Equal(0.238, slab.Width.value, 6);
				Assert.Equal(0.158, slab.Length.value, 6);
				// The width slabtribute holds the same 238, in millimetres.
				Assert.Equal(238, slab.GetSlabtributeAsDouble("PRODUCT_WIDTH"), 6);
				// Trace points are relative to the trimmed box, so the corner (159, 99) becomes
				// (119, 79).
				Assert.Equal(new Point(119, 79), slab.GetBitmapTrace()[0][2]);
				Assert.Equal(0, slab.Origin.X, 6);
			}
		}
	
		[Fact]
		public void Save_StoresImagesTraceAreasAndSlabtributes_ThatANewSlabRestores()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			Guid id = Guid.NewGuid();
			using (var db = new GallevanDBDataContext(connection))
			{
				var definitions = new SlabtributeDefinitionSet(db);
				// Opening an unstored id without creating it gives a read error and adds no row.
				Assert.Equal(AcknowledgementStatus.SlabtributesReadError, new DatabaseSlab(db, "SlabView", id, definitions, null, false).Acknowledgement);
				Assert.Equal(0, DatabaseTests.Count(connection, "SELECT COUNT(*) FROM dbo.Slabs"));

				DatabaseSlab slab = NewSlab(db, definitions, id);
				Assert.Equal(AcknowledgementStatus.Created, slab.Acknowledgement);
				Trace(slab);
				// A usable area rotated a quarter turn, given in radians, which reads back as 90
				// degrees.
				slab.UsableArea.Add(new UsableAreas.MeasuredArea(new BasicPoint(100, -80), 50.0, 20.0, 40.0, 10.0, new Degree(System.Math.PI / 2)));
				slab.SetSlabtributeAsText("COLOR", "Blue", false);
				slab.SetSlabtributeAsText("LOT NUMBER", "A-17", true);
				// A storage path slabtribute must be set before Save stores anything.
				slab.SetSlabtributeAsText(SlabLib.Slab.SlabtributeStoragePath, "slabs", false);
				Assert.True(slab.Save(false, null));
			}
			using (var db = new GallevanDBDataContext(connection))
			{
				// The slab is opened again in a new data context, and Restore must bring back its
				// images, trace, areas and slabtributes.
				DatabaseSlab slab = new DatabaseSlab(db, "SlabView", id, new SlabtributeDefinitionSet(db), true);
				Assert.True(slab.Restore(), "restore");
				Assert.Equal(id, slab.UniqueID);
				Assert.Equal(1, slab.ID);
				Assert.Equal("Blue", slab.GetSlabtributeAsText("COLOR"));
				Assert.Equal("A-17", slab.GetSlabtributeAsText("LOT NUMBER"));
				Assert.Equal(0.238, slab.Width.value, 6);
				Assert.Equal(2, (double)slab.PixelSize, 6);
				Assert.Equal(new Size(120, 80), new Size(slab.TrimmedBitmap.Width, slab.TrimmedBitmap.Height));
				// Photo pixel (100, 50) is trimmed pixel (60, 30) once the offset of 40 and 20 is
				// removed.
				Assert.Equal(Photo().GetPixelAsColor(100, 50), slab.TrimmedBitmap.GetPixelAsColor(60, 30));
				Assert.Equal(120, slab.MarkupBitmap.Width);
				Assert.Equal(256, slab.Thumbnail.Width);
				Assert.Equal(new Point(119, 79), slab.GetBitmapTrace()[0][2]);
				UsableAreas.MeasuredArea area = Assert.Single(slab.UsableArea);
				Assert.Equal(new[] { 100.0, -80, 50, 20, 40, 10, 90 }, new double[] { area.Center.X, area.Center.Y, area.A, area.B, area.C, area.D, area.Rotation.angle });
				Assert.True(slab.IsAuthentic());

				slab.SetSlabtributeAsText("COLOR", "Red", false);
				// Save(true) updates the stored slabtributes, and a fresh slab on the same id
				// reads Red.
				Assert.True(slab.Save(true, null));
				Assert.Equal("Red", new DatabaseSlab(db, "SlabView", id, new SlabtributeDefinitionSet(db), true).GetSlabtributeAsText("COLOR"));

				// SelfDestruct removes both the slab row and its slabtribute rows.
				Assert.True(slab.SelfDestruct());
				Assert.Equal(0, DatabaseTests.Count(connection, "SELECT COUNT(*) FROM dbo.Slabs"));
				Assert.Equal(0, DatabaseTests.Count(connection, "SELECT COUNT(*) FROM dbo.Slabtributes"));
			}
		}

		[Fact]
		public void Save_OnAMachineEastOfUtc_StoresTheFileTimeAndAccessTimeInUtc()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			Guid id = Guid.NewGuid();
			string file = Path.Combine(ProgramRunner.NewFolder(), "slab");
			File.WriteAllText(file, "");
			var modified = new DateTime(2024, 3, 9, 17, 5, 30, DateTimeKind.Utc);
			File.SetLastWriteTimeUtc(file, modified);
			// A separate csharp process runs with TZ set to a zone ahead of UTC. It builds, traces
			// and saves the same slab, with the file as its storage path, and prints whether the
			// save succeeded.
			var run = ProgramRunner.Run(new Dictionary<string, string> { ["TZ"] = "Asia/Tokyo" }, "", "csharp", "-r:" + typeof(DatabaseSlab).Assembly.Location,
				"-r:" + typeof(DatabaseSlabTests).Assembly.Location, "-r:System.Data", "-r:System.Data.Linq", "-r:System.Drawing", "-e",
				"var db = new ServiceContracts.GallevanDBDataContext(\"" + connection + "\"); var slab = Tests.DatabaseSlabTests.NewSlab(db, new SlabLib.SlabtributeDefinitionSet(db), new System.Guid(\"" + id + "\"));"
				+ "slab.SetBitmapAndTrace(Tests.DatabaseSlabTests.Photo(), System.Drawing.Color.White, new ValtaVel.MillimetersPerPixel(new GarviZo.Unit.Millimeter(2), 1), Tests.DatabaseSlabTests.Outline, new System.Drawing.PointF(40, 100));"
				+ "bool stored = slab.SetSlabtributeAsText(SlabLib.Slab.SlabtributeStoragePath, \"" + file + "\", false) && slab.Save(false, null); print(stored);");
			// The child's output becomes the failure message when the run does not succeed.
			Assert.True(run.ExitCode == 0 && run.Output.Trim() == "True", run.Output);
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = new DatabaseSlab(db, "SlabView", id, new SlabtributeDefinitionSet(db), true);
				// Read back in round-trip form, the stored modification time must equal the UTC
				// time set on the file. The last-access time must fall within the five minutes
				// before now, in UTC.
				Assert.Equal(modified, DateTime.Parse(slab.GetSlabtributeAsText(SlabLib.Slab.ResFileModified), null, System.Globalization.DateTimeStyles.RoundtripKind));
				Assert.InRange(DateTime.Parse(slab.GetSlabtributeAsText(SlabLib.Slab.ResLastAccessed), null, System.Globalization.DateTimeStyles.RoundtripKind), DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow);
			}
		}
	
		[Fact]
		public void StoredSlabs_AreNumberedInTurn_AndRefuseWhatTheyCannotDo()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				var definitions = new SlabtributeDefinitionSet(db);
				DatabaseSlab first = NewSlab(db, definitions, Guid.NewGuid()), second = NewSlab(db, definitions, Guid.NewGuid());
				// New slabs get IDs 1 and 2 in creation order. They compare equal only by
				// identity, so the first slab opened again equals the first.
				Assert.Equal(new[] { 1, 2 }, new[] { first.ID, second.ID });
				Assert.NotEqual(first, second);
				Assert.Equal(first, new DatabaseSlab(db, "SlabView", first.UniqueID, definitions, true));

				// Nothing is stored without a storage path.
				first.SetSlabtributeAsText("COLOR", "Blue", false);
				// Without a storage path Save returns false and writes no slabtribute.
				Assert.False(first.Save(true, null));
				Assert.Null(new DatabaseSlab(db, "SlabView", first.UniqueID, definitions, true).GetSlabtributeAsText("COLOR"));

				// A database slab made from a slab takes its identity and slabtributes.
				var copy = new DatabaseSlab(db, definitions, first);
				Assert.Equal((first.UniqueID, 1, "Blue"), (copy.UniqueID, copy.ID, copy.GetSlabtributeAsText("COLOR")));

				// A full save without a picture fails and leaves the slab not stored.
				first.SetSlabtributeAsText(SlabLib.Slab.SlabtributeStoragePath, "slabs", false);
				Assert.False(first.Save(false, null));
				Assert.Equal(SlabStorageState.None, first.SlabtributeStorageState);

				// A view of another owner takes new slabs only where an owner lets it.
				var refused = Assert.Throws<SlabLibException>(() => new DatabaseSlab(db, "_Remnants", Guid.NewGuid(), definitions, null, true));
				Assert.Equal(SlabLibException.SlabException.InsufficientPermission, refused.Code);
				// Cloning is refused with NotImplemented.
				Assert.Equal(SlabLibException.SlabException.NotImplemented, Assert.Throws<SlabLibException>(() => first.Clone(Guid.NewGuid())).Code);
			}
		}
	}
}

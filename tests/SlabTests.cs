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
	public class SlabTests
	{
		[Fact]
		public void SetBitmapAndTrace_WithADotGridCalibration_TracesTheSlabInMillimetres()
		{
			Imaging.Calibration calibration = CalibrationTests.Calibrate(CalibrationTests.DotGrid());
			var data = new CalibrationData2(calibration, new Millimeter(20), Color.White);
			var photo = new EditableBitmap(260, 260);
			photo.WithGraphics(g => { g.Clear(Color.White); g.FillRectangle(Brushes.SlateGray, 90, 90, 80, 40); });
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), Guid.NewGuid());
				slab.SetBitmapAndTrace(photo, data, (message, max, current) => { });
				// 80 x 40 pixels of a grid 40 pixels to 20 mm: about 40 x 20 mm at 1 mm a pixel.
				Assert.Equal(1, (double)slab.PixelSize, 6);
				Assert.Equal(0.038, slab.Width.value, 2);
				Assert.Equal(0.020, slab.Length.value, 2);
				Assert.Equal(slab.Width.value * slab.Length.value, slab.Area.value, 4);
				Assert.Same(data, slab.Calibration);
			}
		}

		[Fact]
		public void UsableAreas_FromCentreLegsAndRotation_InMillimetresAndPixels()
		{
			var area = new UsableAreas.MeasuredArea(new BasicPoint(20, -30), 40.0, 10.0, 30.0, 0.01, new Degree(System.Math.PI / 4));
			Assert.Equal(1 / 25.4, area.D, 6);
			Assert.Equal(45, area.Rotation.angle, 6);
			UsableAreas.MeasuredArea doubled = area * new Ratio(2, 1);
			Assert.Equal(new[] { 40.0, -60, 80, 20, 60 }, new double[] { doubled.Center.X, doubled.Center.Y, doubled.A, doubled.B, doubled.C });
			BasicL2D mm = (BasicL2D)area;
			Assert.Equal(new[] { 20.0, -30, 40, 10, 30, 45 }, new[] { mm.Center.X, mm.Center.Y, mm.A, mm.B, mm.C, mm.Rotation });
			BasicL2D px = area.GetBasicL2DInPixels(new MillimetersPerPixel(new Millimeter(2), 1), 80);
			Assert.Equal(new[] { 10.0, 65, 20, 5, 15 }, new[] { px.Center.X, px.Center.Y, px.A, px.B, px.C });

			string connection = DatabaseTests.CreateDatabase(out _);
			using (var db = new GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), Guid.NewGuid());
				slab.SetBitmapAndTrace(DatabaseSlabTests.Photo(), Color.White, new MillimetersPerPixel(new Millimeter(2), 1), DatabaseSlabTests.Outline, new PointF(40, 100));
				slab.SetUsableAreasInPixels(new List<BasicL2D> { px, new BasicL2D(new BasicPoint(60, 40), 30, 10, 20, 10, 0) });
				Assert.Equal(2, slab.UsableArea.Count);
				Assert.Equal(new[] { 20.0, -30, 40, 10, 30 }, new double[] { slab.UsableArea[0].Center.X, slab.UsableArea[0].Center.Y, slab.UsableArea[0].A, slab.UsableArea[0].B, slab.UsableArea[0].C });
				List<BasicL2D> back = slab.GetUsableAreasInPixels();
				Assert.Equal(new[] { 10.0, 65, 60, 40 }, new[] { back[0].Center.X, back[0].Center.Y, back[1].Center.X, back[1].Center.Y });
				double total = 0;
				foreach (UsableAreas.MeasuredArea each in slab.UsableArea)
					total += each.A;
				Assert.Equal(100, total, 6);
			}
		}

		static void Execute(string connection, string sql)
		{
			using (var c = new SqlConnection(connection))
			using (var command = new SqlCommand(sql, c))
			{
				c.Open();
				command.ExecuteNonQuery();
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
				Assert.False(slab.IsAuthentic());
				slab.SetBitmapAndTrace(DatabaseSlabTests.Photo(), Color.White, new MillimetersPerPixel(new Millimeter(2), 1), DatabaseSlabTests.Outline, new PointF(40, 100));
				slab.SetSlabtributeAsText(SlabLib.Slab.SlabtributeStoragePath, "slabs", false);
				slab.SetSlabtributeAsText("COLOR", "Blue", false);
				Assert.True(slab.Save(false, null));
				Assert.True(slab.IsAuthentic());
			}
			Func<DatabaseSlab> load = () =>
			{
				var db = new GallevanDBDataContext(connection);
				var slab = new DatabaseSlab(db, "SlabView", id, new SlabtributeDefinitionSet(db), true);
				slab.Restore();
				return slab;
			};
			Assert.True(load().IsAuthentic());

			Execute(connection, "UPDATE dbo.Slabtributes SET COLOR = 'Green'");
			DatabaseSlab changed = load();
			Assert.False(changed.IsSlabtributesAuthentic());
			Assert.True(changed.IsImagesAuthentic());

			// A slabtribute set through the slab is authenticated again when it is saved.
			changed.SetSlabtributeAsText("COLOR", "Red", false);
			Assert.True(changed.Save(true, null));
			Assert.True(load().IsAuthentic());

			Execute(connection, "UPDATE dbo.Slabtributes SET ImgPreview = ImgAuxMarkup");
			changed = load();
			Assert.True(changed.IsSlabtributesAuthentic());
			Assert.False(changed.IsImagesAuthentic());
			Assert.False(changed.IsAuthentic());
		}
	}
}

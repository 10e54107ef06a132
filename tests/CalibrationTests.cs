/*
 * Draws a synthetic card of dots, calibrates a Calibration against it and checks where the dots
 * land in the calibrated image. The dots are found by a flood-fill blob finder in the test itself.
 * The other tests cover Grid's exposure status, lens and grid distortion correction, and lighting
 * correction on small images whose expected shape can be traced by hand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FenreLor;
using GarviZo.Unit;
using Imaging;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Camera calibration against a dot grid, lens and grid distortion, lighting correction.
	/// </summary>
	public class CalibrationTests
	{
		/// <summary>
		/// A white card with a 5 x 5 grid of black dots 40 pixels apart, its columns spreading
		/// towards the bottom (a slight perspective); the dots at the places skipped are left out.
		/// </summary>
		internal static EditableBitmap DotGrid(params Point[] skipped)
		{
			var card = new EditableBitmap(260, 260);
			card.WithGraphics(g =>
			{
				g.Clear(Color.White);
				for (int row = 0; row < 5; row++)
					for (int column = 0; column < 5; column++)
						if (!skipped.Contains(new Point(column, row)))
						{
							// Worked example: row 0 puts columns at x = 50, 90, 130, 170 and 210.
							// Row 4 widens the spacing by 1.08 to 43.2, giving x from 43.6 to
							// 216.4, while rows run from y = 50 to 210.
							float x = 130 + (column - 2) * 40 * (1 + 0.02f * row), y = 50 + row * 40;
							g.FillEllipse(Brushes.Black, x - 7, y - 7, 14, 14);
						}
			});
			return card;
		}

		internal static Calibration Calibrate(EditableBitmap card, bool ignoreExposureErrors = false)
		{
			// The progress callbacks do nothing, and ThresholdOverride is set to 100 so that dot
			// detection does not depend on an automatic threshold.
			var calibration = new Calibration(new Millimeter(20), (message, max, current) => { }, (done, total) => { }) { ThresholdOverride = 100 };
			// The four corners at 10 and 250 enclose every dot. Calibrate asserts that
			// DoCalibration returns true, so every caller relies on that even for a card with dots
			// missing.
			Assert.True(calibration.DoCalibration(new Point(10, 10), new Point(250, 10), new Point(10, 250), new Point(250, 250), card, ignoreExposureErrors));
			return calibration;
		}

		/// <summary>
		/// The centres of the dark blobs of an image.
		/// </summary>
		static List<PointF> Blobs(EditableBitmap image)
		{
			// The seen array stops a pixel from being counted in two blobs or queued twice.
			var seen = new bool[image.Width, image.Height];
			var centers = new List<PointF>();
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
				{
					// A pixel counts as dark when its green channel is below 128.
					if (seen[x, y] || image.GetPixelAsColor(x, y).G >= 128)
						continue;
					var queue = new Queue<Point>(new[] { new Point(x, y) });
					seen[x, y] = true;
					float sx = 0, sy = 0;
					int n = 0;
					while (queue.Count > 0)
					{
						Point p = queue.Dequeue();
						sx += p.X; sy += p.Y; n++;
						// Neighbours are the four direct ones, so blobs that touch only at a
						// corner stay separate.
						foreach (var q in new[] { new Point(p.X + 1, p.Y), new Point(p.X - 1, p.Y), new Point(p.X, p.Y + 1), new Point(p.X, p.Y - 1) })
							if (q.X >= 0 && q.Y >= 0 && q.X < image.Width && q.Y < image.Height && !seen[q.X, q.Y] && image.GetPixelAsColor(q.X, q.Y).G < 128)
							{
								seen[q.X, q.Y] = true;
								queue.Enqueue(q);
							}
					}
					// Blobs of four pixels or fewer are dropped as specks, and the centre is the
					// mean of the pixel coordinates.
					if (n > 4)
						centers.Add(new PointF(sx / n, sy / n));
				}
			return centers;
		}

		[Fact]
		public void DoCalibration_PutsTheDotsOnARegularGridAtThePitch()
		{
			Calibration calibration = Calibrate(DotGrid());

			Assert.Equal(calibration.GridErrors.NoErrors, calibration.GridErrors.PointErrors.Errors);
			Assert.Equal(25, calibration.GetDotCenters().Count);
			List<PointF> dots = Blobs(calibration.CalibratedImage);
			Assert.Equal(25, dots.Count);
			// The outer dots lie on the image's edges, half cut off, so their centres move inwards;
			// positions are taken from an inner dot.
			EditableBitmap image = calibration.CalibratedImage;
			// The inner reference is the dot nearest (20,20) by the sum of its x and y distances,
			// and dots in the calibrated image are expected 20 pixels apart.
			PointF inner = dots.OrderBy(d => Math.Abs(d.X - 20) + Math.Abs(d.Y - 20)).First();
			var columns = new HashSet<double>();
			foreach (PointF dot in dots)
			{
				double column = (dot.X - inner.X) / 20, row = (dot.Y - inner.Y) / 20;
				// The tolerance is 0.1 of a pitch inside the image and 0.2 within 5 pixels of an
				// edge, where the cut-off dots shift.
				double tolerance = dot.X > 5 && dot.Y > 5 && dot.X < image.Width - 5 && dot.Y < image.Height - 5 ? 0.1 : 0.2;
				Assert.True(Math.Abs(column - Math.Round(column)) < tolerance && Math.Abs(row - Math.Round(row)) < tolerance, dot.ToString());
				columns.Add(Math.Round(column));
			}
			// Counted from the reference dot, the five columns run from -1 to 3, so the reference
			// is the second column.
			Assert.Equal(new double[] { -1, 0, 1, 2, 3 }, columns.OrderBy(c => c));

			calibration.GetWhites(out int high, out int low, out int normal);
			Assert.Equal(new[] { 157, 125, 140 }, new[] { high, low, normal });
			Assert.Equal(140, calibration.GetNormalUncompensatedWhite());

			// Calibrating again with exposure errors ignored still finds all 25 dots without grid
			// errors.
			calibration = Calibrate(DotGrid(), true);
			Assert.Equal(calibration.GridErrors.NoErrors, calibration.GridErrors.PointErrors.Errors);
			Assert.Equal(25, calibration.GetDotCenters().Count);
		}

		[Fact]
		public void DoCalibration_ReportsMissingDotsInTheGridStatus()
		{
			Calibration calibration = Calibrate(DotGrid(new Point(2, 2), new Point(3, 1)));
			Assert.NotEqual(calibration.GridErrors.NoErrors, calibration.GridErrors.PointErrors.Errors);

			// Every dot is skipped here, so the card is blank. DoCalibration must still return
			// true, but the grid status reports errors.
			calibration = Calibrate(DotGrid(Enumerable.Range(0, 25).Select(i => new Point(i % 5, i / 5)).ToArray()));
			Assert.NotEqual(calibration.GridErrors.NoErrors, calibration.GridErrors.PointErrors.Errors);
		}

		[Fact]
		public void GetExposureStatus_RunsFromDarkToBright()
		{
			// Deltas from 0 down to -99 map in order from VeryBright to VeryDark, and the out
			// value is not used.
			var statuses = new[] { 0, -25, -50, -75, -99 }.Select(delta => Grid.GetExposureStatus(delta, out double t)).ToArray();
			Assert.Equal(new[] { Grid.ExposureStatus.VeryBright, Grid.ExposureStatus.ModeratelyBright, Grid.ExposureStatus.GoodExposure, Grid.ExposureStatus.ModeratelyDark, Grid.ExposureStatus.VeryDark }, statuses);
		}

		[Fact]
		public void LensAndGridCorrection_StraightenADistortedLine()
		{
			// A diagonal drawn where the radial distortion (b = 1, c = 0.2) puts it.
			var bent = new EditableBitmap(101, 101);
			bent.WithGraphics(g => g.Clear(Color.White));
			for (int t = 0; t < 101; t++)
			{
				// For t = 0, d is -1 and the offset is -1 + 0.2 = -0.8, which puts the pixel at
				// (10,10).
				double d = t / 101.0 * 2 - 1, offset = d + 0.2 * d * d;
				bent.SetPixel((int)(50 + 49 * offset), (int)(50 + 49 * offset), Color.Black);
			}
			// After correction, every pixel (t,t) on the image's main diagonal must be dark.
			Bitmap straight = new LensCorrect(bent).CorrectRadialDistortion(0, 1, 0.2);
			Assert.All(Enumerable.Range(0, 101), t => Assert.True(straight.GetPixel(t, t).G < 128, t.ToString()));
			// Columns pushed past the left edge stay on their row.
			double[] rows = Enumerable.Range(0, 20).Select(i => i < 10 ? 0.0 : 1.0).ToArray();
			// In the 20 values, the first 10 are 0 and the last 10 are 1. After correction, the
			// first half still sums to 0 and the second to 10.
			LensCorrect.CorrectXRadialDistortion(2, 10, 2, ref rows);
			Assert.Equal((0.0, 10.0), (rows.Take(10).Sum(), rows.Skip(10).Sum()));

			// A slanted edge of a parallelogram comes back as the straight left edge.
			var slanted = new EditableBitmap(120, 100);
			// The 3-pixel line has x = 15 + (y + 10) / 4, giving x = 20 at y = 10 and x = 40 at y
			// = 90. Those are exactly the grid's top-left and bottom-left corners, so it traces
			// the grid's left edge.
			slanted.WithGraphics(g => { g.Clear(Color.White); g.DrawLine(new Pen(Color.Black, 3), 15, -10, 45, 110); });
			var grid = new Grid(new[] { new PointF(20, 10), new PointF(80, 10), new PointF(40, 90), new PointF(100, 90) });
			EditableBitmap upright = LensCorrect.CorrectGridDistortion(slanted, grid, (message, max, current) => { });
			// The output is as high as the grid's ySize. Its column 0 is dark on every row, and
			// its centre stays white.
			Assert.Equal(grid.ySize, upright.Height);
			Assert.All(Enumerable.Range(0, upright.Height), y => Assert.True(upright.GetPixelAsColor(0, y).G < 128, y.ToString()));
			Assert.True(upright.GetPixelAsColor(upright.Width / 2, upright.Height / 2).G > 200);
		}

		[Fact]
		public void LightingCorrect_EvensOutAnImageLitFromOneSide()
		{
			var card = new EditableBitmap(120, 120);
			for (int y = 0; y < 120; y++)
				for (int x = 0; x < 120; x++)
				{
					// Brightness falls from 255 at x = 0 to 155 at x = 119. Black 4 by 4 squares
					// sit every 30 pixels.
					int level = 255 - 100 * x / 119;
					card.SetPixel(x, y, x % 30 < 4 && y % 30 < 4 ? Color.Black : Color.FromArgb(level, level, level));
				}

			EditableBitmap even = new LightingCorrect(card).Image;
			// Row 15 is sampled at columns outside the squares. Before correction these values
			// would span about 100 levels, and afterwards they must span fewer than 20.
			var whites = Enumerable.Range(0, 120).Where(x => x % 30 >= 4).Select(x => (int)even.GetPixelAsColor(x, 15).G).ToList();
			Assert.True(whites.Max() - whites.Min() < 20, string.Join(",", whites));
			// The pixel at (91,1) lies inside a black square, since 91 % 30 = 1 and 1 % 30 = 1, so
			// it must stay dark after correction.
			Assert.True(even.GetPixelAsColor(91, 1).G < 60);
		}
	}
}

/*
 * Exercises the rendering classes inside this process. LargeTexture splits a bitmap into 256-row
 * textures and cuts triangles to match; the overlay layers let shapes be dragged and then
 * composited onto a target bitmap. It also covers the threshold effect, the map indicators, the
 * image file dialogs, and PresentationDirectory building, deleting and saving presentation images.
 * Most tests build a bitmap or layer, drive it through its public calls, and then read single
 * pixels whose colours follow from the geometry. The dialog tests go through AnswerFileDialog,
 * which answers Mono's modal file dialog from the Application.Idle event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarviZo;
using Imaging;
using PririRen;
using SlimDX.Direct3D9;
using ValtaVel;
using Xunit;

namespace Tests
{
    // Its file dialog answerer closes every other visible form, so it runs with the forms alone.
    [Collection("Forms alone")]
    public class RenderingLayerTests
    {
        [Fact]
        public void LargeTextureTilesBandsAndDrawsEachPiece()
        {
            // 300 × 600, with one blue pixel at row 300.
            var bmp = ImagingTests.Filled(300, 600, Color.White);
            bmp.SetPixel(10, 300, Color.Blue);
            var device = new Device();
            var texture = new LargeTexture(device);
            texture.Load(bmp, 1f);

            // One tile per 256-row band, each no larger than its texture, holding the band's rows.
            Assert.Equal(3, texture.Children.Count);
            // 600 rows at 256 per band make three bands: rows 0–255, 256–511 and 512–599.
            Texture band1 = texture.GetTexture(1);
            Assert.True(band1.Width >= 300 && band1.Height >= 256 && band1.Height < 600);
            // Row 300 is row 300 − 256 = 44 of band 1, so the blue pixel is at (10, 44) and the
            // row below it is white.
            Assert.Equal(Color.Blue.ToArgb(), band1.GetPixel(10, 44));
            Assert.Equal(Color.White.ToArgb(), band1.GetPixel(10, 45));
            // Loading also turns lighting off on the device.
            Assert.Equal(false, device.RenderStates[RenderState.Lighting]);

            var identity = new BasicMatrix();
            // The triangle spans y 100 to 500, so it crosses only the band line at 256; the line
            // at 512 lies below its lowest corner.
            var pieces = texture.CreateTexturedTriangles(new BasicTriangle(new BasicPoint(0, 100, 0), new BasicPoint(200, 100, 0), new BasicPoint(100, 500, 0)), ref identity);
            // Above the band line at 256 the cut leaves a quadrilateral (two triangles), below it one.
            Assert.Equal(new[] { 0, 0, 1 }, pieces.Select(p => p.texture).ToArray());
            // Together the pieces cover the whole triangle: base 200 and height 400 give an area
            // of 40 000.
            Assert.Equal(200 * 400 / 2.0, pieces.Sum(p => p.Area()), 6);
            foreach (var p in pieces)
            {
                foreach (var c in new[] { p.p0, p.p1, p.p2 })
                {
                    // Each piece lies within its band. At scale 1, its texture coordinates are the
                    // point's x and its y less the band's top, so y 300 in band 1 gives v 44.
                    Assert.InRange(c.y, p.texture * 256, (p.texture + 1) * 256);
                    Assert.Equal(c.x, c.u, 9);
                    Assert.Equal(c.y - p.texture * 256, c.v, 9);
                }
            }

            texture.Render();
            // Render makes one draw call per piece, in piece order, with that piece's band
            // texture.
            Assert.Equal(3, device.DrawCalls.Count);
            for (int i = 0; i < 3; i++)
            {
                Assert.Same(texture.GetTexture(pieces[i].texture), device.DrawCalls[i].Texture);
                Assert.Equal(pieces[i].p2.p, (BasicPoint)device.DrawCalls[i].Vertices[2]);
            }
        }

        [Fact]
        public void LargeTextureRefusesTiltedOrOversizedTrianglesAndPrefersAPreloadedTexture()
        {
            var device = new Device();
            var texture = new LargeTexture(device);
            // 100 × 300 gives two bands, rows 0–255 and 256–299.
            texture.Load(ImagingTests.Filled(100, 300, Color.White), 1f);
            var identity = new BasicMatrix();
            // One corner at z 1 makes this triangle tilted, and the next one reaches y 350, past
            // the bitmap's 300 rows. Both throw exactly Exception, since Assert.Throws does not
            // accept derived types.
            Assert.Throws<Exception>(() => texture.CreateTexturedTriangles(new BasicTriangle(new BasicPoint(0, 0, 0), new BasicPoint(50, 0, 1), new BasicPoint(0, 50, 0)), ref identity));
            Assert.Throws<Exception>(() => texture.CreateTexturedTriangles(new BasicTriangle(new BasicPoint(0, 250, 0), new BasicPoint(50, 250, 0), new BasicPoint(0, 350, 0)), ref identity));

            // A triangle within one band is one piece; a preloaded texture is drawn for every piece.
            Assert.Single(texture.CreateTexturedTriangles(new BasicTriangle(new BasicPoint(0, 260, 0), new BasicPoint(50, 260, 0), new BasicPoint(0, 290, 0)), ref identity));
            // A 4 × 4 texture made directly on the device serves as the preloaded one.
            var preloaded = new TextureHandle { MyTexture = new Texture(device, 4, 4, 0, Usage.None, Format.A8R8G8B8, Pool.Managed) };
            texture.PreloadedTexture = preloaded;
            texture.Render();
            // There is one draw call, for the single piece created above, and it uses the
            // preloaded texture instead of its band.
            Assert.Same(preloaded.MyTexture, device.DrawCalls.Single().Texture);

            // The textures a preloaded texture replaces are released.
            var small = new LargeTexture(device);
            small.Load(ImagingTests.Filled(10, 10, Color.White), 1f);
            Texture own = small.GetTexture(0);
            small.PreloadedTexture = preloaded;
            // Its own band texture is disposed as soon as the preloaded one is set.
            Assert.True(own.Disposed);
        }

        [Fact]
        public void LargeTextureReleasesTheBitmapItLoadedFromAFile()
        {
            string file = Path.Combine(ProgramRunner.NewFolder(), "slab.png");
            using (var picture = new Bitmap(10, 10))
                picture.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            var texture = new LargeTexture(new Device());
            texture.Load(file, 1f);
            EditableBitmap first = texture.SourceBitmap;
            // Loading the same file again disposes the bitmap from the first load and keeps the
            // new one. Disposing the texture afterwards also disposes the bitmap it holds.
            texture.Load(file, 1f);
            Assert.Equal((true, false, false), (first.Disposed, texture.SourceBitmap.Disposed, texture.Disposed));
            texture.Dispose();
            Assert.Equal((true, true), (texture.SourceBitmap.Disposed, texture.Disposed));
        }

        [Fact]
        public void OverlayLayersFollowTheMouseAndShowOnTheTarget()
        {
            var lines = new L2DLayer();
            // An L in the box from (10, 50) to (50, 90), its legs 10 wide along the bottom and up
            // the left side.
            lines.AddL2D(new BasicL2D(new BasicPoint(30, 70), 40, 40, 10, 10, 0));
            // One exclusion polygon, the square from (70, 5) to (95, 30).
            lines.ExclusionAreas = new List<List<Point>> { new List<Point> { new Point(70, 5), new Point(95, 5), new Point(95, 30), new Point(70, 30) } };
            var rects = new RectangleLayer();
            // Starts at (10, 10), 20 wide and 10 high, so its centre is (20, 15).
            rects.AddRectangle(new BasicRectangle2D(10, 10, 20, 10));

            // The end of the A leg is dragged right; a press away from every shape (in the L's
            // notch) is not taken.
            Assert.False(lines.MouseButtonDown(MouseButtons.Left, new PointF(40, 60)));
            // (50, 85) is the right end of the bottom leg, halfway up its 10-wide band.
            Assert.True(lines.MouseButtonDown(MouseButtons.Left, new PointF(50, 85)));
            bool cursorChanged;
            Assert.True(lines.MouseMove(new PointF(50, 85), new PointF(60, 85), out cursorChanged));
            Assert.True(lines.MouseButtonUp(MouseButtons.Left, new PointF(60, 85)));
            var l2d = lines.GetL2DAtIndex(0);
            // Pulling that end 10 to the right makes A 40 + 10 = 50 and widens the box to x 10–60.
            // The centre x moves from 30 to 35, and y stays 70.
            Assert.Equal((50.0, 35.0, 70.0), (l2d.A, l2d.Center.x, l2d.Center.y));
            // Dragged by its inside, the whole L moves.
            Assert.True(lines.MouseButtonDown(MouseButtons.Left, new PointF(15, 70)));
            // Moving 5 up shifts only the centre, to y 65, so the box now spans y 45–85.
            lines.MouseMove(new PointF(15, 70), new PointF(15, 65), out cursorChanged);
            Assert.Equal((50.0, 35.0, 65.0), (lines.GetL2DAtIndex(0).A, lines.GetL2DAtIndex(0).Center.x, lines.GetL2DAtIndex(0).Center.y));

            // The rectangle is moved by its inside, then its corner P2 dragged out.
            Assert.True(rects.MouseButtonDown(MouseButtons.Left, new PointF(20, 15)));
            rects.MouseMove(new PointF(20, 15), new PointF(25, 35), out cursorChanged);
            rects.MouseButtonUp(MouseButtons.Left, new PointF(25, 35));
            // Dragged by (5, 20), the centre goes from (20, 15) to (25, 35), and the rectangle now
            // spans x 15–35, y 30–40.
            Assert.Equal(new BasicPoint(25, 35), rects.GetRectangleAtIndex(0).Center);
            // (35, 40) is corner P2. Pulling it to (45, 50) while the opposite corner holds turns
            // 20 × 10 into 30 × 20.
            Assert.True(rects.MouseButtonDown(MouseButtons.Left, new PointF(35, 40)));
            rects.MouseMove(new PointF(35, 40), new PointF(45, 50), out cursorChanged);
            Assert.Equal((30.0, 20.0), (rects.GetRectangleAtIndex(0).Width, rects.GetRectangleAtIndex(0).Height));

            var target = new RenderLayerTarget(ImagingTests.Filled(100, 100, Color.Black));
            // Rectangles are composited after the lines, so where outlines cross the cyan wins.
            // (15, 45) is such a point, on both the L's top edge and the rectangle's left edge.
            lines.Composite(target, true);
            rects.Composite(target, true);
            // The L's outline: its bottom edge, now from x 10 to 60 at y 85, and its notch corner.
            Assert.Equal(Color.Yellow.ToArgb(), target.Bitmap.GetPixel(40, 85));
            Assert.Equal(Color.Yellow.ToArgb(), target.Bitmap.GetPixel(20, 60));
            Assert.Equal(Color.Black.ToArgb(), target.Bitmap.GetPixel(40, 60));
            Assert.Equal(Color.Cyan.ToArgb(), target.Bitmap.GetPixel(15, 45));
            // (80, 20) is inside the exclusion square and is filled dark red; (50, 50) is beyond
            // both shapes.
            Assert.Equal(Color.FromArgb(255, 128, 0, 0).ToArgb(), target.Bitmap.GetPixel(80, 20));
            Assert.Equal(Color.Black.ToArgb(), target.Bitmap.GetPixel(50, 50));

            // A turned rectangle's corner dragged along its (turned) width lengthens the width alone.
            rects.AddRectangle(new BasicRectangle2D(new BasicPoint(70, 70), 20, 10, new GarviZo.Unit.Degree(System.Math.PI / 2)));
            Assert.True(rects.MouseButtonDown(MouseButtons.Left, new PointF(65, 80)));
            rects.MouseMove(new PointF(65, 80), new PointF(65, 90), out cursorChanged);
            // Moving that corner 10 along y adds 10 to the width only, 20 to 30. Rounding to 9
            // places absorbs the floating-point error of the turn.
            Assert.Equal((30.0, 10.0), (System.Math.Round(rects.GetRectangleAtIndex(1).Width, 9), System.Math.Round(rects.GetRectangleAtIndex(1).Height, 9)));

            lines.RemoveL2D(0);
            rects.ClearRectangles();
            Assert.Equal((0, 0), (lines.L2DCount, rects.RectangleCount));
            // With the list cleared, a press finds nothing to take.
            Assert.False(rects.MouseButtonDown(MouseButtons.Left, new PointF(35, 40)));
        }

        [Fact]
        public void ThresholdEffectThresholdsTheComposite()
        {
            var rects = new RectangleLayer();
            // Outline of the square x 10–30, y 10–30; its inside keeps the grey background.
            rects.AddRectangle(new BasicRectangle2D(10, 10, 20, 20));
            var target = new Thresholding.ThresholdTarget(ImagingTests.Filled(40, 40, Color.FromArgb(90, 90, 90)));
            target.Bitmap.SetPixel(2, 2, Color.FromArgb(200, 200, 200));
            rects.Composite(target, true);

            // ThresholdEffect is looked up by name in ThresholdTarget's assembly and constructed
            // with a threshold of 128.
            var effect = (SYyKcgJdMwoPFIGJ8q.LayerEffect)Activator.CreateInstance(typeof(Thresholding.ThresholdTarget).Assembly.GetType("Thresholding.ThresholdEffect"), 128);
            effect.Composite(target, false);
            Assert.Equal(128, target.Threshold);
            // Grey 90 is below 128 and turns black; the pixel at 200 turns white.
            Assert.Equal(Color.Black.ToArgb(), target.Bitmap.GetPixel(20, 20));
            Assert.Equal(Color.White.ToArgb(), target.Bitmap.GetPixel(2, 2));
            // The cyan outline is brighter than the threshold.
            Assert.Equal(Color.White.ToArgb(), target.Bitmap.GetPixel(10, 20));

            // A plain target is left as it is.
            var plain = new RenderLayerTarget(ImagingTests.Filled(4, 4, Color.FromArgb(90, 90, 90)));
            // A RenderLayerTarget is not a ThresholdTarget, so the effect leaves its grey 90
            // unchanged.
            effect.Composite(plain, false);
            Assert.Equal(Color.FromArgb(90, 90, 90).ToArgb(), plain.Bitmap.GetPixel(1, 1));
        }

        [Fact]
        public void MapIndicatorsDrawTheGridDotsAndDistortion()
        {
            var grid = new FenreLor.Grid { XCount = 3, YCount = 2, FinalGrid = new FenreLor.GridPoint[3, 2] };
            // Grid points sit at x 20, 50, 80 and y 40, 70, and each corrected location is 10
            // lower.
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 2; y++)
                    grid.FinalGrid[x, y] = new FenreLor.GridPoint(new BasicPoint(20 + 30 * x, 40 + 30 * y)) { correctedLocation = new BasicPoint(20 + 30 * x, 40 + 30 * y + 10) };
            var indicators = new SlabLib.MapIndicators();
            var target = new RenderLayerTarget(ImagingTests.Filled(100, 100, Color.Black));
            indicators.Composite(target, true);
            // Before a grid is set, nothing is drawn.
            Assert.Equal(Color.Black.ToArgb(), target.Bitmap.GetPixel(50, 40));

            indicators.SetGrid(grid, 200, true, new MillimetersPerPixel(60.0, 60));
            indicators.Composite(target, true);
            // (50, 70) is a grid point, drawn lime. (50, 77) lies on the red line to its corrected
            // location at (50, 80), and (35, 77) is off that line.
            Assert.Equal(Color.Lime.ToArgb(), target.Bitmap.GetPixel(50, 70));
            Assert.Equal(Color.Red.ToArgb(), target.Bitmap.GetPixel(50, 77));
            Assert.Equal(Color.Black.ToArgb(), target.Bitmap.GetPixel(35, 77));
            // The width line along the first row, with its length above it.
            Assert.Equal(Color.Red.ToArgb(), target.Bitmap.GetPixel(35, 40));
            // Looks for some yellow pixel in the top 30 rows, reading 3000 pixels row by row,
            // where index i gives x = i % 100 and y = i / 100.
            Assert.Contains(Enumerable.Range(0, 100 * 30).Select(i => target.Bitmap.GetPixel(i % 100, i / 100)), p => p == Color.Yellow.ToArgb());
        }

        internal static IEnumerable<Control> AllControls(Control parent)
        {
            // Depth first: each child is yielded before its own descendants.
            foreach (Control child in parent.Controls)
                foreach (Control c in new[] { child }.Concat(AllControls(child)))
                    yield return c;
        }

        /// <summary>
        /// Runs open while answering its file dialog with the file's folder (Mono's dialog may open
        /// in a folder that is not there, such as a missing desktop), then, once that folder is
        /// listed, with the file name, then with Cancel; counts the message boxes shown (and closes
        /// them).
        /// </summary>
        static T AnswerFileDialog<T>(string fileName, Func<T> open, out int messages)
        {
            // step counts the dialog buttons clicked: step 0 sends the folder, step 1 the file
            // name, and any later step clicks Cancel. shown counts the other forms closed.
            int step = 0;
            int shown = 0;
            EventHandler idle = (s, e) =>
            {
                // ToList takes a copy, since closing a form changes Application.OpenForms during
                // the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    // Any other visible form, such as a message box, is counted and closed so that
                    // open() can go on.
                    if (form.GetType().Name != "DialogForm")
                    {
                        shown++;
                        form.Close();
                        continue;
                    }
                    var buttons = AllControls(form).OfType<Button>().ToList();
                    Control label = AllControls(form).First(c => c.Text == "File name:");
                    // After the folder is sent, the handler waits until the dialog's file list has
                    // filled before entering the name.
                    if (step == 1 && AllControls(form).OfType<ListView>().First().Items.Count == 0)
                        continue;
                    if (step < 2)
                        AllControls(form).OfType<ComboBox>().First(c => System.Math.Abs(c.Top - label.Top) < label.Height).Text = step == 0 ? Path.GetDirectoryName(fileName) : fileName;
                    buttons.First(b => b.Text == (step < 2 ? "Open" : "Cancel")).PerformClick();
                    step++;
                }
            };
            Application.Idle += idle;
            // Idle fires while the modal dialog runs its message loop, so the handler acts inside
            // open(). In finally, the handler is removed and messages is set, even when open
            // throws.
            try { return open(); }
            finally { Application.Idle -= idle; messages = shown; }
        }

        [Fact]
        public void ImageLoaderLoadsTheChosenGridImage()
        {
            string folder = ProgramRunner.NewFolder();
            // A PNG saved under the .MDIF name, 6 × 4, with its bottom-right pixel red.
            string file = Path.Combine(folder, "grid.MDIF");
            using (var picture = new Bitmap(6, 4))
            {
                picture.SetPixel(5, 3, Color.Red);
                picture.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            string last = "", workingFolder = Environment.CurrentDirectory;
            int messages;
            var image = AnswerFileDialog(file, () => ImageLoader.LoadImage(ref last), out messages);
            Assert.Equal((6, 4, 0), (image.Width, image.Height, messages));
            Assert.Equal(Color.Red.ToArgb(), image.GetPixel(5, 3));
            // LoadImage stores the chosen path in last and makes the file's folder the current
            // directory, which the test then restores.
            Assert.Equal(file, last);
            Assert.Equal(folder, Environment.CurrentDirectory);
            Environment.CurrentDirectory = workingFolder;
            using (var bitmap = AnswerFileDialog(file, ImageLoader.LoadBitmap, out messages))
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(5, 3).ToArgb());

            // A file that is not there is refused by the dialog, which is then cancelled.
            Assert.Null(AnswerFileDialog(Path.Combine(folder, "missing.MDIF"), ImageLoader.LoadImage, out messages));
            // Opening the missing file brings up one message box, which is closed and counted, and
            // then the next click cancels.
            Assert.Equal(1, messages);
            // Cancelled, the dialog preset with a saved folder gives no file name.
            var settings = new LoaderSettings { LastFolder = folder };
            // GetImageFilename takes either a settings object with the name of its folder property
            // or a folder by reference. When cancelled, both return an empty string.
            Assert.Equal("", AnswerFileDialog(Path.Combine(folder, "missing.MDIF"), () => ImageLoader.GetImageFilename(settings, "LastFolder"), out messages));
            Assert.Equal("", AnswerFileDialog(Path.Combine(folder, "missing.MDIF"), () => ImageLoader.GetImageFilename(ref folder), out messages));
        }

        /// <summary>
        /// Settings holding one user-scoped LastFolder, empty by default, for the GetImageFilename
        /// overload that takes a property name.
        /// </summary>
        class LoaderSettings : System.Configuration.ApplicationSettingsBase
        {
            [System.Configuration.UserScopedSetting, System.Configuration.DefaultSettingValue("")]
            public string LastFolder { get { return (string)this["LastFolder"]; } set { this["LastFolder"] = value; } }
        }

        static SlabLib.PresentationDirectory.PresentationOptions Options()
        {
            var overlay = new EditableBitmap(200, 150);
            // A red 10 × 10 square at the overlay's bottom left, covering x 0–9, y 140–149.
            overlay.WithGraphics(g => g.FillRectangle(Brushes.Red, 0, 140, 10, 10));
            // 200 × 150 with margins of 20 left and right and 10 top and bottom, which leaves x
            // 20–180, y 10–140 for the slab.
            return new SlabLib.PresentationDirectory.PresentationOptions
            {
                Name = "web", Width = 200, Height = 150, MarginLeft = 20, MarginRight = 20, MarginTop = 10, MarginBottom = 10,
                BackgroundColor = Color.Blue, Opacity = 100, Offset = 10, EnhanceEnabled = false, OverlayImage = overlay,
            };
        }

        [Fact]
        public void PresentationPreviewAndSettings()
        {
            var options = Options();
            var directory = new SlabLib.PresentationDirectory();
            using (var preview = directory.MakePreview(null, options))
            {
                Assert.Equal((200, 150), (preview.Width, preview.Height));
                // Background in the margins, the (test pattern) slab fitted inside them, its shadow
                // (black) below right, the overlay on top.
                Assert.Equal(Color.Blue.ToArgb(), preview.GetPixel(10, 75));
                Assert.Equal(Color.LightGray.ToArgb(), preview.GetPixel(100, 70));
                Assert.Equal(Color.Black.ToArgb(), preview.GetPixel(175, 80));
                // (10, 75) lies in the left margin. (175, 18) is inside the margins but off both
                // the fitted slab and its shadow, so it shows background.
                Assert.Equal(Color.Blue.ToArgb(), preview.GetPixel(175, 18));
                Assert.Equal(Color.Red.ToArgb(), preview.GetPixel(5, 145));
            }
            options.DropShadow = false;
            options.OverlayEnabled = false;
            // Without shadow and overlay, (178, 137), just past the slab's corner, and (5, 145)
            // both show the background.
            using (var preview = directory.MakePreview(null, options))
                Assert.Equal((Color.LightGray.ToArgb(), Color.Blue.ToArgb(), Color.Blue.ToArgb()), (preview.GetPixel(170, 130), preview.GetPixel(178, 137), preview.GetPixel(5, 145)));

            // A fresh database whose files live under dataDirectory.
            string connection = DatabaseTests.CreateDatabase(out string dataDirectory);
            Guid id = Guid.NewGuid(), missing = Guid.NewGuid();
            using (var db = new ServiceContracts.GallevanDBDataContext(connection))
            {
                // The slab gets colour Blue and a storage path of slabs before it is saved.
                var slab = DatabaseSlabTests.NewSlab(db, new SlabLib.SlabtributeDefinitionSet(db), id);
                DatabaseSlabTests.Trace(slab);
                slab.SetSlabtributeAsText("COLOR", "Blue", false);
                slab.SetSlabtributeAsText(SlabLib.Slab.SlabtributeStoragePath, "slabs", false);
                Assert.True(slab.Save(false, null));
            }
            using (var db = new ServiceContracts.SlabsmithDBDataContext(connection))
            {
                // Presentations go under dataDirectory/presentations and slab files under
                // dataDirectory/slabs.
                var saved = new SlabLib.PresentationDirectory(db) { TargetDirectory = Path.Combine(dataDirectory, "presentations"), SlabDirectory = Path.Combine(dataDirectory, "slabs"), SaveSlabFile = true, View = SlabLib.PresentationDirectory.MasterSlabViewSynonym };
                // The same options object as above, so its DropShadow is already false.
                saved.Presentations.Add(options);
                var progress = new List<string>();
                var targets = new List<SlabLib.PresentationDirectory.PresentationSlab> { new SlabLib.PresentationDirectory.PresentationSlab(id, "photo"), new SlabLib.PresentationDirectory.PresentationSlab(missing, "gone") };
                // The missing slab makes the update report a failure; the stored one is written.
                Assert.False(saved.PerformUpdates(targets, (message, total, done) => progress.Add(message + " " + done + "/" + total)));
                // Progress reports each target's name with the count done before it, then an empty
                // name with 2/2 at the end.
                Assert.Equal(new[] { "photo 0/2", "gone 1/2", " 2/2" }, progress);
                // The image path is the target folder, then the presentation name, then the slab
                // id without dashes plus .png.
                string file = Path.Combine(dataDirectory, "presentations", "web", id.ToString("N") + ".png");
                using (var presentation = new EditableBitmap(file))
                {
                    Assert.Equal((200, 150), (presentation.Width, presentation.Height));
                    Assert.Equal(Color.Blue.ToArgb(), presentation.GetPixel(10, 75));
                    // The slab's photo: its green and blue are the same all over it.
                    Assert.Equal((110, 120), (presentation.GetPixelAsColor(100, 70).G, presentation.GetPixelAsColor(100, 70).B));
                }
                Assert.False(File.Exists(Path.Combine(dataDirectory, "presentations", "web", missing.ToString("N") + ".png")));
                // SaveSlabFile also writes the slab's values as XML under the slab folder, where
                // Blue appears.
                Assert.Contains(">Blue<", File.ReadAllText(Path.Combine(dataDirectory, "slabs", id.ToString("N") + ".xml")));

                targets[0].Command = SlabLib.PresentationDirectory.PresentationSlab.Commands.Delete;
                // Delete removes the slab's image. The progress callback may be left out.
                Assert.True(saved.PerformUpdates(targets.Take(1).ToList()));
                Assert.False(File.Exists(file));

                saved.SaveSettings();
                // A new PresentationDirectory on the same database loads what SaveSettings stored.
                var read = new SlabLib.PresentationDirectory(db);
                Assert.Equal(Path.Combine(dataDirectory, "presentations"), read.TargetDirectory);
                Assert.Equal("dbo.MasterSlabView", read.GetImageView());
                var readOptions = read.Presentations.Single();
                // DropShadow reads false because it was turned off on these options before they
                // were added.
                Assert.Equal(("web", 200, 20, 10, false), (readOptions.Name, readOptions.Width, readOptions.MarginRight, readOptions.Offset, readOptions.DropShadow));
                Assert.Equal(Color.Blue.ToArgb(), readOptions.BackgroundColor.ToArgb());
            }
        }
    }
}

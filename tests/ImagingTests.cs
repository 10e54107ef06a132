/*
 * Checks EditableBitmap, a pixel buffer wrapped around a GDI+ bitmap, together with the filters,
 * histograms, tracers and sum tables built on it. Most tests start from Filled, a bitmap painted
 * in one colour, then edit or draw into it and read single pixels back as ARGB ints or Colors.
 * Views and Graphics objects must write into the same buffer that GetPixel reads, so changes made
 * through them show up in the parent. Serialization checks reuse the XML round-trip helper from
 * the attributed-geometry tests, and the locked-bitmap check reaches its internal type through
 * reflection.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Imaging;
using Xunit;

namespace Tests
{
    public class ImagingTests
    {
        /// <summary>
        /// These are ARGB ints with alpha 255, the form in which GetPixel returns pixels.
        /// </summary>
        static readonly int Red = Color.Red.ToArgb(), Blue = Color.Blue.ToArgb(), White = Color.White.ToArgb();

        /// <summary>
        /// Shared with other test classes, which is why it is internal; every pixel of the new
        /// bitmap gets the given colour.
        /// </summary>
        internal static EditableBitmap Filled(int width, int height, Color color)
        {
            var bmp = new EditableBitmap(width, height);
            bmp.Fill(color);
            return bmp;
        }

        [Fact]
        public void BuffersViewsAndClones()
        {
            using (var picture = new Bitmap(8, 6, PixelFormat.Format32bppArgb))
            {
                picture.SetPixel(2, 3, Color.Red);
                var bmp = new EditableBitmap(picture);
                Assert.Equal((8, 6), (bmp.Width, bmp.Height));
                Assert.Equal(PixelFormat.Format32bppArgb, bmp.PixelFormat);
                Assert.Equal(Red, bmp.GetPixel(2, 3));
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixelAsColor(2, 3).ToArgb());

                // The view covers the 4 by 2 area starting at (2,3), so view (0,0) is bmp (2,3)
                // and view (1,1) is bmp (3,4). Drawing through the view must reach the parent's
                // pixels.
                var view = bmp.CreateView(new Rectangle(2, 3, 4, 2));
                Assert.Equal(Red, view.GetPixelAsColor(0, 0).ToArgb());
                view.WithGraphics(g => g.FillRectangle(Brushes.Blue, 1, 1, 1, 1));
                Assert.Equal(Blue, bmp.GetPixelAsColor(3, 4).ToArgb());
                // Writing element 0 of the view changes the low byte of the parent's (2,3) pixel,
                // which shows that the view shares the parent's buffer.
                view[0] = 0x40;
                Assert.Equal(0x40, bmp.GetPixel(2, 3) & 0xFF);
                view.SetPixel(1, 0, Color.Blue);
                Assert.Equal(Blue, bmp.GetPixel(3, 3));

                // The clone owns its own pixels, so painting its (0,0) leaves the source
                // unchanged. A fresh clone compares equal, with CompareTo returning 0.
                var clone = bmp.Clone();
                clone.SetPixel(0, 0, Color.Blue);
                Assert.NotEqual(Blue, bmp.GetPixel(0, 0));
                Assert.Equal(bmp.GetPixel(2, 3), clone.GetPixel(2, 3));
                Assert.Equal(0, bmp.CompareTo(bmp.Clone()));
            }

            var blank = Filled(4, 4, Color.White);
            blank.ReplaceColor(Color.White, Color.Blue);
            Assert.Equal(Blue, blank.GetPixel(3, 3));
            // With 128 passed, every pixel's alpha reads back as 128.
            blank.SetOpacity(128, true);
            Assert.Equal(128, blank.GetPixelAsColor(1, 1).A);
        }

        [Fact]
        public void WholeImageEdits()
        {
            var bmp = Filled(4, 4, Color.FromArgb(255, 100, 100, 100));
            bmp.SetPixel(1, 1, Color.FromArgb(255, 200, 200, 200));
            var copy = bmp.Clone();
            // The 200-grey pixel is above 150 and the 100-grey pixels are below it, so they get
            // different results. OR-ing in 0xFF000000 forces alpha to 255, so the check ignores
            // whatever alpha the threshold writes.
            bmp.BinaryThreshold(150);
            Assert.Equal(White, bmp.GetPixel(1, 1) | unchecked((int)0xFF000000));
            Assert.NotEqual(bmp.GetPixel(1, 1), bmp.GetPixel(0, 0));

            // The blue byte of the difference is 200 - 100 = 100 at the lighter pixel and 0 where
            // both images are 100.
            var diff = copy.Diff(Filled(4, 4, Color.FromArgb(255, 100, 100, 100)));
            Assert.Equal(100, diff.GetPixel(1, 1) & 0xFF);
            Assert.Equal(0, diff.GetPixel(0, 0) & 0xFF);

            // Half-transparent red over opaque blue: red ≈ 255·128/255 ≈ 128 and blue ≈
            // 255·127/255 ≈ 127, so the ranges allow ±2 for rounding. The result is opaque.
            var under = Filled(2, 2, Color.FromArgb(255, 0, 0, 255));
            var over = Filled(2, 2, Color.FromArgb(128, 255, 0, 0));
            under.BlendWith(over);
            Color blended = under.GetPixelAsColor(0, 0);
            Assert.Equal(255, blended.A);
            Assert.InRange(blended.R, 126, 130);
            Assert.InRange(blended.B, 125, 129);
            // BlendWith disposes the bitmap it is given, so a caller must not use over afterwards.
            Assert.True(over.Disposed);

            // Starting from 24-bit RGB, taking opacity from another image switches the format to
            // 32-bit ARGB and copies that image's alpha of 128 onto the red pixels.
            var rgb = new EditableBitmap(Filled(2, 2, Color.Red), PixelFormat.Format24bppRgb);
            rgb.MakeOpacityFrom(Filled(2, 2, Color.FromArgb(128, 0, 0, 0)));
            Assert.Equal(PixelFormat.Format32bppArgb, rgb.PixelFormat);
            Assert.Equal(Color.FromArgb(128, Color.Red).ToArgb(), rgb.GetPixel(1, 1));

            var masked = Filled(8, 2, Color.Red);
            masked.SetPixel(3, 0, Color.FromArgb(0, 0, 0, 0));
            // The 1-bit mask is black where a pixel is fully transparent and white where it is
            // opaque.
            Bitmap mask = masked.Build1BPPBitmap();
            Assert.Equal(PixelFormat.Format1bppIndexed, mask.PixelFormat);
            Assert.Equal(Color.Black.ToArgb(), mask.GetPixel(3, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), mask.GetPixel(4, 0).ToArgb());
            // The bit array is indexed row by row, y·width + x, so 8 + 3 is pixel (3,1) of the
            // 8-wide image; transparent pixels are false.
            var bits = masked.BuildBitArray();
            Assert.False(bits[3]);
            Assert.True(bits[4] && bits[8 + 3]);

            var turned = Filled(3, 2, Color.White);
            turned.SetPixel(0, 0, Color.Red);
            // A half turn on a 3 by 2 image moves (0,0) to (2,1).
            turned.Rotate180();
            Assert.Equal(Red, turned.GetPixel(2, 1));
            Assert.Equal(White, turned.GetPixel(0, 0));

            var flood = Filled(5, 5, Color.Black);
            flood.Fill(new Rectangle(1, 1, 3, 3), Color.White);
            // The fill spreads from (2,2) only through white pixels. It covers the whole white 3
            // by 3 square, including (1,3), and stops at the black border.
            flood.FloodFill(c => c.ToArgb() == White, Color.Red, flood.GetFullRectangle(), new Point(2, 2));
            Assert.Equal(Red, flood.GetPixel(1, 3));
            Assert.Equal(Color.Black.ToArgb(), flood.GetPixel(0, 0));
            // The predicate accepts every colour, but the 2 by 2 clip rectangle stops the fill:
            // (1,1) turns blue while (2,2), just outside, stays red.
            flood.FloodFill(c => true, Color.Blue, new Rectangle(0, 0, 2, 2), new Point(0, 0));
            Assert.Equal(Blue, flood.GetPixel(1, 1));
            Assert.Equal(Red, flood.GetPixel(2, 2));
        }

        [Fact]
        public void SavingAndEncoding()
        {
            var bmp = Filled(32, 16, Color.Green);
            bmp.FillEllipse(Color.Yellow, CompositingMode.SourceCopy, new RectangleF(4, 2, 12, 12));
            var png = new MemoryStream();
            bmp.Save(png, ImageFormat.Png);
            png.Position = 0;
            var back = new EditableBitmap(png);
            // PNG is lossless, so the decoded image compares equal to the source.
            Assert.Equal(0, bmp.CompareTo(back));

            var low = new MemoryStream();
            var high = new MemoryStream();
            // Quality 10 must give a smaller stream than quality 95 for the same pixels.
            bmp.SaveJPG(low, 10);
            bmp.SaveJPG(high, 95);
            Assert.True(low.Length < high.Length);
            using (var decoded = new Bitmap(new MemoryStream(high.ToArray())))
                Assert.Equal(ImageFormat.Jpeg, decoded.RawFormat);

            MemoryStream jpg, pngPart;
            // Both output streams decode to the full 32 by 16 size.
            bmp.SplitImage(out jpg, out pngPart);
            Assert.Equal(new Size(32, 16), new Bitmap(jpg).Size);
            Assert.Equal(new Size(32, 16), new Bitmap(pngPart).Size);

            // The file goes into a fresh folder, so existing files do not affect the result.
            string file = Path.Combine(ProgramRunner.NewFolder(), "slab.png");
            bmp.Save(file);
            Assert.Equal(0, bmp.CompareTo(new EditableBitmap(file)));
            Assert.Equal(Color.Green.ToArgb(), ImageUtils.CreateARGBBitmap(file).GetPixel(0, 0).ToArgb());

            // Saving with no Image set returns false; once an image is assigned, the save writes
            // the file and it can be deleted again.
            var saver = new SplitSaveImage(Path.Combine(Path.GetDirectoryName(file), "safe.png"));
            Assert.False(saver.SaveImage());
            saver.Image = bmp;
            Assert.True(saver.SaveImage());
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file), "safe.png")));
            Assert.True(saver.DeleteSavedImage());
        }

        [Fact]
        public void ThumbnailsAndReducedResolution()
        {
            var bmp = Filled(800, 600, Color.Blue);
            // The longer side becomes 200 and the aspect ratio is kept: 800 by 600 gives 200 by
            // 150, and 600 by 800 gives 150 by 200.
            Bitmap thumb = bmp.CreateThumbnailBitmap(200);
            Assert.Equal(new Size(200, 150), thumb.Size);
            Assert.Equal(new Size(150, 200), Filled(600, 800, Color.Blue).CreateThumbnailBitmap(200).Size);

            // Reducing to the requested size keeps the colour mostly blue at the centre; the
            // thresholds leave room for filtering.
            EditableBitmap third = bmp.CreateReducedResolutionBitmap(200, 150);
            Assert.Equal((200, 150), (third.Width, third.Height));
            Color c = third.GetPixelAsColor(100, 75);
            Assert.True(c.B > 200 && c.R < 30);
            EditableBitmap same = bmp.CreateReducedResolutionBitmap(400, 300);
            Assert.Equal((400, 300), (same.Width, same.Height));
            // The left 450 columns are red. After reducing by 3 to 300 wide, the boundary sits at
            // x = 150, so column 140 is red and column 160 blue.
            var halves = Filled(900, 600, Color.Blue);
            halves.Fill(new Rectangle(0, 0, 450, 600), Color.Red);
            EditableBitmap reduced = halves.CreateReducedResolutionBitmap(300, 200);
            Assert.True(reduced.GetPixelAsColor(140, 100).R > 200);
            Assert.True(reduced.GetPixelAsColor(160, 100).B > 200);

            // Scaling the 4 by 4 image with a red top-left quarter into 2 by 2 maps that quarter
            // to pixel (0,0).
            var small = new EditableBitmap(2, 2);
            var checker = Filled(4, 4, Color.White);
            checker.Fill(new Rectangle(0, 0, 2, 2), Color.Red);
            checker.ScaleTo(small);
            Assert.Equal(Red, small.GetPixel(0, 0));
            Assert.Equal(White, small.GetPixel(1, 1));
            // A 24-bit target stores no alpha, so only the low 24 bits are compared.
            var rgb = new EditableBitmap(2, 2, PixelFormat.Format24bppRgb);
            checker.ScaleTo(rgb);
            Assert.Equal(Red & 0xFFFFFF, rgb.GetPixel(0, 0) & 0xFFFFFF);
            Assert.Equal(White & 0xFFFFFF, rgb.GetPixel(1, 1) & 0xFFFFFF);
        }

        [Fact]
        public void DrawingReachesThePixels()
        {
            var bmp = Filled(20, 20, Color.White);
            bmp.FillPolygon(new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) }, Color.Red);
            Assert.Equal(Red, bmp.GetPixel(5, 5));
            using (Graphics g = bmp.CreateGraphics())
                g.FillRectangle(Brushes.Blue, 12, 12, 4, 4);
            Assert.Equal(Blue, bmp.GetPixel(13, 13));
            bmp.SetPixel(18, 18, Color.Red);
            // A Graphics from GetGraphics draws on the current pixels: the red pixel set just
            // before survives, and the line shows up.
            using (Graphics g = bmp.GetGraphics())
                g.DrawLine(Pens.Blue, 0, 19, 5, 19);
            Assert.Equal(Red, bmp.GetPixel(18, 18));
            Assert.Equal(Blue, bmp.GetPixel(2, 19));
            // After drawing through WithGraphics, the Image property still shows the earlier red
            // pixel, so Image stays in step with the pixel writes.
            bmp.WithGraphics(g => g.DrawImage(new Bitmap(1, 1), 0, 0));
            Assert.Equal(Red, new Bitmap(bmp.Image).GetPixel(18, 18).ToArgb());
        }

        [Fact]
        public void HistogramsAndThresholds()
        {
            var bmp = Filled(10, 10, Color.FromArgb(255, 40, 40, 40));
            bmp.Fill(new Rectangle(0, 0, 10, 3), Color.FromArgb(255, 200, 200, 200));
            // 30 pixels (the top three rows) are 200 and 70 are 40. The median lands on 40 and the
            // maximum is 200.
            Histogram h = bmp.GetHistogram();
            Assert.Equal(70, h.Values[40]);
            Assert.Equal(30, h.Values[200]);
            Assert.Equal(40, h.Median);
            Assert.Equal(200, h.Maximum);
            // HighestCount is the grey level with the most pixels (40, which has 70), not the
            // count itself.
            Assert.Equal(40, h.HighestCount);
            // The four points span rows 0 to 3, the 200-grey band, and the threshold comes out as
            // 200.
            Assert.Equal(200, bmp.BuildThresholdFromEdges(new Point(1, 0), new Point(10, 0), new Point(1, 3), new Point(10, 3)));
            // Rows 5 to 10 across 10 columns count 10·5 = 50 pixels of grey 40.
            Assert.Equal(50, bmp.BuildHistogramFromEdges(new Point(0, 5), new Point(10, 5), new Point(0, 10), new Point(10, 10)).Values[40]);

            // Adding a Color or its ARGB int counts the same way: three (10,20,30) and two
            // (10,20,255) give Green[20] = 5 and Blue[255] = 2. Every entry has red 10, so the
            // average red is 10.
            var rgb = new Histogram();
            rgb.Add(Color.FromArgb(10, 20, 30));
            rgb.Add(Color.FromArgb(10, 20, 30));
            Assert.Equal(2, rgb.Red[10]);
            rgb.Add(Color.FromArgb(10, 20, 30).ToArgb());
            Assert.Equal(3, rgb.Blue[30]);
            rgb.Add(Color.FromArgb(10, 20, 255));
            rgb.Add(Color.FromArgb(10, 20, 255).ToArgb());
            Assert.Equal((5, 2), (rgb.Green[20], rgb.Blue[255]));
            Assert.Equal(10, rgb.GetAverageRed());
            // With 5 of 100 counts at the top level, the result is that level: 200 here, and 255
            // once those counts move up to 255.
            var grays = new Histogram();
            grays.Gray[10] = 50;
            grays.Gray[100] = 45;
            grays.Gray[200] = 5;
            Assert.Equal(200, grays.MinGray90Percent);
            grays.Gray[200] = 0;
            grays.Gray[255] = 5;
            Assert.Equal(255, grays.MinGray90Percent);
            Assert.Equal(250, rgb.ToRGBA(200, 150, 1f));
            Assert.Equal(255, rgb.ToRGBA(250, 0, 1f));
        }

        /// <summary>
        /// A 9 by 9 black image with one white horizontal line along row 4.
        /// </summary>
        static EditableBitmap Line()
        {
            var bmp = Filled(9, 9, Color.Black);
            bmp.Fill(new Rectangle(0, 4, 9, 1), Color.White);
            return bmp;
        }

        [Fact]
        public void GaussianBlurSpreadsALine()
        {
            // The blur spreads the line vertically with falling strength: row 4 > row 3 > row 0,
            // and row 0, four rows away, stays 0.
            EditableBitmap blurred = new GaussianBlur(2).ProcessImage(Line());
            int centre = blurred.GetPixelAsColor(4, 4).G, near = blurred.GetPixelAsColor(4, 3).G, far = blurred.GetPixelAsColor(4, 0).G;
            Assert.True(centre > near && near > far, $"{centre} {near} {far}");
            Assert.Equal(0, far);
            Assert.Equal(near, blurred.GetPixelAsColor(4, 5).G);
            // Rows 3 and 5 match, and so do columns 0 and 8, so the blur treats both sides and
            // both edges alike.
            Assert.Equal(blurred.GetPixelAsColor(0, 3), blurred.GetPixelAsColor(8, 3));
            // The green-only variant returns the same blurred value, read from the blue channel of
            // its result.
            Assert.Equal(near, new GaussianBlur(2).ProcessImageGreenOnly(Line()).GetPixelAsColor(4, 3).B);

            var inPlace = Line();
            inPlace.GaussianBlur(1f);
            Assert.True(inPlace.GetPixelAsColor(4, 3).G > 0);
            Assert.True(inPlace.GetPixelAsColor(4, 4).G < 255);
            Assert.Equal(inPlace.GetPixel(0, 4), inPlace.GetPixel(8, 4));

            var matrix = new EditableBitmap.ConvMatrix();
            // MakeBlur sets Factor to 65536 and positive weights that fall from the centre to the
            // edge middles to the corners.
            matrix.MakeBlur(1f);
            Assert.Equal(65536, matrix.Factor);
            Assert.True(matrix.Pixel > matrix.MidTop && matrix.MidTop > matrix.TopLeft && matrix.TopLeft > 0);
            var black = Filled(4, 4, Color.Black);
            // Convolve3x3 returns true, and an all-black image stays black, so the matrix adds
            // nothing on zero input.
            Assert.True(black.Convolve3x3(matrix));
            Assert.Equal(Color.Black.ToArgb(), black.GetPixel(1, 1));
            var dot = Filled(7, 7, Color.Black);
            dot.SetPixel(3, 2, Color.White);
            // With only MidTop weighted, each pixel takes the value of the pixel above it: the
            // white dot at (3,2) shows up at (3,3), and unrelated pixels stay black.
            dot.Convolve3x3(new EditableBitmap.ConvMatrix { Pixel = 0, MidTop = 1 });
            Assert.Equal(White, dot.GetPixel(3, 3));
            Assert.Equal(Color.Black.ToArgb(), dot.GetPixel(5, 4));
        }

        [Fact]
        public void SharpenAndFilter()
        {
            var bmp = Filled(8, 8, Color.FromArgb(255, 100, 100, 100));
            bmp.Fill(new Rectangle(4, 0, 4, 8), Color.FromArgb(255, 150, 150, 150));
            // The edge between 100 and 150 lies between columns 3 and 4. Sharpening pushes the
            // dark side below 100 and the bright side above 150, and leaves column 0, far from the
            // edge, at 100.
            EditableBitmap sharp = UnsharpMask.ProcessImage(bmp, 1f, 1.0);
            Assert.True(sharp.GetPixelAsColor(3, 4).G < 100);
            Assert.True(sharp.GetPixelAsColor(4, 4).G > 150);
            Assert.Equal(100, sharp.GetPixelAsColor(0, 4).G);

            // Contrast 250 with sharpness -1 moves the flat 100 grey to about 120.
            EditableBitmap flat = Filter.BuildEnhanced(bmp.Clone(), -1, 250);
            Assert.InRange(flat.GetPixelAsColor(0, 0).G, 118, 122);

            var filter = new Filter(bmp);
            // A new filter holds no processed image until a setting is changed. Setting Contrast
            // produces the same ≈120 result as BuildEnhanced.
            Assert.Null(filter.Convolved);
            filter.Contrast = 250;
            Assert.InRange(filter.Convolved.GetPixelAsColor(0, 0).G, 118, 122);
            // After the XML round trip, Contrast is 250 and Sharpness is still -1, since it was
            // never set.
            var read = AttributedGeometryTests.XmlRoundTrip(filter, out _);
            Assert.Equal((250, -1), (read.Contrast, read.Sharpness));

            // The filter can also be saved into a string-keyed dictionary, sent through XML and
            // restored into an empty Filter.
            var dictionary = new PelleVio.SerializableDictionary<string, object>();
            filter.SerializeTo(dictionary);
            var dback = AttributedGeometryTests.XmlRoundTrip(dictionary, out _);
            var restored = new Filter();
            restored.SerializeFrom(dback);
            Assert.Equal(250, restored.Contrast);
        }

        [Fact]
        public void OutlinesOfShapes()
        {
            // A white 6 by 6 square with a black 2 by 2 hole, plus a lone white pixel at (10,10).
            var bmp = Filled(12, 12, Color.Black);
            bmp.Fill(new Rectangle(2, 2, 6, 6), Color.White);
            bmp.Fill(new Rectangle(4, 4, 2, 2), Color.Black);
            bmp.SetPixel(10, 10, Color.White);
            // The progress callback must run at least once. Two contours come back, and the first
            // one, drawn around the square, reaches (2,2) and (7,7) but nothing past 7.
            var tracer = new OutlineTracer(bmp);
            int calls = 0;
            tracer.BuildContour(Color.Black, (done, total) => calls++);
            Assert.True(calls > 0);
            Assert.Equal(2, tracer.Trace.Count);
            Assert.Contains(new Point(2, 2), tracer.Trace[0]);
            Assert.Contains(new Point(7, 7), tracer.Trace[0]);
            Assert.DoesNotContain(tracer.Trace[0], p => p.X > 7 || p.Y > 7);
        }

        [Fact]
        public void ShadowsBinaryBitmapsSumsAndPixelAccess()
        {
            var shape = new EditableBitmap(6, 6);
            shape.Fill(new Rectangle(0, 0, 3, 3), Color.Red);
            // The shadow is offset by (2,2), so the 0..2 red square casts onto 2..4 with alpha
            // 100. The shape stays on top at (1,1), and (5,0) is untouched.
            EditableBitmap shadow = ShadowCreator.Create(shape, new Point(2, 2), 0, 100);
            Assert.Equal(Red, shadow.GetPixel(1, 1));
            Assert.Equal(100, shadow.GetPixelAsColor(4, 4).A);
            Assert.Equal(0, shadow.GetPixelAsColor(5, 0).A);

            // The 8 by 8 target and the 2 by 2 source give each source pixel a 4 by 4 cell. The
            // black (0,0) sets x and y 0..3 and leaves (4,0) clear.
            var binary = new EditableBinaryBitmap(8, 8);
            var source = Filled(2, 2, Color.White);
            source.SetPixel(0, 0, Color.Black);
            binary.BlendFrom(source);
            Assert.True(binary.GetBinaryPixel(3, 0));
            Assert.True(binary.GetBinaryPixel(0, 3));
            Assert.False(binary.GetBinaryPixel(4, 0));
            binary.SetBinaryPixel(0, 7, true);
            Assert.True(binary.GetBinaryPixel(0, 7));
            // Each black source pixel fills its four-by-four cell, in every column, with the
            // default area the source's size and an area clipped to the cells inside the target.
            source.SetPixel(1, 1, Color.Black);
            binary.BlendFrom(source);
            Assert.True(binary.GetBinaryPixel(7, 7));
            binary = new EditableBinaryBitmap(8, 8);
            // On a fresh target only the cells of black source pixels are set: cell (1,1) covers
            // (4,7), and cell (1,0), which is white in the source, leaves (4,3) clear. With a
            // colour given, cell (1,1) is painted red at (7,4).
            binary.BlendWith(source);
            Assert.True(binary.GetBinaryPixel(4, 7));
            Assert.False(binary.GetBinaryPixel(4, 3));
            binary.BlendWith(source, Color.Red);
            Assert.Equal(Red, binary.GetPixel(7, 4));
            source.SetPixel(1, 0, Color.Black);
            binary = new EditableBinaryBitmap(8, 8);
            // The rectangles lie partly outside the target, so only their cells inside the 8 by 8
            // area are written.
            binary.BlendFrom(source, new Rectangle(-4, 4, 2, 2));
            binary.BlendWith(source, new Rectangle(-4, -4, 2, 2));
            binary.BlendWith(source, Color.Red, new Rectangle(4, 4, 2, 2));
            Assert.True(binary.GetBinaryPixel(3, 7) && binary.GetBinaryPixel(3, 0));
            Assert.Equal(Red, binary.GetPixel(7, 7));
            Assert.False(binary.GetBinaryPixel(4, 0));

            var gray = Filled(4, 4, Color.FromArgb(255, 10, 10, 10));
            // Sums are cumulative, so the last of the 16 entries is the total 16·10 = 160. The
            // BitImage-based table ends at 30 per pixel instead, 480.
            var sums = new SumTableGrayscale(gray, new CalvoTia.MultiPercentDone());
            Assert.Equal(160, sums[15]);
            Assert.Equal(30 * 16, new SumTable(new BitImage(gray.Bitmap))[15]);
            // A window at the left edge is cut off there: two pixels of it lie past the first row and column.
            Assert.Equal((20, 60), (sums.Histogram(0, 1, 1), new SumTable(new BitImage(gray.Bitmap)).Histogram(0, 1, 1)));

            // LockedBitmap is not public, so it is reached through reflection on the
            // EditableBitmap assembly. With 24-bit RGB, a pixel set at (1,2) reads back as red.
            var lockedType = typeof(EditableBitmap).Assembly.GetType("PixelAccess.LockedBitmap");
            var picture = new Bitmap(3, 3);
            object locked = Activator.CreateInstance(lockedType, new object[] { picture, PixelFormat.Format24bppRgb });
            lockedType.GetMethod("SetPixel").Invoke(locked, new object[] { 1, 2, Color.Red });
            Assert.Equal(Red, ((Color)lockedType.GetMethod("GetPixel").Invoke(locked, new object[] { 1, 2 })).ToArgb());
            // A 16-bit 565 format is rejected in the constructor. Reflection wraps that exception
            // in TargetInvocationException, so that is the type asserted.
            Assert.Throws<System.Reflection.TargetInvocationException>(() => Activator.CreateInstance(lockedType, new object[] { picture, PixelFormat.Format16bppRgb565 }));
        }
    }
}

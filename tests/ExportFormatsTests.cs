/*
 * Tests the file and print formats: DXF writing and reading through DXFFile, page printing and
 * saving through HardcopyBase, EXIF values through SwimErrorLog.ExifPropertyItem, and CSV reading
 * through CachedCsvReader. It also runs the library example program. WriteAndRead writes through a
 * callback and reads the same temp file back through DXFFile's handlers, so each DXF test asserts
 * on what a reader gets. The printing tests open modal WinForms dialogs, and CloseWhenShown arms a
 * timer on the same thread before the blocking call, so the dialog is closed or accepted from
 * inside its own message loop. JpegWithExif builds an image in memory carrying a chosen EXIF
 * block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using GarviZo;
using LumenWorks.Framework.IO.Csv;
using ObveRex;
using PririRen;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using Xunit;
using ZENTAREN;

namespace Tests
{
	/// <summary>
	/// DXF export and import, printing pages, EXIF values, CSV reading.
	/// </summary>
	[Collection("Forms alone")]
	public class ExportFormatsTests
	{
		static string TempFile(string extension)
		{
			// A fresh GUID in the name keeps files of separate tests and runs apart. Called with
			// an empty extension, it serves only to find the temp folder.
			return Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + extension);
		}

		static CompositeGeometry Outline(params IBasicGeometry[] parts)
		{
			// Parts keep the given order, which is the order the DXF writer emits them as
			// vertices.
			var outline = new CompositeGeometry();
			foreach (IBasicGeometry part in parts)
				outline.Add(part);
			return outline;
		}

		static BasicLine Line(double x1, double y1, double x2, double y2)
		{
			return new BasicLine(new BasicPoint(x1, y1), new BasicPoint(x2, y2));
		}

		static EntityColor Rgb(Color c)
		{
			// The read entities carry colours as EntityColor RGB values, so expected colours are
			// converted the same way for comparison.
			return EntityColor.CreateFromRgb(c.R, c.G, c.B);
		}

		/// <summary>
		/// Writes through DXFFile and reads the file back through its handlers.
		/// </summary>
		static List<DxfEntity> WriteAndRead(Action<DXFFile> write, List<string> texts = null)
		{
			string path = TempFile(".dxf");
			var writer = new DXFFile(path);
			// Writing is bracketed by InitWrite and FinishWrite. Both are asserted, so a failed
			// write stops the test before reading.
			Assert.True(writer.InitWrite());
			write(writer);
			Assert.True(writer.FinishWrite());
			var read = new List<DxfEntity>();
			var reader = new DXFFile(path);
			// Each entity read is appended in file order, which the tests rely on when indexing
			// the list.
			reader.GeometryHandler += read.Add;
			if (texts != null)
				reader.DataHandler += (text, at) => texts.Add(text + " @" + at.x + "," + at.y);
			Assert.True(reader.Read());
			return read;
		}

		[Fact]
		public void Dxf_GeometryCommentAndNote_ReadBackWithLayersAndColours()
		{
			var texts = new List<string>();
			var read = WriteAndRead(f =>
			{
				// Layer and colour apply to every entity written until they are changed.
				f.WriteLayer = "Outline";
				f.WriteColor = Color.Red;
				f.WriteGeometry(Outline(Line(0, 0, 100, 0), Line(100, 0, 100, 50), Line(100, 50, 0, 50), Line(0, 50, 0, 0)));
				f.WriteGeometry(new BasicArc(new BasicPoint(150, 0), new BasicPoint(150, 20), new BasicPoint(150, 10), new BasicVector(0, 0, 1)));
				f.WriteLayer = "Notes";
				f.WriteColor = Color.Blue;
				f.WriteComment("Polished edge", new BasicPoint(10, 5));
				// The note is written as a leader line plus text. The whole write therefore reads
				// back as LWPOLYLINE, ARC, MTEXT for the comment, then LINE and MTEXT for the
				// note.
				f.WriteNote(new Note { LeaderAnchor = new BasicPoint(50, 25), TextAnchor = new BasicPoint(60, 70), Text = "Chip here\nsecond line" });
			}, texts);

			Assert.Equal(new[] { "LWPOLYLINE", "ARC", "MTEXT", "LINE", "MTEXT" }, read.Select(e => e.DxfName));
			Assert.Equal(new[] { "Outline", "Outline", "Notes", "Notes", "Notes" }, read.Select(e => e.Layer.Name));
			// The leader line comes back with colour ByLayer, while the other entities carry the
			// explicit colour. The Outline layer itself reads back as red.
			Assert.Equal(new[] { Rgb(Color.Red), Rgb(Color.Red), Rgb(Color.Blue), EntityColors.ByLayer, Rgb(Color.Blue) }, read.Select(e => e.Color));
			Assert.Equal(Rgb(Color.Red), read[0].Layer.Color);
			var rectangle = (DxfLwPolyline)read[0];
			// The four lines meet end to start, so the outline is closed with four vertices; the
			// closing edge is not repeated as a fifth vertex.
			Assert.True(rectangle.Closed);
			Assert.Equal(new[] { "0,0", "100,0", "100,50", "0,50" }, rectangle.Vertices.Select(v => v.Position.X + "," + v.Position.Y));
			Assert.All(rectangle.Vertices, v => Assert.Equal(0, v.Bulge));
			var arc = (DxfArc)read[1];
			// The arc from (150,0) to (150,20) about (150,10) runs counterclockwise through
			// (160,10). It reads back with radius 10, from 270° to 90°, with the angles rounded to
			// hide floating error.
			Assert.Equal((150.0, 10.0, 10.0, 270.0, 90.0), (arc.Center.X, arc.Center.Y, arc.Radius, System.Math.Round(arc.StartAngle, 9), System.Math.Round(arc.EndAngle, 9)));
			var leader = (DxfLine)read[3];
			Assert.Equal((50.0, 25.0, 60.0, 70.0), (leader.Start.X, leader.Start.Y, leader.End.X, leader.End.Y));
			// Only the first line of the note's text reaches the data handler, at the text anchor
			// (60,70).
			Assert.Equal(new[] { "Polished edge @10,5", "Chip here @60,70" }, texts);
			Assert.False(new DXFFile(TempFile(".dxf")).Read()); // no such file
		}

		[Fact]
		public void Dxf_OutlineArcsBecomeBulges_ClockwiseNegative_OpenOutlineKeepsItsEnd()
		{
			// A quarter circle of radius 10 about the origin, drawn once counterclockwise (normal
			// +z) and once clockwise (normal -z) between the same end points.
			var ccw = new BasicArc(new BasicPoint(10, 0), new BasicPoint(0, 10), new BasicPoint(0, 0), new BasicVector(0, 0, 1));
			var cw = new BasicArc(new BasicPoint(0, 10), new BasicPoint(10, 0), new BasicPoint(0, 0), new BasicVector(0, 0, -1));
			var read = WriteAndRead(f =>
			{
				f.WriteGeometry(Outline(Line(0, 0, 10, 0), ccw));
				f.WriteGeometry(Outline(cw));
			});
			// The outline ends at (0,10), not at its start (0,0), so it stays open and its end
			// point becomes a third vertex.
			var open = (DxfLwPolyline)read[0];
			Assert.False(open.Closed);
			// Bulge is the tangent of a quarter of the sweep. A 90° sweep gives tan(22.5°) ≈
			// 0.4142 on the vertex that starts the arc, while the line's vertex and the final end
			// vertex get 0.
			Assert.Equal(new[] { 0, System.Math.Round(System.Math.Tan(System.Math.PI / 8), 12), 0 }, open.Vertices.Select(v => System.Math.Round(v.Bulge, 12)).ToArray());
			// X is rounded because 10·cos 90° is not exactly zero in floating point.
			Assert.Equal((0.0, 10.0), (System.Math.Round(open.Vertices[2].Position.X, 9), open.Vertices[2].Position.Y));
			// The clockwise arc gives the same bulge with a negative sign.
			Assert.Equal(-System.Math.Round(System.Math.Tan(System.Math.PI / 8), 12), System.Math.Round(((DxfLwPolyline)read[1]).Vertices[0].Bulge, 12));
			// With no WriteLayer set, entities land on layer "0".
			Assert.Equal("0", read[0].Layer.Name);
		}

		/// <summary>
		/// A HardcopyBase as a program derives it, saving its pages where it is told.
		/// </summary>
		class Hardcopy : HardcopyBase
		{
			/// <summary>
			/// SavePagesTo fills pageTargets with one target per page. A target of name.png becomes
			/// name + "p" + index + ".png" for each page, as the asserts below open them.
			/// </summary>
			public List<string> SaveTo(string target)
			{
				List<string> pageTargets = null;
				SavePagesTo(target, ref pageTargets);
				return pageTargets;
			}
			/// <summary>
			/// DestroyPages drops the pages added so far. The second hardcopy test shows that the
			/// dropped bitmap is neither previewed nor saved.
			/// </summary>
			public void Destroy() { DestroyPages(); }
		}

		/// <summary>
		/// Closes the modal dialog of type T that this thread opens, once it is ready (or after 20 s),
		/// through its accept button when asked.
		/// </summary>
		static void CloseWhenShown<T>(Func<bool> ready, bool accept = false) where T : Form
		{
			// A WinForms timer ticks on this thread's message loop, which keeps running while the
			// modal dialog blocks the caller. That is why it must be started before the call that
			// shows the dialog.
			var timer = new Timer { Interval = 100 };
			DateTime until = DateTime.Now.AddSeconds(20);
			timer.Tick += (s, e) =>
			{
				// Only a visible form owned by this thread is picked up; InvokeRequired is true
				// for forms made on another thread.
				T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !f.InvokeRequired);
				// Waits until ready reports that the dialog has done its work, but acts anyway
				// once 20 s have passed.
				if (dialog != null && (ready() || DateTime.Now > until))
				{
					// The timer is disposed first, so no later tick acts on the same dialog or on
					// a later one.
					timer.Dispose();
					if (accept)
						dialog.AcceptButton.PerformClick();
					else
						dialog.Close();
				}
			};
			timer.Start();
		}

		[Fact]
		public void Hardcopy_TwoPagesPreviewed_AndSavedAsNumberedImageFiles()
		{
			using (var hardcopy = new Hardcopy())
			{
				var drawn = new List<string>();
				// Each handler gets the page size and a Graphics and records its colour, so the
				// test can tell that the preview drew both pages in order.
				foreach (Brush brush in new[] { Brushes.Red, Brushes.Blue })
					hardcopy.AddPage((width, height, g) =>
					{
						drawn.Add(brush == Brushes.Red ? "red" : "blue");
						g.FillRectangle(brush, 0, 0, 40, 40);
					});
				hardcopy.PrinterSettings = new PrinterSettings();
				// Counts as ready once both pages were drawn, so the preview is closed only after
				// rendering them.
				CloseWhenShown<PrintPreviewDialog>(() => drawn.Count >= 2);
				Assert.True(hardcopy.PrintPages(true));
				Assert.Equal(new[] { "red", "blue" }, drawn.Take(2));

				string folder = Path.GetDirectoryName(TempFile(""));
				string name = "slab" + Guid.NewGuid().ToString("N");
				var saved = hardcopy.SaveTo(Path.Combine(folder, name + ".png"));
				Assert.Equal(2, saved.Count);
				// Saved images take the printer's default page size. Each page's 40×40 square
				// shows at (10,10), while (100,100) lies outside it on white.
				var page = hardcopy.PrinterSettings.DefaultPageSettings.Bounds;
				foreach (var (i, colour) in new[] { (0, Color.Red), (1, Color.Blue) })
					using (var image = new Bitmap(Path.Combine(folder, name + "p" + i + ".png")))
					{
						Assert.Equal(page.Size, image.Size);
						Assert.Equal(colour.ToArgb(), image.GetPixel(10, 10).ToArgb());
						Assert.Equal(Color.White.ToArgb(), image.GetPixel(100, 100).ToArgb());
					}
			}
		}

		[Fact]
		public void Hardcopy_BitmapAndHandlerPages_EachPreviewedAndSavedUnderItsOwnNumber()
		{
			using (var hardcopy = new Hardcopy())
			{
				var drawn = new List<string>();
				hardcopy.AddPage(new Imaging.EditableBitmap(20, 20));
				// The 20×20 bitmap is dropped here and shows up in neither the preview nor the
				// saved files.
				hardcopy.Destroy();
				hardcopy.AddPage((width, height, g) => { drawn.Add("red"); g.FillRectangle(Brushes.Red, 0, 0, 40, 40); });
				hardcopy.PrinterSettings = new PrinterSettings();
				CloseWhenShown<PrintPreviewDialog>(() => drawn.Count >= 1);
				Assert.True(hardcopy.PrintPages(true));

				var page = new Imaging.EditableBitmap(200, 100);
				page.Fill(Color.Green);
				hardcopy.AddPage(page);
				// The pages are now a red handler page, a green bitmap page and a blue handler
				// page. drawn is cleared so only this preview's drawing counts.
				hardcopy.AddPage((width, height, g) => { drawn.Add("blue"); g.FillRectangle(Brushes.Blue, 0, 0, 40, 40); });
				drawn.Clear();
				CloseWhenShown<PrintPreviewDialog>(() => drawn.Count >= 2);
				Assert.True(hardcopy.PrintPages(true));
				Assert.Equal(new[] { "red", "blue" }, drawn.Take(2));

				string folder = Path.GetDirectoryName(TempFile(""));
				string name = "slab" + Guid.NewGuid().ToString("N");
				// Each page is saved under its own target. The numbering puts the green bitmap
				// page at 0, ahead of both handler pages, though the red handler page was added
				// first.
				Assert.Equal(3, hardcopy.SaveTo(Path.Combine(folder, name + ".png")).Distinct().Count());
				foreach (var (i, colour) in new[] { (0, Color.Green), (1, Color.Red), (2, Color.Blue) })
					using (var image = new Bitmap(Path.Combine(folder, name + "p" + i + ".png")))
						Assert.Equal(colour.ToArgb(), image.GetPixel(10, 10).ToArgb());
			}
		}

		[Fact]
		public void Hardcopy_BitmapPagesPrinted_OnePrinterPageEach()
		{
			// The printed output is looked for as a PDF file in a PDF folder under the user
			// profile. Files already there are noted, so only new ones count.
			string pdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
			var before = Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder) : new string[0];
			using (var hardcopy = new Hardcopy())
			{
				for (int i = 0; i < 2; i++)
				{
					var page = new Imaging.EditableBitmap(200, 100);
					page.Fill(i == 0 ? Color.Green : Color.Yellow);
					hardcopy.AddPage(page);
				}
				// With ready always true, the first visible form, the print dialog, is closed
				// without accepting.
				CloseWhenShown<Form>(() => true);
				Assert.False(hardcopy.PrintPages(false)); // the print dialog cancelled
				// This time the dialog's accept button is clicked and printing proceeds.
				CloseWhenShown<Form>(() => true, true);
				Assert.True(hardcopy.PrintPages(false));
				Assert.NotNull(hardcopy.PrinterSettings);
			}
			// The new PDF of two pages (other tests may print at the same time).
			Func<string, int> pages = pdf => System.Text.RegularExpressions.Regex.Matches(Encoding.ASCII.GetString(File.ReadAllBytes(pdf)), @"/Type\s*/Page\b").Count;
			bool printed = false;
			// Polls up to 100 times at 200 ms, about 20 s, since the PDF appears some time after
			// PrintPages returns.
			for (int wait = 0; wait < 100 && !printed; wait++)
			{
				System.Threading.Thread.Sleep(200);
				printed = Directory.Exists(pdfFolder) && Directory.GetFiles(pdfFolder).Except(before).Any(pdf => pages(pdf) == 2);
			}
			Assert.True(printed);
		}

		/// <summary>
		/// A small JPEG whose EXIF block (little-endian, IFD0 only) holds the given entries.
		/// </summary>
		static byte[] JpegWithExif(params (ushort tag, ushort type, uint count, byte[] data)[] entries)
		{
			var tiff = new MemoryStream();
			var w = new BinaryWriter(tiff);
			// The TIFF header is the byte-order mark, the fixed value 42, and the offset 8 of the
			// IFD, which follows the 8-byte header directly.
			w.Write(Encoding.ASCII.GetBytes("II"));
			w.Write((ushort)42);
			w.Write(8u);
			w.Write((ushort)entries.Length);
			// Values longer than 4 bytes are placed after the IFD: 8 header bytes, 2 for the
			// count, 12 per entry and 4 for the next-IFD offset. With five entries, this data area
			// starts at 74.
			uint dataAt = (uint)(8 + 2 + entries.Length * 12 + 4);
			var data = new MemoryStream();
			foreach (var e in entries)
			{
				w.Write(e.tag);
				w.Write(e.type);
				w.Write(e.count);
				// A value of up to 4 bytes sits in the entry itself, zero-padded to 4 bytes.
				if (e.data.Length <= 4)
					w.Write(e.data.Concat(new byte[4 - e.data.Length]).ToArray());
				else
				{
					// Offsets count from the start of the TIFF header. In the EXIF test the 8-byte
					// text lands at 74, the 8-byte rational at 82 and the 14-byte UTF-16 text at
					// 90.
					w.Write(dataAt + (uint)data.Length);
					data.Write(e.data, 0, e.data.Length);
				}
			}
			// A next-IFD offset of zero makes IFD0 the only directory.
			w.Write(0u);
			data.WriteTo(tiff);
			var plain = new MemoryStream();
			using (var bitmap = new Bitmap(8, 8))
				bitmap.Save(plain, ImageFormat.Jpeg);
			byte[] jpeg = plain.ToArray();
			// The APP1 segment length counts its own two length bytes and the six-byte "Exif\0\0"
			// tag, but not the marker.
			int length = 2 + 6 + (int)tiff.Length;
			// The segment goes right after the JPEG's first two bytes, the start-of-image marker,
			// with its length written high byte first.
			return jpeg.Take(2).Concat(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length })
				.Concat(Encoding.ASCII.GetBytes("Exif\0\0")).Concat(tiff.ToArray()).Concat(jpeg.Skip(2)).ToArray();
		}

		[Fact]
		public void Exif_TextIntegerAndRationalValues_TaggedStringHasNoName()
		{
			string path = TempFile(".jpg");
			// The entries hold an integer of type 4, text of type 2, an integer of type 3, the
			// rational 3/4 of type 5, and a UTF-16 string stored as type-1 bytes.
			File.WriteAllBytes(path, JpegWithExif(
				(0x0100, 4, 1, BitConverter.GetBytes(640u)),
				(0x010F, 2, 8, Encoding.ASCII.GetBytes("Slabcam\0")),
				(0x0112, 3, 1, BitConverter.GetBytes((ushort)6)),
				(0x011A, 5, 1, BitConverter.GetBytes(3u).Concat(BitConverter.GetBytes(4u)).ToArray()),
				(0x9C9B, 1, 14, Encoding.Unicode.GetBytes("Slab 7\0"))));
			using (var image = Image.FromFile(path))
			{
				var items = image.PropertyItems.ToDictionary(p => p.Id, p => new SwimErrorLog.ExifPropertyItem(p));
				// ToString drops the text's trailing null. Integers print in decimal, and the
				// rational prints as its quotient 0.75 in the current culture.
				Assert.Equal("Slabcam", items[0x010F].ToString());
				Assert.Equal("640", items[0x0100].ToString());
				Assert.Equal("6", items[0x0112].ToString());
				Assert.Equal(6u, items[0x0112].GetIntegerValue());
				Assert.Equal(0.75, items[0x011A].GetRationalValue());
				Assert.Equal(0.75.ToString(), items[0x011A].ToString());
				// ToTaggedString decodes the byte-type item as UTF-16 and keeps its null, while
				// ToString shows the same bytes as dash-separated hex. For the other types both
				// methods give the same text.
				Assert.Equal("Slab 7\0", items[0x9C9B].ToTaggedString());
				Assert.Equal("Slabcam", items[0x010F].ToTaggedString());
				Assert.Equal(0.75.ToString(), items[0x011A].ToTaggedString());
				Assert.Equal(BitConverter.ToString(Encoding.Unicode.GetBytes("Slab 7\0")), items[0x9C9B].ToString());
			}
		}

		[Fact]
		public void Csv_HeaderQuotedAndEmptyFields_MovedBackAndBoundAsList()
		{
			// After the header, record 1 has a quoted comma and doubled quotes, and record 2 has
			// an empty field and a quoted newline. A blank line follows, which is skipped, and
			// record 3 ends in an empty field.
			string csv = "Name,Material,Note\r\nSlab 1,\"Granite, polished\",\"said \"\"ok\"\"\"\r\nSlab 2,,\"two\nlines\"\r\n\r\nSlab 3,Marble,\r\n";
			using (var reader = new CachedCsvReader(new StringReader(csv), true))
			{
				Assert.Equal(new[] { "Name", "Material", "Note" }, reader.GetFieldHeaders());
				Assert.True(reader.ReadNextRecord());
				Assert.Equal(new[] { "Slab 1", "Granite, polished", "said \"ok\"" }, new[] { reader[0], reader[1], reader[2] });
				Assert.True(reader.ReadNextRecord());
				Assert.Equal(new[] { "Slab 2", "", "two\nlines" }, new[] { reader[0], reader[1], reader[2] });
				// CachedCsvReader keeps the records read so far, so it can go back. After
				// MoveToStart, the next read returns record 0 again.
				reader.MoveToStart();
				Assert.True(reader.ReadNextRecord());
				Assert.Equal((0L, "Slab 1"), (reader.CurrentRecordIndex, reader[0]));

				// Binding reads all records through the reader, and the skipped blank line leaves
				// three rows. The reader's current record stays at 0 afterwards.
				var rows = new BindingSource(reader, null);
				Assert.Equal(3, rows.Count);
				PropertyDescriptorCollection columns = rows.GetItemProperties(null);
				Assert.Equal("Marble", columns["Material"].GetValue(rows[2]));
				Assert.Equal("", columns["Note"].GetValue(rows[2]));
				Assert.Equal((0L, "Slab 1"), (reader.CurrentRecordIndex, reader[0]));
				// MoveTo takes a zero-based index: 2 is the last record, while 3 is past the end
				// and returns false, after which no record follows.
				Assert.True(reader.MoveTo(2));
				Assert.Equal("Slab 3", reader[0]);
				Assert.False(reader.MoveTo(3));
				Assert.False(reader.ReadNextRecord());
			}
		}

		[Fact]
		public void Csv_MissingFieldOrUnclosedQuote_IsAnError()
		{
			// The header promises two fields but the record has only one.
			using (var reader = new CachedCsvReader(new StringReader("a,b\n1\n"), true))
				Assert.Throws<FormatException>(() => reader.ReadNextRecord());
			// Read without headers; the quote opened before b never closes.
			using (var reader = new CachedCsvReader(new StringReader("a,\"b\n"), false))
				Assert.Throws<FormatException>(() => reader.ReadNextRecord());
		}

		[Fact]
		public void LibraryExample_StoresTwoSlabsAndPrintsTheOneAFilterPicks()
		{
			string server = DatabaseTests.Server;
			// The example is a built .NET Framework executable, run under mono with the server
			// address as its argument.
			string exe = Path.Combine(ProgramRunner.RepoRoot, "examples", "SlabLibExample", "bin", "Debug", "net48", "SlabLibExample.exe");
			var (code, output) = ProgramRunner.Run(new Dictionary<string, string>(), "", "mono", exe, server);
			// The output is passed as the assert message, so a failure shows what the program
			// printed.
			Assert.True(code == 0, output);
			// Dots in the address are escaped so the pattern matches them literally.
			Assert.Matches("^set up the database Example\\w+ on " + server.Replace(".", "\\.") + "\n", output);
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, "\nstored slab [-0-9a-f]{36}: ").Count);
			// Two slabs are stored and the filter on COLOR matching "blue" picks one of them. The
			// trailing $ requires this to be the end of the output.
			Assert.Matches("\n1 of 2 slabs have \"blue\" in their COLOR:\npicked slab [-0-9a-f]{36}: COLOR Blue Pearl, PRODUCT_WIDTH 3000 mm\n$", output);
		}
	}
}

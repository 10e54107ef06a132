/*
 * Tests the label canvas, SVG label templates, the slab label form, Code128 encoding and two small
 * dialogs, all in one collection that runs without parallel threads. Canvas tests build a 200 by
 * 100 canvas with a photo, a text and a box element, then draw it into a bitmap of the same size.
 * Element coordinates are therefore pixel coordinates, and the assertions probe those pixels.
 * Template tests write SVG files into a Labels folder and fill them by element id, either through
 * the control directly or through the form reading a slab. Modal dialogs are answered by
 * WhenShown, which must be armed before the call that blocks in ShowDialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using GarviZo.Unit;
using GenCode128;
using SlabLib;
using ValtaVel;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Mono's WinForms and GDI+ do not bear dialogs on several test threads at once: these tests
	/// run alone, after the parallel ones.
	/// </summary>
	[CollectionDefinition("Forms alone", DisableParallelization = true)]
	public class FormsAlone
	{
	}

	/// <summary>
	/// The label canvas, SVG label templates, the label form, Code128 and the small dialogs.
	/// </summary>
	[Collection("Forms alone")]
	public class LabelTests
	{
		/// <summary>
		/// Runs the action on the first open form of type T once it shows (a modal dialog), from
		/// that dialog's own message loop.
		/// </summary>
		public static void WhenShown<T>(Action<T> action) where T : Form
		{
			// A WinForms timer ticks on the thread's message loop, so it keeps firing inside the
			// modal loop that ShowDialog runs; every 50 ms it looks for a visible form of type T.
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				// Only a visible form counts, so ticks before the dialog appears return and wait
				// for the next one.
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null)
					return;
				// Stopped and disposed before the action runs, so the action runs once even if it
				// opens another modal loop in which the timer could tick again.
				timer.Stop();
				timer.Dispose();
				action(form);
			};
			timer.Start();
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches all descendants by control name; Single throws unless exactly one control
			// matches, and the cast throws if that control is not a T, so a renamed or duplicated
			// control fails the test at once.
			return (T)parent.Controls.Find(name, true).Single();
		}

		static Color At(Bitmap b, int x, int y) { return Color.FromArgb(b.GetPixel(x, y).ToArgb()); }

		static Canvas LabelCanvas()
		{
			// A unique file name in the temp folder keeps runs from sharing the picture; the 4 by
			// 4 blue image is what the photo element shows, and the tests look for blue inside it.
			string picture = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			using (var b = new Bitmap(4, 4))
			{
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(Color.Blue);
				b.Save(picture);
			}
			// Element order photo, name, frame is relied on by the tests that index Elements[1]
			// and Elements[2]; the name text starts empty and is filled through SetElementData,
			// and the frame fill has alpha 128, half transparent green.
			var canvas = new Canvas { NaturalSize = new SizeF(200, 100) };
			canvas.Elements.Add(new ImageElement("photo", picture, new RectangleF(0, 0, 50, 50)));
			canvas.Elements.Add(new TextElement("name", "", new SolidBrush(Color.Black), new Font(FontFamily.GenericSansSerif, 20), new RectangleF(60, 0, 140, 50)));
			canvas.Elements.Add(new ShapeElement("frame", ShapeElement.Shapes.Box, Color.Red, Color.FromArgb(128, 0, 255, 0), new RectangleF(100, 60, 80, 30)) { PenWidth = 3 });
			return canvas;
		}

		static Bitmap Draw(Canvas canvas)
		{
			// Same size as the canvas's NaturalSize, so the render maps canvas units one to one
			// onto pixels; the white background is what unpainted probes read.
			var b = new Bitmap(200, 100);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.Clear(Color.White);
				canvas.Render(g);
			}
			return b;
		}

		[Fact]
		public void Canvas_DrawsItsElementsWithTheirData_AndReadsBackFromXml()
		{
			Canvas canvas = LabelCanvas();
			canvas.SetElementData("name", "GRANITE");
			Canvas back = AttributedGeometryTests.XmlRoundTrip(canvas, out _);
			Assert.Equal(new SizeF(200, 100), back.NaturalSize);
			Assert.Equal(new[] { "photo", "name", "frame" }, back.Elements.Select(e => e.ID));
			var frame = (ShapeElement)back.Elements[2];
			Assert.Equal(Color.Red.ToArgb(), frame.PenColor.ToArgb());
			Assert.Equal(128, frame.FillColor.A);
			Assert.Equal("GRANITE", ((TextElement)back.Elements[1]).Contents);
			// Both the built canvas and the one read back from XML must draw the same pixels.
			foreach (Canvas c in new[] { canvas, back })
				using (Bitmap b = Draw(c))
				{
					// (25,25) lies inside the photo at 0,0 sized 50 by 50; (100,75) lies on the
					// frame's left edge x = 100, drawn with the red pen 3 wide.
					Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(25, 25).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), b.GetPixel(100, 75).ToArgb());
					// Half transparent green over white blends to about (127, 255, 127), so every
					// channel above 120 shows the fill was drawn and blended, neither opaque green
					// nor missing.
					Color fill = b.GetPixel(140, 75);
					Assert.True(fill.G > 120 && fill.R > 120 && fill.B > 120, fill.ToString());
					// The text box spans x 60..200 and y 0..50; more than 50 dark pixels there
					// shows GRANITE was drawn.
					int dark = Dark(b, new Rectangle(60, 0, 140, 50));
					Assert.True(dark > 50, "text drawn: " + dark);
				}
		}

		[Fact]
		public void Elements_TakeTheirData_TurnByTheirAngle_AndDispose()
		{
			Canvas canvas = LabelCanvas();
			var frame = (ShapeElement)canvas.Elements[2];
			// The frame takes a colour as its data and the photo takes a bitmap, which replaces
			// the blue file picture.
			canvas.SetElementData("frame", Color.Black);
			canvas.SetElementData("photo", new Bitmap(2, 2));
			// A quarter turn about the box's centre (140,75) turns the 80 by 30 box into 30 by 80,
			// spanning x 125..155, so (140,75) stays inside while (105,75), inside before, now
			// reads white.
			frame.Angle = new Degree(Math.PI / 2);
			using (Bitmap b = Draw(canvas))
			{
				Assert.Equal(Color.Black.ToArgb(), b.GetPixel(140, 75).ToArgb());
				Assert.Equal(Color.White.ToArgb(), b.GetPixel(105, 75).ToArgb());
				Assert.NotEqual(Color.Blue.ToArgb(), b.GetPixel(25, 25).ToArgb());
			}
			frame.Dispose();
			Assert.True(frame.Disposed);
		}

		/// <summary>
		/// An SVG label with a white background, a text element with id Name at x 5 and baseline
		/// 40, and an unfilled rect with id Photo at 120,10, 70 by 70, that receives a picture; the
		/// ids are the keys that data is filled by.
		/// </summary>
		public const string Template = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\">"
			+ "<rect width=\"200\" height=\"100\" fill=\"white\"/><text id=\"Name\" x=\"5\" y=\"40\" font-size=\"30\" fill=\"black\">NAME</text>"
			+ "<rect id=\"Photo\" x=\"120\" y=\"10\" width=\"70\" height=\"70\" fill=\"none\"/></svg>";

		/// <summary>
		/// Dark pixels of the bitmap in the rectangle.
		/// </summary>
		public static int Dark(Bitmap b, Rectangle r)
		{
			// Walks every x, then every y of the rectangle with GetPixel and counts pixels whose
			// red and green are both under 100, which black text meets and white never does; a 115
			// by 100 rectangle costs 11500 GetPixel calls.
			return Enumerable.Range(r.X, r.Width).SelectMany(x => Enumerable.Range(r.Y, r.Height).Select(y => b.GetPixel(x, y))).Count(p => p.R < 100 && p.G < 100);
		}

		[Fact]
		public void SvgTemplate_FilledByElementId_DrawnWithItsPicture_AndSaved()
		{
			// The control reads templates from the Labels folder under its DataDirectory, so
			// small.label opens by name alone.
			string folder = ProgramRunner.NewFolder();
			Directory.CreateDirectory(Path.Combine(folder, "Labels"));
			File.WriteAllText(Path.Combine(folder, "Labels", "small.label"), Template);
			// Blue rows 0..4 and red rows 5..9, stretched over the 70 high Photo rect from y 10:
			// the red half starts near y 45, so (155,25) reads blue and (155,65) reads red.
			var photo = new Bitmap(10, 10);
			using (Graphics g = Graphics.FromImage(photo))
			{
				g.Clear(Color.Blue);
				g.FillRectangle(Brushes.Red, 0, 5, 10, 5);
			}
			using (var control = new CustomFormControl(false, new PelleVio.FileHelper { DataDirectory = folder }))
			{
				control.OpenFile("small.label");
				Assert.Equal(200, control.NaturalWidth);
				// Keys match element ids; Missing has no element and is passed over without
				// failing.
				control.SetData(new System.Collections.Generic.Dictionary<string, object> { ["Name"] = "IIIIII", ["Photo"] = photo, ["Missing"] = 1 });
				using (var b = new Bitmap(control.NaturalWidth, control.NaturalHeight))
				{
					using (Graphics g = Graphics.FromImage(b))
						control.Render(g);
					Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(155, 25).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), b.GetPixel(155, 65).ToArgb());
					// (155,5) lies above the Photo rect and shows the template's white background.
					Assert.Equal(Color.White.ToArgb(), b.GetPixel(155, 5).ToArgb());
					Assert.True(Dark(b, new Rectangle(0, 0, 115, 100)) > 50);
				}
				string saved = Path.Combine(folder, "filled.svg");
				// The saved SVG carries the filled text in place of NAME.
				control.SaveAs(saved);
				Assert.Contains(">IIIIII</text>", File.ReadAllText(saved));
				// Rotate swaps the natural width and height, so 200 by 100 becomes 100 by 200.
				control.Rotate = true;
				Assert.Equal(new Size(100, 200), new Size(control.NaturalWidth, control.NaturalHeight));
			}
		}

		/// <summary>
		/// A new database with the labels small (fields COLOR and Image) and other.
		/// </summary>
		static string LabelDatabase()
		{
			string connection = DatabaseTests.CreateDatabase(out string dataDirectory);
			string labels = Path.Combine(dataDirectory, "Labels");
			Directory.CreateDirectory(labels);
			// small gets the ids COLOR and Image, so the form fills it from the slab's fields of
			// those names; other keeps Name and Photo.
			File.WriteAllText(Path.Combine(labels, "small.label"), Template.Replace("\"Name\"", "\"COLOR\"").Replace("\"Photo\"", "\"Image\""));
			File.WriteAllText(Path.Combine(labels, "other.label"), Template);
			return connection;
		}

		[Fact]
		public void SlabLabelForm_ListsTheLabels_FillsTheChosenOneFromTheSlab_PrintsIt_AndKeepsTheDefault()
		{
			string connection = LabelDatabase();
			// Printing is detected by counting files in the PDF folder under the user's Personal
			// folder before and after the dialog is accepted.
			string pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");
			int printed = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs).Length : 0;
			using (var db = new ServiceContracts.GallevanDBDataContext(connection))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), Guid.NewGuid());
				DatabaseSlabTests.Trace(slab);
				slab.SetSlabtributeAsText("COLOR", "IIIIII", false);
				using (var form = new SlabLabelForm(db.GetConnectionParameters(), slab))
				{
					// The list holds the .label file names without their extension, sorted, and
					// other is chosen at first.
					Assert.Equal(new[] { "other", "small" }, Find<ComboBox>(form, "cboLabel").Items.Cast<object>().Select(i => i.ToString()));
					Assert.Equal("other", form.SelectedLabel);
					form.SelectedLabel = "small";
					var label = Find<CustomFormControl>(form, "customFormControl");
					// Without the picture, (155,45) in the Image rect stays white; with
					// chkIncludeImage checked, something is drawn there, and the text from COLOR
					// renders either way.
					foreach (bool withPicture in new[] { false, true })
						using (var b = new Bitmap(label.NaturalWidth, label.NaturalHeight))
						{
							Find<CheckBox>(form, "chkIncludeImage").Checked = withPicture;
							using (Graphics g = Graphics.FromImage(b))
								label.Render(g);
							Assert.True(Dark(b, new Rectangle(0, 0, 115, 100)) > 50);
							Assert.Equal(!withPicture, b.GetPixel(155, 45).ToArgb() == Color.White.ToArgb());
						}
					// The checked use-as-default box stores small, which a form opened with the
					// third argument true then selects.
					Find<CheckBox>(form, "chkUseAsDefault").Checked = true;
					WhenShown<SlabLabelForm>(f => Find<Button>(f, "btnOK").PerformClick());
					Assert.Equal(DialogResult.OK, form.ShowDialog());
				}
				using (var form = new SlabLabelForm(db.GetConnectionParameters(), slab, true))
					Assert.Equal("small", form.SelectedLabel);
			}
			// Polls up to 100 times 200 ms, about 20 seconds, for a file count above the earlier
			// one; the Exists check comes first, so GetFiles is not called before the folder
			// appears.
			for (int i = 0; i < 100 && (!Directory.Exists(pdfs) || Directory.GetFiles(pdfs).Length == printed); i++)
				System.Threading.Thread.Sleep(200);
			Assert.True(Directory.GetFiles(pdfs).Length > printed, "a PDF printed");
		}

		[Fact]
		public void SlabLabelForm_ChoosesAndKeepsTheSlabsOwnLabel_OrTheDefaultWhenChangingIt()
		{
			using (var db = new ServiceContracts.GallevanDBDataContext(LabelDatabase()))
			{
				DatabaseSlab slab = DatabaseSlabTests.NewSlab(db, new SlabtributeDefinitionSet(db), Guid.NewGuid());
				// The slab's own label is small, held in the label-typed text field SLAB_LABEL,
				// while the user's stored default is other.
				slab.SetCustomSlabtribute(new SlabLib.Slabtributes.SlabtributeText("SLAB_LABEL", false, false, true, SlabLib.Slabtributes.Slabtribute.FieldTypes.Label, "small"));
				new UserDataStorage(db, db.FileHelper).SetUserDataString(UserDataID.DefaultLabel, "other");
				// With true, the form takes the stored default over the slab's own label; without
				// it, the form takes the slab's label.
				using (var form = new SlabLabelForm(db.GetConnectionParameters(), slab, true))
					Assert.Equal("other", form.SelectedLabel);
				using (var form = new SlabLabelForm(db.GetConnectionParameters(), slab))
				{
					Assert.Equal("small", form.SelectedLabel);
					form.SelectedLabel = "other";
					WhenShown<SlabLabelForm>(f => Find<Button>(f, "btnOK").PerformClick());
					// Accepting with other selected writes other back into the slab's SLAB_LABEL.
					form.ShowDialog();
				}
				Assert.Equal("other", slab.GetSlabtributeAsText("SLAB_LABEL"));

				// The buttons beside the label list rename, duplicate and delete a template; the list
				// follows, sorted by label name.
				using (var form = new SlabLabelForm(db.GetConnectionParameters(), slab))
				{
					// Shown without a modal loop, so each button's QuestionForm runs its own
					// dialog loop, in which WhenShown types the name and accepts.
					form.Show();
					var list = Find<ComboBox>(form, "cboLabel");
					Func<string> names = () => string.Join(",", list.Items.Cast<object>());
					WhenShown<QuestionForm>(f => { Find<TextBox>(f, "answer").Text = "other-wide"; f.AcceptButton.PerformClick(); });
					Find<Button>(form, "btnDuplicateComboboxItem").PerformClick();
					// The copy of the selected other is named other-wide, joins the list in sorted
					// order and becomes selected.
					Assert.Equal(("other,other-wide,small", "other-wide"), (names(), form.SelectedLabel));
					WhenShown<QuestionForm>(f => { Find<TextBox>(f, "answer").Text = "renamed"; f.AcceptButton.PerformClick(); });
					Find<Button>(form, "RenameComboboxItems").PerformClick();
					Assert.Equal(("other,renamed,small", "renamed"), (names(), form.SelectedLabel));
					// Deleting the selected renamed leaves other selected.
					Find<Button>(form, "btnDeleteComboboxItem").PerformClick();
					Assert.Equal(("other,small", "other"), (names(), form.SelectedLabel));
				}
			}
		}

		[Fact]
		public void Code128_StartsInTheSetTheTextNeeds_ShiftsOrSwitches_AndChecks()
		{
			// "AB": set B (either set serves), A=33 B=34, check (104 + 33 + 2*34) % 103 = 102.
			Assert.Equal(new[] { 104, 33, 34, 102, 106 }, new Code128Content("AB").Codes);
			// A tab first needs set A (tab = 73).
			Assert.Equal(new[] { 103, 73, 33, (103 + 73 + 2 * 33) % 103, 106 }, new Code128Content("\tA").Codes);
			// One lower-case letter in set A is shifted, two switch to B.
			Assert.Equal(new[] { 103, 73, 98, 65, 73, (103 + 73 + 2 * 98 + 3 * 65 + 4 * 73) % 103, 106 }, new Code128Content("\ta\t").Codes);
			// Here 103 + 73 + 200 + 195 + 264 = 835, and 835 % 103 = 11 is the check symbol.
			Assert.Equal(new[] { 103, 73, 100, 65, 66, (103 + 73 + 2 * 100 + 3 * 65 + 4 * 66) % 103, 106 }, new Code128Content("\tab").Codes);
			// A character outside every set is refused with ArgumentException rather than encoded.
			Assert.Throws<ArgumentException>(() => new Code128Content("é"));
		}

		[Fact]
		public void QuestionForm_ReturnsTheTypedAnswer_TheDefault_OrNullWhenCancelled()
		{
			// Each WhenShown is armed before GetAnswer blocks on its dialog.
			WhenShown<QuestionForm>(f => { Find<TextBox>(f, "answer").Text = "Slab 7"; f.AcceptButton.PerformClick(); });
			Assert.Equal("Slab 7", QuestionForm.GetAnswer("Name?"));
			WhenShown<QuestionForm>(f => f.AcceptButton.PerformClick());
			Assert.Equal("default", QuestionForm.GetAnswer("Name?", "default"));
			WhenShown<QuestionForm>(f => f.CancelButton.PerformClick());
			// Cancelling returns null even when a default is given.
			Assert.Null(QuestionForm.GetAnswer("Name?", "default"));
		}

		[Fact]
		public void SetOriginForm_AnswersOkOrCancel()
		{
			foreach (bool ok in new[] { true, false })
				using (var form = new SetOriginForm { AdjustOrigin = true })
				{
					// ok is a fresh variable on each pass, so each dialog presses the button for
					// its own pass; either way AdjustOrigin stays as set.
					WhenShown<SetOriginForm>(f => (ok ? f.AcceptButton : f.CancelButton).PerformClick());
					Assert.Equal(ok ? DialogResult.OK : DialogResult.Cancel, form.ShowDialog());
					Assert.True(form.AdjustOrigin);
				}
		}
	}
}

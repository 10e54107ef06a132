/*
 * Drives the library's WinForms controls on real, shown forms and checks what they compute, raise
 * and paint. Each test builds a control and hands it to OnForm with a job. The job then reaches
 * into the control through reflection: Raise calls its protected On... handlers and Field reads
 * its private child controls, so the control reacts as it would to real input with no user
 * present. Painting is checked through DrawToBitmap or a screen copy by comparing single pixel
 * colours, not whole images. The parser tests at the end need no form, while Splash and the unit
 * settings keep static state that outlives one test.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarviZo;
using RenveNex;
using Xunit;
using UnitSelection = GarviZo.Measurement.UnitSelection;
using MeasurementType = GarviZo.Measurement.MeasurementType;

namespace Tests
{
	/// <summary>
	/// The library's WinForms controls, each on a shown form (Xvfb under the test command). Mouse
	/// and key input is raised through the controls' own On... methods, as the window system does.
	/// </summary>
	public class ControlsTests
	{
		/// <summary>
		/// Shows the control on a form, runs the job, then closes the form.
		/// </summary>
		static void OnForm(Control control, Action job)
		{
			// A fixed 400 by 300 client area gives docked controls, and the pixel positions the
			// tests use, a known size. The using block disposes the form and its child controls
			// even when an assertion throws inside the job and Close is skipped.
			using (var form = new Form { ClientSize = new Size(400, 300) })
			{
				form.Controls.Add(control);
				form.Show();
				// Pumping messages after Show lets the handles, layout and first paint happen
				// before the job reads sizes or pixels.
				Application.DoEvents();
				job();
				// Pumps again so that messages the job queued, such as repaints or marshalled
				// calls, are handled before the form closes.
				Application.DoEvents();
				form.Close();
			}
		}

		/// <summary>
		/// Raises an input event on a control through its protected On... method.
		/// </summary>
		static void Raise(Control control, string on, EventArgs e)
		{
			// The handler is looked up by name and by the argument's runtime type. A wrong name
			// gives null, and the Invoke call then throws a NullReferenceException. An exception
			// thrown inside the handler reaches the test wrapped in a TargetInvocationException.
			control.GetType().GetMethod(on, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		/// <summary>
		/// Only private fields declared on the owner's own runtime type are found, not those of its
		/// base classes. A missing name ends in a NullReferenceException, and a field of another
		/// type fails the cast.
		/// </summary>
		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>
		/// Builds a single left-button press at (x, y). Since y defaults to 5, most calls pass only
		/// the x position.
		/// </summary>
		static MouseEventArgs Mouse(int x, int y = 5)
		{
			return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
		}

		[Fact]
		public void Slider_DragSetsTheClampedValue_RaisesItsEvents_AndDrawsTheGradient()
		{
			var slider = new Slider();
			int changing = 0, changed = 0, property = 0;
			string name = null;
			slider.OnTickValueChanging += s => changing++;
			slider.OnTickValueChanged += s => changed++;
			slider.PropertyChanged += (s, e) => { property++; name = e.PropertyName; };
			OnForm(slider, () =>
			{
				// Values set in code are clamped to 0..100, so 150 reads back as 100 and -5 as 0.
				slider.TickValue = 150;
				Assert.Equal(100, slider.TickValue);
				slider.TickValue = -5;
				Assert.Equal(0, slider.TickValue);
				slider.TickValue = 40;
				Assert.Equal(40, slider.TickValue);

				// The drag goes to the private inner panel, which takes the mouse, rather than to
				// the slider itself.
				var panel = Field<Control>(slider, "_panel1");
				// Pressing at x 17, moving to 85 and releasing there leaves the value at 50. A
				// second press at 100 with a release at 400, past the panel's right side, clamps
				// to 100.
				Raise(panel, "OnMouseDown", Mouse(17));
				Raise(panel, "OnMouseMove", Mouse(85));
				Raise(panel, "OnMouseUp", Mouse(85));
				Assert.Equal(50, slider.TickValue);
				Raise(panel, "OnMouseDown", Mouse(100));
				Raise(panel, "OnMouseUp", Mouse(400));
				Assert.Equal(100, slider.TickValue);
				// Five mouse calls and two releases give five changing and two changed events.
				// PropertyChanged fires at least five times, and the last one names TickValue.
				Assert.Equal(5, changing);
				Assert.Equal(2, changed);
				Assert.True(property >= 5);
				Assert.Equal("TickValue", name);

				// The drawn panel has different colours at x 30 and x 150 on one row, which a
				// plain fill would not give.
				using (var bitmap = new Bitmap(panel.Width, panel.Height))
				{
					panel.DrawToBitmap(bitmap, new Rectangle(0, 0, panel.Width, panel.Height));
					Assert.NotEqual(bitmap.GetPixel(30, 12), bitmap.GetPixel(150, 12));
				}

				// On the screen the label-and-image table keeps its size across repaints and lets
				// the gradient, the thumb (at 0, the left edge) and the text show through.
				var table = Field<Control>(slider, "tableLayoutPanel1");
				int width = table.Width;
				slider.TickValue = 0;
				for (int i = 0; i < 5; i++)
					panel.Refresh();
				Assert.Equal(width, table.Width);
				// Copies the pixels the window system actually shows for the panel, so the way the
				// table overlaps the drawn panel is captured as well.
				Func<Bitmap> screen = () =>
				{
					var b = new Bitmap(panel.Width, panel.Height);
					using (var g = Graphics.FromImage(b))
						g.CopyFromScreen(panel.PointToScreen(Point.Empty), Point.Empty, b.Size);
					return b;
				};
				using (Bitmap before = screen())
				{
					// Pixel (3, 5) falls on the thumb and must not be white. On row 12, x 40 and x
					// 150 must still differ where the gradient shows through.
					Assert.NotEqual(Color.White.ToArgb(), before.GetPixel(3, 5).ToArgb());
					Assert.NotEqual(before.GetPixel(40, 12), before.GetPixel(150, 12));
					// A value set in code moves the thumb (to x 152) on the screen.
					slider.TickValue = 90;
					// The repaint runs through the message loop, so messages are pumped before the
					// second capture.
					Application.DoEvents();
					// More than six of the twelve columns from x 146 to 157 on row 4 must change,
					// which is a thumb-sized change around x 152.
					using (Bitmap after = screen())
						Assert.True(Enumerable.Range(146, 12).Count(x => before.GetPixel(x, 4) != after.GetPixel(x, 4)) > 6);
				}

				// Images turned on once the slider is shown show at their size, and the table
				// keeps its new size across repaints.
				slider.ImageLeft = new Bitmap(16, 16);
				slider.ImageRight = new Bitmap(16, 16);
				slider.ShowLeftImage = slider.ShowRightImage = true;
				// The first repaints let the table settle to its new width. Only then is the width
				// read, and one more repaint must keep it.
				for (int i = 0; i < 3; i++)
					panel.Refresh();
				width = table.Width;
				panel.Refresh();
				Assert.Equal(width, table.Width);
				Assert.Equal(new Size(16, 16), Field<Control>(slider, "leftImageBox").Size);
				Assert.Equal(new Size(16, 16), Field<Control>(slider, "rightImageBox").Size);
			});
		}

		/// <summary>
		/// Stores values in millimetres and shows them in feet and inches. Each call returns a
		/// fresh box, so no test shares one.
		/// </summary>
		static TextBoxUnits Box()
		{
			return new TextBoxUnits { InternalUnits = UnitSelection.Millimeters, DisplayUnits = UnitSelection.EnglishArchitectural };
		}

		[Fact]
		public void TextBoxUnits_TypedTextGivesTheMeasurement_AndAValueShowsInDisplayUnits()
		{
			var box = Box();
			int changes = 0;
			box.ValueChanged += (s, e) => changes++;
			OnForm(box, () =>
			{
				// Each text means 30 inches: as feet and inches, as a bare number read as inches
				// under the architectural display, and as explicit millimetres. Each gives 30 ×
				// 25.4 = 762 mm.
				foreach (string typed in new[] { "2' 6\"", "30", "762 mm" })
				{
					QuickSlabTests.Type(box, typed);
					// The box keeps the text exactly as typed, while the value is converted to the
					// internal millimetres.
					Assert.Equal(typed, box.UnformattedDisplayValue);
					Assert.Equal(UnitSelection.Millimeters, box.Value.Units);
					Assert.Equal(762, box.Value.Value, 6);
				}
				// Only a lower bound of one event per typed text is checked, so extra ValueChanged
				// events while typing do not fail the test.
				Assert.True(changes >= 3);
				// While the box has focus the typed text stays as it is. Moving focus to the form
				// reformats it in the display units.
				Assert.Equal("762 mm", box.Lines[0]);
				box.Parent.Focus();
				Assert.Equal("2' 6\"", box.Lines[0]);

				// 914.4 mm is 36 inches, which shows as 3 feet 0 inches. Switching the display to
				// millimetres rewrites the shown line at once.
				box.Value = new Measurement(914.4, UnitSelection.Millimeters, MeasurementType.Length);
				Assert.Equal("3' 0\"", box.Text);
				Assert.Equal("3' 0\"", box.Lines[0]);
				box.DisplayUnits = UnitSelection.Millimeters;
				Assert.Equal("914.4 mm", box.Lines[0]);
			});
		}

		[Fact]
		public void TextBoxUnits_TextThatDoesNotParse_GivesAnEmptyMeasurement_AndArchitecturalIsKeptInFeet()
		{
			var box = Box();
			OnForm(box, () =>
			{
				box.Text = "762 mm";
				Assert.Equal(762, box.Value.Value, 6);
				// Text with no readable number gives a value of 0, still in millimetres, instead
				// of throwing.
				box.Text = "two feet";
				Assert.Equal(0, box.Value.Value);
				Assert.Equal(UnitSelection.Millimeters, box.Value.Units);

				// With architectural internal units the value is kept in decimal feet, so 2 feet 6
				// inches is stored as 2.5.
				box.InternalUnits = UnitSelection.EnglishArchitectural;
				box.Text = "2' 6\"";
				Assert.Equal(UnitSelection.FeetDecimal, box.Value.Units);
				Assert.Equal(2.5, box.Value.Value, 9);
			});
		}

		[Fact]
		public void TextBoxUnitsColumn_EditingACellCommitsTheMeasurement_InTheCellsUnits()
		{
			var grid = new DataGridView { Dock = DockStyle.Fill };
			var column = new TextBoxUnitsColumn();
			// Units set on the column's cell template reach each new cell and are kept when the
			// column is cloned.
			var template = (TextBoxUnitsCell)column.CellTemplate;
			template.InternalUnits = UnitSelection.Millimeters;
			template.DisplayUnits = UnitSelection.EnglishArchitectural;
			grid.Columns.Add(column);
			OnForm(grid, () =>
			{
				grid.Rows.Add();
				var cell = (TextBoxUnitsCell)grid[0, 0];
				Assert.Equal(UnitSelection.EnglishArchitectural, cell.DisplayUnits);
				Assert.Equal(UnitSelection.Millimeters, ((TextBoxUnitsCell)((DataGridViewColumn)column.Clone()).CellTemplate).InternalUnits);

				grid.CurrentCell = cell;
				// BeginEdit(true) must succeed and hand over a TextBoxUnits as the editor. Paste
				// then replaces all of the selected text.
				Assert.True(grid.BeginEdit(true));
				var editor = Assert.IsAssignableFrom<TextBoxUnits>(grid.EditingControl);
				editor.SelectAll();
				editor.Paste("2' 6\"");
				Assert.True(grid.EndEdit());
				// The committed cell value is a Measurement of 762 in millimetres, while the
				// formatted value shows it as feet and inches again.
				var m = Assert.IsType<Measurement>(cell.Value);
				Assert.Equal(762, m.Value, 6);
				Assert.Equal(UnitSelection.Millimeters, m.Units);
				Assert.Equal("2' 6\"", cell.FormattedValue);

				// Shown in decimal feet, the typed measurement is committed, not the rounded text.
				cell.DisplayUnits = UnitSelection.FeetDecimal;
				Assert.True(grid.BeginEdit(true));
				editor = Assert.IsAssignableFrom<TextBoxUnits>(grid.EditingControl);
				editor.SelectAll();
				editor.Paste("3' 4\"");
				Assert.True(grid.EndEdit());
				// 3' 4" is 40 × 25.4 = 1016 mm exactly. Any rounded decimal-feet text would land
				// off 1016 at six decimal places.
				Assert.Equal(1016, ((Measurement)cell.Value).Value, 6);
			});
		}

		[Fact]
		public void ComboBoxUnits_PickAUnitAndAValue()
		{
			var combo = new ComboBoxUnits { InternalUnits = UnitSelection.Millimeters };
			OnForm(combo, () =>
			{
				combo.Items.Add(new Measurement(20, UnitSelection.Millimeters, MeasurementType.Length));
				combo.Items.Add(new Measurement(30, UnitSelection.Millimeters, MeasurementType.Length));
				// 30 mm is 1.1811 inches, shown with three decimals as 1.181 in. Item texts follow
				// display units chosen after the items were added.
				combo.DisplayUnits = UnitSelection.InchesDecimal;
				Assert.Equal("1.181 in", combo.GetItemText(combo.Items[1]));
				combo.SelectedIndex = 1;
				// Value stays in internal millimetres whatever unit is shown.
				Assert.Equal(30, combo.Value.Value);
				Assert.Equal("1.181 in", combo.Text);
				combo.DisplayUnits = UnitSelection.Millimeters;
				Assert.Equal("30 mm", combo.Text);
				// Typed text is parsed with its own unit, so 1 m gives 1000 mm.
				combo.Text = "1 m";
				Assert.Equal(1000, combo.Value.Value, 9);
			});
		}

		[Fact]
		public void CalendarColumn_EditingADateCommitsIt()
		{
			var grid = new DataGridView { Dock = DockStyle.Fill };
			grid.Columns.Add(new CalendarColumn());
			OnForm(grid, () =>
			{
				grid.Rows.Add(new DateTime(2020, 1, 2));
				grid.CurrentCell = grid[0, 0];
				// The editing control is a DateTimePicker that starts at the cell's date. The date
				// picked there is what EndEdit writes back to the cell.
				Assert.True(grid.BeginEdit(true));
				var picker = Assert.IsAssignableFrom<DateTimePicker>(grid.EditingControl);
				Assert.Equal(new DateTime(2020, 1, 2), picker.Value);
				picker.Value = new DateTime(2021, 3, 4);
				Assert.True(grid.EndEdit());
				Assert.Equal(new DateTime(2021, 3, 4), grid[0, 0].Value);
			});
		}

		[Fact]
		public void UnitSettings_KeepTheForcedUnitsOfEachNamedBox()
		{
			var first = Box();
			first.Name = "thickness";
			OnForm(first, () =>
			{
				// Focus, a change of display unit and then focus leaving together make the box
				// record its forced unit under its name and measurement type.
				first.Focus();
				first.DisplayUnits = UnitSelection.Millimeters;
				first.Parent.Focus();
			});
			// The settings object is static and outlives the form, so the entry is still there for
			// the next box.
			Assert.Contains("thickness.Length=Millimeters", TelbeRo.Properties.Settings.Default.ForcedUnits);
			var second = Box();
			second.Name = "thickness";
			OnForm(second, () =>
			{
				// A new box with the same name takes the stored unit when it gains focus,
				// overriding the architectural display set by Box.
				second.Focus();
				Assert.Equal(UnitSelection.Millimeters, second.DisplayUnits);
			});
		}

		[Fact]
		public void ColorPickerForm_ChangesTheColourThroughRgbAlphaHexAndTheHueSlider()
		{
			using (var picker = new ColorPickerForm())
			{
				picker.Show();
				Application.DoEvents();
				picker.SelectedColor = Color.FromArgb(255, 0, 0, 255);
				// Setting the colour fills the hex box with the RGB part only, without alpha.
				Assert.Equal("0000FF", Field<TextBox>(picker, "hexTextBox").Text);
				// Writing a channel box changes the colour at once: red 255 plus blue 255 gives
				// magenta.
				Field<TextBox>(picker, "redTextBox").Text = "255";
				Assert.Equal(Color.FromArgb(255, 255, 0, 255).ToArgb(), picker.SelectedColor.ToArgb());
				Field<TextBox>(picker, "alphaTextBox").Text = "128";
				Assert.Equal(128, picker.SelectedColor.A);
				// The preview hex puts alpha first: 80 is 128, followed by FF00FF.
				Assert.Equal("80FF00FF", Field<TextBox>(picker, "hexPreviewTextBox").Text);
				// The RGB hex box leaves alpha alone, so the new green keeps alpha 128.
				Field<TextBox>(picker, "hexTextBox").Text = "00FF00";
				Assert.Equal(Color.FromArgb(128, 0, 255, 0).ToArgb(), picker.SelectedColor.ToArgb());
				// A channel value over 255 is clamped, so 300 gives 255.
				Field<TextBox>(picker, "greenTextBox").Text = "300";
				Assert.Equal(255, picker.SelectedColor.G);

				var hue = Field<Panel>(picker, "hueSliderPanel");
				// A press two thirds of the way down the hue slider gives pure blue. Alpha stays
				// at 128 and the blue box is updated to 255.
				Raise(hue, "OnMouseDown", Mouse(5, (hue.Height - 1) * 2 / 3));
				Assert.Equal(Color.FromArgb(128, 0, 0, 255).ToArgb(), picker.SelectedColor.ToArgb());
				Assert.Equal("255", Field<TextBox>(picker, "blueTextBox").Text);

				// Typed digit by digit, the hex colour is taken once the box holds all six.
				var hex = Field<TextBox>(picker, "hexTextBox");
				hex.Clear();
				// Pasting one digit at a time leaves partial hex strings in the box along the way.
				// The colour must still end as 8B4513, which is red 139, green 69 and blue 19,
				// with alpha 128 kept.
				foreach (char digit in "8B4513")
					hex.Paste(digit.ToString());
				Assert.Equal(Color.FromArgb(128, 139, 69, 19).ToArgb(), picker.SelectedColor.ToArgb());
				Application.DoEvents();
				picker.Close();
			}
		}

		[Fact]
		public void ImageComboBox_ItemsWithImagesIndentsAndHeaders_AndTheSelectionReadBack()
		{
			var combo = new ImageComboBox();
			// One image is added before the items. Once shown, the list holds two images and the
			// header row reports image index 1.
			combo.Images.Images.Add(new Bitmap(16, 16));
			combo.AddItem(0, 0, "Slabs", "slabs");
			combo.AddHeader(1, "Granite", "granite");
			combo.AddItem(2, -1, "Black", "black");
			int changes = 0;
			combo.SelectedIndexChanged += (s, e) => changes++;
			OnForm(combo, () =>
			{
				Assert.Equal(2, combo.Images.Images.Count);
				Assert.Equal(1, combo.Items[1].imageIndex);
				// Selecting the third row returns its value and indent and raises exactly one
				// SelectedIndexChanged.
				combo.SelectedIndex = 2;
				Assert.Equal("black", combo.SelectedValue);
				Assert.Equal(2, combo.SelectedItem.indent);
				Assert.Equal(1, changes);
				combo.ItemFormat = 1;
				var box = Field<ComboBox>(combo, "comboBox");
				// Every row is drawn into the same 200 by 17 area, first plain and then selected,
				// so the bitmap ends up holding the selected third row.
				using (var bitmap = new Bitmap(200, 20))
				using (var g = Graphics.FromImage(bitmap))
				{
					// As the window system draws them: the chosen row in the highlight colours.
					foreach (var state in new[] { DrawItemState.None, DrawItemState.Selected })
						for (int i = 0; i < 3; i++)
							Raise(box, "OnDrawItem", new DrawItemEventArgs(g, box.Font, new Rectangle(0, 0, 200, 17), i, state,
								state == DrawItemState.Selected ? SystemColors.HighlightText : SystemColors.WindowText,
								state == DrawItemState.Selected ? SystemColors.Highlight : SystemColors.Window));
					// The chosen row's text (the last drawn) is readable on its light fill.
					Assert.True(LabelTests.Dark(bitmap, new Rectangle(40, 2, 150, 13)) > 10);
				}
			});
		}

		[Fact]
		public void HoverButton_DrawsIconAndText_HighlightsOnHover_AndRaisesClick()
		{
			// Both gradient colours are yellow and the background is white. The corner pixel
			// therefore reads white at rest and yellow once fully highlighted, whatever the fade
			// blends in between.
			var button = new HoverButton { BtnText = "Save", IconImage = new Bitmap(16, 16), FromColor = Color.Yellow, ToColor = Color.Yellow, BackColor = Color.White };
			int clicks = 0, hovers = 0;
			button.Click += (s, e) => clicks++;
			button.Hover += (s, e) => hovers++;
			OnForm(button, () =>
			{
				var text = Field<Label>(button, "TextLabel");
				Assert.Equal("Save", text.Text);
				Assert.NotNull(Field<Label>(button, "IconLabel").Image);
				Func<Color> corner = () =>
				{
					using (var bitmap = new Bitmap(button.Width, button.Height))
					{
						button.DrawToBitmap(bitmap, new Rectangle(0, 0, button.Width, button.Height));
						return bitmap.GetPixel(1, 1);
					}
				};
				Assert.Equal(Color.White.ToArgb(), corner().ToArgb());
				// Mouse events go to the text label child, and the button's state and events must
				// follow them.
				Raise(text, "OnMouseEnter", EventArgs.Empty);
				Assert.Equal(HoverButton.Type_btnState.BTN_HOVER, button.BtnState);
				Assert.Equal(1, hovers);
				// Waits at most 50 × 20 ms, one second, while pumping messages so the fade can
				// bring mFadeLevel up to 1.
				for (int i = 0; i < 50 && Field<double>(button, "mFadeLevel") < 1; i++)
				{
					System.Threading.Thread.Sleep(20);
					Application.DoEvents();
				}
				Assert.Equal(Color.Yellow.ToArgb(), corner().ToArgb());
				// A press sets the pressed state, and the click is counted once from OnMouseClick.
				Raise(text, "OnMouseDown", Mouse(5));
				Assert.Equal(HoverButton.Type_btnState.BTN_PRESSED, button.BtnState);
				Raise(text, "OnMouseUp", Mouse(5));
				Raise(text, "OnMouseClick", Mouse(5));
				Assert.Equal(1, clicks);
				Raise(text, "OnMouseLeave", EventArgs.Empty);
				Assert.Equal(HoverButton.Type_btnState.BTN_NORMAL, button.BtnState);
			});
		}

		[Fact]
		public void CollapsePanel_CollapsesExpandsAndCloses()
		{
			var panel = new CollapsePanel { Title = "Filters", Size = new Size(200, 150) };
			var inner = new Button { Text = "inside" };
			panel.ControlPanel.Controls.Add(inner);
			int exits = 0;
			panel.Exit += (s, e) => exits++;
			OnForm(panel, () =>
			{
				Assert.Equal("Filters", Field<Label>(panel, "ldTitle").Text);
				Assert.True(inner.Visible);
				var minMax = Field<Button>(panel, "btnMinMax");
				// Collapsing hides the inner controls and shrinks the panel under 40 pixels.
				// Expanding restores the full 150 height set at construction and shows them again.
				minMax.PerformClick();
				Assert.True(panel.Collapsed);
				Assert.False(inner.Visible);
				Assert.True(panel.Height < 40);
				minMax.PerformClick();
				Assert.False(panel.Collapsed);
				Assert.Equal(150, panel.Height);
				Assert.True(inner.Visible);
				// The close button raises Exit once.
				Field<Button>(panel, "ibClose").PerformClick();
				Assert.Equal(1, exits);
			});
		}

		/// <summary>
		/// Joins the first-column values of all rows with spaces, giving the row order as one
		/// string to compare.
		/// </summary>
		static string Order(DataGridView grid)
		{
			var names = new System.Collections.Generic.List<string>();
			foreach (DataGridViewRow row in grid.Rows)
				names.Add((string)row.Cells[0].Value);
			return string.Join(" ", names);
		}

		/// <summary>
		/// Presses on a row, then drops what the grid drags (the row's values) on another row.
		/// </summary>
		static void Drag(DragGrid grid, int from, int to)
		{
			// Both points lie 20 pixels in from the left and 3 down from a row's top, inside the
			// row but clear of its edges.
			Rectangle source = grid.GetRowDisplayRectangle(from, false), target = grid.GetRowDisplayRectangle(to, false);
			Raise(grid, "OnMouseDown", Mouse(source.X + 20, source.Y + 3));
			var values = new object[] { grid[0, from].Value, grid[1, from].Value };
			// Drag arguments carry screen coordinates, unlike mouse arguments, so the target point
			// is converted.
			Point screen = grid.PointToScreen(new Point(target.X + 20, target.Y + 3));
			var e = new DragEventArgs(new DataObject(values), 1, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None);
			Raise(grid, "OnDragOver", e);
			// DragOver must accept a move before the drop is raised with the same arguments.
			Assert.Equal(DragDropEffects.Move, e.Effect);
			Raise(grid, "OnDragDrop", e);
		}

		[Fact]
		public void DragGrid_MovesRowsUpAndDown_AndSortsByHeader()
		{
			var grid = new DragGrid { Dock = DockStyle.Fill, AllowUserToAddRows = false };
			grid.Columns.Add("name", "Name");
			grid.Columns.Add("size", "Size");
			OnForm(grid, () =>
			{
				// Sizes run from 5 for r0 down to 1 for r4, stored as text.
				for (int i = 0; i < 5; i++)
					grid.Rows.Add("r" + i, (5 - i).ToString());
				Assert.True(grid.AllowDrop);
				// Dropping r0 on row 3 puts it just before r3, at index 2 once r0 is removed.
				// Dropping r3 on row 0 then moves it to the top.
				Drag(grid, 0, 3);
				Assert.Equal("r1 r2 r0 r3 r4", Order(grid));
				Drag(grid, 3, 0);
				Assert.Equal("r3 r1 r2 r0 r4", Order(grid));
				// A drop on the row's own place changes nothing.
				Drag(grid, 2, 2);
				Assert.Equal("r3 r1 r2 r0 r4", Order(grid));
				// Dropping r1 on the last row puts it at the end, after r4.
				Drag(grid, 1, 4);
				Assert.Equal("r3 r2 r0 r4 r1", Order(grid));

				// A click on the header of column 1 sorts by size. The first click gives sizes 5
				// down to 1, and the second reverses them to 1 up to 5.
				var header = new DataGridViewCellMouseEventArgs(1, -1, 5, 5, Mouse(5));
				Raise(grid, "OnColumnHeaderMouseClick", header);
				Assert.Equal("r0 r1 r2 r3 r4", Order(grid));
				Raise(grid, "OnColumnHeaderMouseClick", header);
				Assert.Equal("r4 r3 r2 r1 r0", Order(grid));
			});
		}

		[Fact]
		public void DragGrid_KeepsThePressedRowCurrent_AndDrawsTheInsertLineOnlyOnTheTargetRow()
		{
			var grid = new DragGrid { Dock = DockStyle.Fill, AllowUserToAddRows = false };
			grid.Columns.Add("name", "Name");
			OnForm(grid, () =>
			{
				for (int i = 0; i < 5; i++)
					grid.Rows.Add("r" + i);
				Rectangle row = grid.GetRowDisplayRectangle(3, false), target = grid.GetCellDisplayRectangle(0, 1, false);
				// A press and a one-pixel move on row 3 must leave row 3 as the current row.
				Raise(grid, "OnMouseDown", Mouse(row.X + 20, row.Y + 3));
				Raise(grid, "OnMouseMove", Mouse(row.X + 21, row.Y + 3));
				Assert.Equal(3, grid.CurrentCell.RowIndex);

				// Whether the insert line's colour shows on pixel rows from..to of the target cell's column.
				Func<int, int, bool> lined = (from, to) =>
				{
					using (var bitmap = new Bitmap(grid.Width, grid.Height))
					{
						grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
						// Looks along one pixel column, 20 pixels into the target cell, for the
						// exact selection back colour.
						return Enumerable.Range(from, to - from + 1).Any(y => bitmap.GetPixel(target.X + 20, y).ToArgb() == grid.DefaultCellStyle.SelectionBackColor.ToArgb());
					}
				};
				// Pixel rows 0 to 4 lie in the column headers. The line may appear only on the
				// target row's top two pixel rows, and only while dragging over it.
				Assert.False(lined(0, 4), "headers before a drag");
				Assert.False(lined(target.Y, target.Y + 1), "target before a drag");
				Point screen = grid.PointToScreen(new Point(target.X + 20, target.Y + 3));
				Raise(grid, "OnDragOver", new DragEventArgs(new DataObject(new object[] { "r3" }), 1, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.None));
				Assert.True(lined(target.Y, target.Y + 1), "target while dragging");
				Assert.False(lined(0, 4), "headers while dragging");
			});
		}

		[Fact]
		public void RichTextBoxPrintable_HasItsMenuAndButton_AndPrintsAMultiPageTextToTheEnd()
		{
			var box = new RichTextBoxPrintable { Dock = DockStyle.Fill, PrintButtonMode = RichTextBoxPrintable.PrintButtonModes.AlwaysOn };
			OnForm(box, () =>
			{
				var items = box.ContextMenuStrip.Items;
				// The tests below click menu entries by index, so the first five must be these, in
				// this order.
				Assert.Equal(new[] { "Print", "Page Setup", "Print Preview", "Select All", "Select None" }, new[] { items[0].Text, items[1].Text, items[2].Text, items[3].Text, items[4].Text });
				Assert.Equal(Keys.Shift | Keys.F8, ((ToolStripMenuItem)items[2]).ShortcutKeys);
				Assert.True(box.Controls.Contains(Field<Button>(box, "btnPrintRtf")));
				Assert.True(Field<Button>(box, "btnPrintRtf").Visible);

				// Pages go to a preview controller, so they can be counted without a printer.
				var document = Field<System.Drawing.Printing.PrintDocument>(box, "printDocument1");
				Func<string, int> pages = text =>
				{
					box.Text = text;
					var preview = new System.Drawing.Printing.PreviewPrintController();
					document.PrintController = preview;
					document.Print();
					// After each print the start character is back at 0, so the next print begins
					// at the start of the text again.
					Assert.Equal(0, Field<int>(box, "m_PrintStartChar"));
					return preview.GetPreviewPageInfo().Length;
				};
				Assert.Equal(1, pages("one short line"));
				var lines = new System.Text.StringBuilder();
				for (int i = 0; i < 300; i++)
					lines.AppendLine("Line " + i);
				int many = pages(lines.ToString());
				// 300 lines must span several pages. Twice the text takes twice the pages, or one
				// fewer when the two halves share a page where they meet.
				Assert.InRange(many, 3, 12);
				Assert.InRange(pages(lines.ToString() + lines.ToString()), 2 * many - 1, 2 * many);

				// Landscape chosen in Page Setup turns the pages printed after it.
				var answer = new Timer { Interval = 50 };
				answer.Tick += (s, e) =>
				{
					Form setup = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Page Setup");
					if (setup == null)
						return;
					answer.Dispose();
					LabelTests.Find<RadioButton>(setup, "radio_landscape").Checked = true;
					LabelTests.Find<Button>(setup, "button_ok").PerformClick();
				};
				answer.Start();
				items[1].PerformClick();
				Assert.True(pages(lines.ToString()) > many, "landscape pages hold fewer lines");

				box.Text = "select me";
				// Select All covers the nine characters of the text, and Select None clears the
				// selection.
				items[3].PerformClick();
				Assert.Equal(9, box.SelectionLength);
				items[4].PerformClick();
				Assert.Equal(0, box.SelectionLength);
			});
		}

		[Fact]
		public void Splash_ShowsOnItsOwnThreadWithItsTexts_ThenShutsDown()
		{
			// Splash keeps its settings and its shown instance in static members, so each test
			// sets every field it depends on.
			Splash.Title = "Slabs";
			Splash.SplashMessage = "Loading slabs";
			Splash.Version = "5.0";
			Splash.Copyright = "(c) 2026";
			Splash.Product = "Slab library";
			Splash.parent = null;
			Splash.parentShow = Splash.ShowMainWindow.DisplayForever;
			// The splash runs on its own thread. The loop polls for up to 500 × 10 ms until the
			// instance exists, is visible and has its message label filled.
			Splash.CreateSplash();
			Splash splash = null;
			for (int i = 0; i < 500 && (splash == null || !splash.Visible || Field<Label>(splash, "messageLabel").Text == ""); i++)
			{
				System.Threading.Thread.Sleep(10);
				splash = Splash.SplashSingleton;
			}
			Assert.True(splash.Visible, "visible");
			Assert.Equal("Loading slabs", Field<Label>(splash, "messageLabel").Text);
			Assert.Equal("5.0", Field<Label>(splash, "versionBox").Text);
			Assert.Equal("Slab library", Field<Label>(splash, "ProductBox").Text);
			// Shutdown must dispose the form and clear the singleton before it returns.
			Splash.Shutdown();
			Assert.True(splash.IsDisposed, "disposed");
			Assert.Null(Splash.SplashSingleton);
		}

		[Fact]
		public void Splash_DraggedMovesTheMainWindowThroughTheMainWindowsThread()
		{
			using (var main = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(10, 10), Size = new Size(200, 100) })
			{
				main.Show();
				Application.DoEvents();
				// With the main window as parent, dragging the splash moves the main window by the
				// distance the mouse travels.
				Splash.parent = main;
				Splash.parentShow = Splash.ShowMainWindow.DisplayForever;
				Splash.CreateSplash();
				Splash splash = null;
				// Pumps this thread's messages while waiting, since the main window lives on this
				// thread.
				for (int i = 0; i < 500 && (splash == null || !splash.IsHandleCreated); i++)
				{
					System.Threading.Thread.Sleep(10);
					Application.DoEvents();
					splash = Splash.SplashSingleton;
				}
				// Cross-thread use of the main window throws while this check is on.
				Control.CheckForIllegalCrossThreadCalls = true;
				try
				{
					Cursor.Position = new Point(100, 100);
					// Both handlers run on the splash thread through Invoke. The cursor and the
					// event points each move by (30, 20), so the main window should go from (10,
					// 10) to (40, 30).
					splash.Invoke(new MethodInvoker(() => Raise(splash, "OnMouseDown", Mouse(5))));
					Cursor.Position = new Point(130, 120);
					splash.Invoke(new MethodInvoker(() => Raise(splash, "OnMouseMove", Mouse(35, 25))));
					// The main window can only be moved from this thread. Messages are pumped here
					// until its X changes, for up to one second.
					for (int i = 0; i < 100 && main.Location.X == 10; i++)
					{
						System.Threading.Thread.Sleep(10);
						Application.DoEvents();
					}
				}
				finally
				{
					// Resetting the static flag, the splash and its parent keeps later tests from
					// inheriting this test's state.
					Control.CheckForIllegalCrossThreadCalls = false;
					Splash.Shutdown();
					Application.DoEvents();
					Splash.parent = null;
				}
				Assert.Equal(new Point(40, 30), main.Location);
				main.Close();
			}
		}

		[Fact]
		public void TabsOnLeft_DrawsItsTabTextsReadably()
		{
			var tabs = new TelbeRo.RenveNex.TabsOnLeft { Dock = DockStyle.Fill, DividerForeColor = Color.Gray, DividerBackColor = Color.Gray };
			tabs.TabPages.Add(new TabPage("Alpha") { BackColor = Color.White, ForeColor = Color.Black });
			tabs.TabPages.Add(new TabPage("Beta") { BackColor = Color.White, ForeColor = Color.Black });
			OnForm(tabs, () =>
			{
				Assert.Equal(TabAlignment.Left, tabs.Alignment);
				Assert.Equal(TabDrawMode.OwnerDrawFixed, tabs.DrawMode);
				using (var bitmap = new Bitmap(tabs.Width, tabs.Height))
				using (var g = Graphics.FromImage(bitmap))
					for (int i = 0; i < 2; i++)
					{
						Rectangle r = tabs.GetTabRect(i);
						// Each tab is drawn into the bitmap in its own rectangle. Pixels darker
						// than brightness 0.3, skipping two pixel rows at the top and bottom,
						// count as text.
						Raise(tabs, "OnDrawItem", new DrawItemEventArgs(g, tabs.Font, r, i, DrawItemState.None));
						int dark = 0;
						for (int x = r.Left; x < r.Right; x++)
							for (int y = r.Top + 2; y < r.Bottom - 2; y++)
								if (bitmap.GetPixel(x, y).GetBrightness() < 0.3f)
									dark++;
						Assert.True(dark > 20, "tab " + i + " text");
					}
			});
		}

		[Fact]
		public void FormRestoreState_ReopensAFormAtItsLastBounds()
		{
			var first = new Form { StartPosition = FormStartPosition.Manual };
			// The state object applies the given size, location and window state. After the form
			// is moved, resized and closed, and the state disposed, it holds the last bounds: 420
			// by 260 at (120, 80).
			var state = new TelbeRo.RenveNex.FormRestoreState(first, new Size(300, 200), new Point(10, 10), FormWindowState.Normal);
			first.Show();
			Application.DoEvents();
			Assert.Equal(new Size(300, 200), first.Size);
			first.Bounds = new Rectangle(120, 80, 420, 260);
			Application.DoEvents();
			first.Close();
			state.Dispose();

			using (var second = new Form { StartPosition = FormStartPosition.Manual })
			{
				// A second form given those saved values opens at exactly the old bounds.
				new TelbeRo.RenveNex.FormRestoreState(second, state.Size, state.Location, state.WindowState);
				second.Show();
				Application.DoEvents();
				Assert.Equal(new Rectangle(120, 80, 420, 260), second.Bounds);
				second.Close();
			}
		}

		[Theory]
		[InlineData("2' 6\"", 30)]
		[InlineData("2'6", 30)]
		[InlineData("2 ft 6 in", 30)]
		[InlineData("-1' 3\"", -15)]
		[InlineData("7.5\"", 7.5)]
		[InlineData("30", 30)]
		[InlineData("1.5 ft", 18)]
		[InlineData("254 mm", 10)]
		[InlineData("0.0254 m", 1)]
		public void FeetAndInchesParse(string text, double inches)
		{
			// Display units are feet and inches, and the result is in decimal inches. So 1.5 ft
			// gives 18, 254 mm gives 254 ÷ 25.4 = 10, and the minus sign covers both parts of -1'
			// 3".
			Assert.True(UnitsMixin.TryParse(text, UnitSelection.EnglishArchitectural, UnitSelection.InchesDecimal, MeasurementType.Length, out double d));
			Assert.Equal(inches, d, 9);
		}

		[Fact]
		public void UnitsParse_BareNumbersTakeTheDisplayUnits_AndGarbageFails()
		{
			// A bare 2 takes the display unit, metres, giving 2000 mm. As an area the factor is
			// squared, so 2 m² gives 2,000,000 mm².
			Assert.True(UnitsMixin.TryParse("2", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Length, out double d));
			Assert.Equal(2000, d, 9);
			Assert.True(UnitsMixin.TryParse("2", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Area, out d));
			Assert.Equal(2e6, d, 3);
			// Text with no number fails, and so does an empty string.
			Assert.False(UnitsMixin.TryParse("abc", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Length, out d));
			Assert.False(UnitsMixin.TryParse("", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Length, out d));
			// 11.9999 inches rounds to 12 and carries into the feet, so it shows as 1' 0".
			Assert.Equal("1' 0\"", UnitsMixin.Display(new Measurement(11.9999, UnitSelection.InchesDecimal, MeasurementType.Length), UnitSelection.EnglishArchitectural, null));
		}
	}
}

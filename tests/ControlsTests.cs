using System;
using System.Drawing;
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
			using (var form = new Form { ClientSize = new Size(400, 300) })
			{
				form.Controls.Add(control);
				form.Show();
				Application.DoEvents();
				job();
				Application.DoEvents();
				form.Close();
			}
		}

		/// <summary>
		/// Raises an input event on a control through its protected On... method.
		/// </summary>
		static void Raise(Control control, string on, EventArgs e)
		{
			typeof(Control).GetMethod(on, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		static MouseEventArgs Mouse(int x, int y = 5)
		{
			return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
		}

		[Fact]
		public void Slider_DragSetsTheClampedValue_RaisesItsEvents_AndDrawsTheGradient()
		{
			var slider = new Slider();
			int changing = 0, changed = 0, property = 0;
			slider.OnTickValueChanging += s => changing++;
			slider.OnTickValueChanged += s => changed++;
			slider.PropertyChanged += (s, e) => property++;
			OnForm(slider, () =>
			{
				slider.TickValue = 150;
				Assert.Equal(100, slider.TickValue);
				slider.TickValue = -5;
				Assert.Equal(0, slider.TickValue);
				slider.TickValue = 40;
				Assert.Equal(40, slider.TickValue);

				var panel = Field<Control>(slider, "_panel1");
				Raise(panel, "OnMouseDown", Mouse(17));
				Raise(panel, "OnMouseMove", Mouse(85));
				Raise(panel, "OnMouseUp", Mouse(85));
				Assert.Equal(50, slider.TickValue);
				Raise(panel, "OnMouseDown", Mouse(100));
				Raise(panel, "OnMouseUp", Mouse(400));
				Assert.Equal(100, slider.TickValue);
				Assert.Equal(5, changing);
				Assert.Equal(2, changed);
				Assert.True(property >= 5);

				using (var bitmap = new Bitmap(panel.Width, panel.Height))
				{
					panel.DrawToBitmap(bitmap, new Rectangle(0, 0, panel.Width, panel.Height));
					Assert.NotEqual(bitmap.GetPixel(30, 12), bitmap.GetPixel(150, 12));
				}
			});
		}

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
				foreach (string typed in new[] { "2' 6\"", "30", "762 mm" })
				{
					box.Focus();
					box.SelectAll();
					box.Paste(typed);
					Assert.Equal(typed, box.UnformattedDisplayValue);
					Assert.Equal(UnitSelection.Millimeters, box.Value.Units);
					Assert.Equal(762, box.Value.Value, 6);
				}
				Assert.True(changes >= 3);

				box.Value = new Measurement(914.4, UnitSelection.Millimeters, MeasurementType.Length);
				Assert.Equal("3' 0\"", box.Text);
				Assert.Equal("3' 0\"", ((Control)box).Text);
				box.DisplayUnits = UnitSelection.Millimeters;
				Assert.Equal("914.4 mm", box.Text);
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
				box.Text = "two feet";
				Assert.Equal(0, box.Value.Value);
				Assert.Equal(UnitSelection.Millimeters, box.Value.Units);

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
				Assert.True(grid.BeginEdit(true));
				var editor = Assert.IsAssignableFrom<TextBoxUnits>(grid.EditingControl);
				editor.SelectAll();
				editor.Paste("2' 6\"");
				Assert.True(grid.EndEdit());
				var m = Assert.IsType<Measurement>(cell.Value);
				Assert.Equal(762, m.Value, 6);
				Assert.Equal(UnitSelection.Millimeters, m.Units);
				Assert.Equal("2' 6\"", cell.FormattedValue);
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
				combo.DisplayUnits = UnitSelection.InchesDecimal;
				Assert.Equal("1.181 in", combo.GetItemText(combo.Items[1]));
				combo.SelectedIndex = 1;
				Assert.Equal(30, combo.Value.Value);
				Assert.Equal("1.181 in", combo.Text);
				combo.DisplayUnits = UnitSelection.Millimeters;
				Assert.Equal("30 mm", combo.Text);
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
				first.Focus();
				first.DisplayUnits = UnitSelection.Millimeters;
				first.Parent.Focus();
			});
			Assert.Contains("thickness.Length=Millimeters", TelbeRo.Properties.Settings.Default.ForcedUnits);
			var second = Box();
			second.Name = "thickness";
			OnForm(second, () =>
			{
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
				Assert.Equal("0000FF", Field<TextBox>(picker, "hexTextBox").Text);
				Field<TextBox>(picker, "redTextBox").Text = "255";
				Assert.Equal(Color.FromArgb(255, 255, 0, 255).ToArgb(), picker.SelectedColor.ToArgb());
				Field<TextBox>(picker, "alphaTextBox").Text = "128";
				Assert.Equal(128, picker.SelectedColor.A);
				Assert.Equal("80FF00FF", Field<TextBox>(picker, "hexPreviewTextBox").Text);
				Field<TextBox>(picker, "hexTextBox").Text = "00FF00";
				Assert.Equal(Color.FromArgb(128, 0, 255, 0).ToArgb(), picker.SelectedColor.ToArgb());
				Field<TextBox>(picker, "greenTextBox").Text = "300";
				Assert.Equal(255, picker.SelectedColor.G);

				var hue = Field<Panel>(picker, "hueSliderPanel");
				Raise(hue, "OnMouseDown", Mouse(5, (hue.Height - 1) * 2 / 3));
				Assert.Equal(Color.FromArgb(128, 0, 0, 255).ToArgb(), picker.SelectedColor.ToArgb());
				Assert.Equal("255", Field<TextBox>(picker, "blueTextBox").Text);
				Application.DoEvents();
				picker.Close();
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
			Assert.True(UnitsMixin.TryParse(text, UnitSelection.EnglishArchitectural, UnitSelection.InchesDecimal, MeasurementType.Length, out double d));
			Assert.Equal(inches, d, 9);
		}

		[Fact]
		public void UnitsParse_BareNumbersTakeTheDisplayUnits_AndGarbageFails()
		{
			Assert.True(UnitsMixin.TryParse("2", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Length, out double d));
			Assert.Equal(2000, d, 9);
			Assert.True(UnitsMixin.TryParse("2", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Area, out d));
			Assert.Equal(2e6, d, 3);
			Assert.False(UnitsMixin.TryParse("abc", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Length, out d));
			Assert.False(UnitsMixin.TryParse("", UnitSelection.Meters, UnitSelection.Millimeters, MeasurementType.Length, out d));
			Assert.Equal("1' 0\"", UnitsMixin.Display(new Measurement(11.9999, UnitSelection.InchesDecimal, MeasurementType.Length), UnitSelection.EnglishArchitectural, null));
		}
	}
}

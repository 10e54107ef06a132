/*
 * A modal dialog that builds quick slabs of a given size. On construction it loads the database's
 * quick slab sources into a drop-down after a "New size" entry, and shows the first four as
 * clickable thumbnails. Choosing a source fills the size from it; typing a size previews a grey
 * rectangle with that shape. Every change of source, size or quantity re-runs UpdateControls, so
 * OK is enabled only while length, width and quantity are all positive. On OK the chosen source,
 * or a newly created one, yields quantity slabs, which the caller reads from Slabs after
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using ObveRex;
using PririRen;
using GarviZo;
using RenveNex;

namespace SlabLib
{
	public class QuickSlabForm : Form
	{
		/// <summary>
		/// Colours of the header panel's vertical gradient, used by panel1_Paint.
		/// </summary>
		private Color gradientTop;
		private Color gradientBottom;
		/// <summary>
		/// Label texts read by InitializeComponent, so the constructor sets them before calling it.
		/// </summary>
		private string lengthText;
		private string widthText;
		private IContainer components;
		private TextBoxUnits textBoxUnits1;
		private TextBoxUnits textBoxUnits2;
		private Label label1;
		private Label label2;
		private Button buttonOK;
		private Button buttonCancel;
		private PictureBox pictureBox1;
		private Label label3;
		private ComboBox comboBox1;
		private Label label4;
		private TableLayoutPanel tableLayoutPanel1;
		private Panel panel1;
		private Label label5;
		private ComboBox comboBox2;
		private PictureBox pictureBox2;
		private PictureBox pictureBox3;
		private ToolTip toolTip1;
		private TableLayoutPanel tableLayoutPanel2;
		private TableLayoutPanel tableLayoutPanel3;
		private TableLayoutPanel tableLayoutPanel4;
		private TableLayoutPanel tableLayoutPanel5;
		private TableLayoutPanel tableLayoutPanel6;
		private TableLayoutPanel tableLayoutPanel7;
		private PictureBox pictureBox4;
		private PictureBox pictureBox5;
		private ServiceContracts.SlabsmithDBDataContext database;
		/// <summary>
		/// When false, the quantity row is hidden and GetQuantity gives 1.
		/// </summary>
		private bool showQuantity;
		/// <summary>
		/// Kept in step with comboBox1: item i (from 1) is sources[i - 1], because item 0 is "New
		/// size".
		/// </summary>
		private List<ServiceContracts.QuickSlab> sources = new List<ServiceContracts.QuickSlab>();
		/// <summary>
		/// Filled only by buttonOK_Click.
		/// </summary>
		private List<TemplateSlab> slabs = new List<TemplateSlab>();

		/// <summary>
		/// The quick slabs made when OK was pressed.
		/// </summary>
		public List<TemplateSlab> Slabs
		{
			get
			{
				return slabs;
			}
		}

		public QuickSlabForm(ServiceContracts.SlabsmithDBDataContext database, bool showQuantity)
		{
			this.database = database;
			this.showQuantity = showQuantity;
			gradientTop = Color.White;
			gradientBottom = Color.LightSteelBlue;
			lengthText = "Length:";
			widthText = "Width:";
			// Wires the handlers, so setting SelectedIndex in LoadChoices already runs
			// comboBox1_SelectedIndexChanged.
			InitializeComponent();
			label5.Visible = comboBox2.Visible = showQuantity;
			LoadChoices();
			UpdateControls();
		}

		/// <summary>
		/// The choices: a new source of the size entered, then the quick slab sources of the
		/// database; the first four sources also stand as pictures.
		/// </summary>
		private void LoadChoices()
		{
			// Only rows of the Source template that have a slab ID, so SlabID.Value below is never
			// read from null.
			sources = database.QuickSlabs.Where(q => q.Template == (int)TemplateSlab.QuickSlabTypes.Source && q.SlabID != null).ToList();
			comboBox1.Items.Clear();
			comboBox1.Items.Add("New size");
			foreach (ServiceContracts.QuickSlab source in sources)
				comboBox1.Items.Add(string.Format("{0:0.#} x {1:0.#} mm", source.Length, source.Width));
			comboBox1.SelectedIndex = 0;
			PictureBox[] pictures = { pictureBox2, pictureBox3, pictureBox4, pictureBox5 };
			for (int i = 0; i < pictures.Length; i++)
			{
				// The tag is the drop-down index that pictureBox_Click selects; pictures beyond
				// the sources get no image, an empty tooltip and a tag that index check rejects.
				pictures[i].Tag = i + 1;
				pictures[i].Image = i < sources.Count ? TemplateSlab.LoadQuickSlabSource(database, sources[i].SlabID.Value).Thumbnail : null;
				toolTip1.SetToolTip(pictures[i], i < sources.Count ? (string)comboBox1.Items[i + 1] : "");
			}
			comboBox2.Items.Clear();
			// Offers 1 to 10; the box keeps the default drop-down style, so other numbers can be
			// typed.
			for (int i = 1; i <= 10; i++)
				comboBox2.Items.Add(i.ToString());
			comboBox2.Text = "1";
		}

		/// <summary>
		/// The quantity typed or picked; 0 when it is empty or not a number. Without the quantity
		/// box it is one.
		/// </summary>
		private int GetQuantity()
		{
			if (!showQuantity)
				return 1;
			int quantity;
			// For example " 12 " gives 12, while "0", "-3" or "abc" give 0, which keeps OK
			// disabled.
			return int.TryParse(comboBox2.Text.Trim(), out quantity) && quantity > 0 ? quantity : 0;
		}

		private static double Millimeters(TextBoxUnits box)
		{
			return UnitsMixin.Convert(box.Value, Measurement.UnitSelection.Millimeters);
		}

		/// <summary>
		/// OK only with a length, a width and a quantity.
		/// </summary>
		private void UpdateControls()
		{
			buttonOK.Enabled = Millimeters(textBoxUnits1) > 0 && Millimeters(textBoxUnits2) > 0 && GetQuantity() > 0;
		}

		/// <summary>
		/// Attached to both size boxes and the quantity box: Enter acts as OK, Escape as Cancel.
		/// </summary>
		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				buttonOK.PerformClick();
			else if (e.KeyCode == Keys.Escape)
				buttonCancel.PerformClick();
		}

		/// <summary>
		/// Makes the quick slabs: as many as the quantity, of the size entered, from the source
		/// chosen or from a new source of that size. An empty size or quantity is refused.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Re-derives the OK state from the current inputs, so nothing is created unless
			// length, width and quantity are positive.
			UpdateControls();
			if (!buttonOK.Enabled)
				return;
			double length = Millimeters(textBoxUnits1), width = Millimeters(textBoxUnits2);
			// Uses the database itself when it is also a GallevanDBDataContext, else a new context
			// on the same connection.
			SlabtributeDefinitionSet definitions = new SlabtributeDefinitionSet(database as ServiceContracts.GallevanDBDataContext ?? new ServiceContracts.GallevanDBDataContext(database.Connection));
			// Index 0 creates a new source of the entered size; index 2, for example, takes
			// sources[1].
			Guid source = comboBox1.SelectedIndex > 0 ? sources[comboBox1.SelectedIndex - 1].SlabID.Value
				: TemplateSlab.CreateQuickSlabSource(database, definitions, null, length, width).UniqueID;
			// One slab per unit of quantity, all from the same source: quantity 3 makes three
			// calls.
			for (int i = GetQuantity(); i > 0; i--)
				slabs.Add(TemplateSlab.CreateQuickSlab(database, source, definitions, length, width));
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// A source chosen gives its size.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 ("New size") keeps whatever size is typed.
			if (comboBox1.SelectedIndex > 0)
			{
				ServiceContracts.QuickSlab source = sources[comboBox1.SelectedIndex - 1];
				// The preview is updated once below, not by each size's change.
				using (new ChangeEventSuspender(textBoxUnits1))
				using (new ChangeEventSuspender(textBoxUnits2))
				{
					// A missing length or width becomes 0, which leaves OK disabled.
					textBoxUnits1.Value = new Measurement(source.Length ?? 0, Measurement.UnitSelection.Millimeters, Measurement.MeasurementType.Length);
					textBoxUnits2.Value = new Measurement(source.Width ?? 0, Measurement.UnitSelection.Millimeters, Measurement.MeasurementType.Length);
				}
			}
			UpdatePreview();
			UpdateControls();
		}

		private void panel1_Paint(object sender, PaintEventArgs e)
		{
			PaintGradient(sender, e, gradientTop, gradientBottom, LinearGradientMode.Vertical);
		}

		/// <summary>
		/// A zero-sized area is skipped because the gradient brush can't be built from it.
		/// </summary>
		private void PaintGradient(object sender, PaintEventArgs e, Color top, Color bottom, LinearGradientMode mode)
		{
			System.Drawing.Rectangle area = ((Control)sender).ClientRectangle;
			if (area.Width <= 0 || area.Height <= 0)
				return;
			using (LinearGradientBrush brush = new LinearGradientBrush(area, top, bottom, mode))
				e.Graphics.FillRectangle(brush, area);
		}

		/// <summary>
		/// Receives both the quantity box's SelectedIndexChanged and TextChanged events.
		/// </summary>
		private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// The preview: the picture of the source chosen, else a plain slab of the size entered.
		/// </summary>
		private void UpdatePreview()
		{
			if (comboBox1.SelectedIndex > 0)
			{
				// A chosen source shows its thumbnail, loaded again from the database.
				SetPreviewImage(TemplateSlab.LoadQuickSlabSource(database, sources[comboBox1.SelectedIndex - 1].SlabID.Value).Thumbnail);
				return;
			}
			double length = Millimeters(textBoxUnits1), width = Millimeters(textBoxUnits2);
			if (length <= 0 || width <= 0)
			{
				// Without a positive size the preview is cleared.
				SetPreviewImage(null);
				return;
			}
			// The longer side gets 100 pixels and the other is scaled, with at least 1: length
			// 3000 and width 1500 give a bitmap 50 wide and 100 high.
			Bitmap preview = new Bitmap(System.Math.Max(1, (int)(100 * width / System.Math.Max(length, width))), System.Math.Max(1, (int)(100 * length / System.Math.Max(length, width))));
			using (Graphics g = Graphics.FromImage(preview))
				g.Clear(Color.Gray);
			SetPreviewImage(preview);
		}

		/// <summary>
		/// A source's picture clicked chooses that source.
		/// </summary>
		private void pictureBox_Click(object sender, EventArgs e)
		{
			int index = (int)((PictureBox)sender).Tag;
			// Pictures with no source carry an index past the last item and are ignored; a valid
			// index fires comboBox1_SelectedIndexChanged, which fills the size.
			if (index < comboBox1.Items.Count)
				comboBox1.SelectedIndex = index;
		}

		private void SetPreviewImage(Bitmap image)
		{
			pictureBox1.Image = image;
		}

		/// <summary>
		/// Attached to the ValueChanged event of both size boxes.
		/// </summary>
		private void size_ValueChanged(object sender, EventArgs e)
		{
			UpdatePreview();
			UpdateControls();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The grid has a header row spanning three columns, then rows of label and input with the
		/// preview in column 2 across four rows, then the thumbnails, then the buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this.panel1 = new Panel();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label5 = new Label();
			this.textBoxUnits1 = new TextBoxUnits();
			this.textBoxUnits2 = new TextBoxUnits();
			this.comboBox1 = new ComboBox();
			this.comboBox2 = new ComboBox();
			this.pictureBox1 = new PictureBox();
			this.pictureBox2 = new PictureBox();
			this.pictureBox3 = new PictureBox();
			this.pictureBox4 = new PictureBox();
			this.pictureBox5 = new PictureBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.toolTip1 = new ToolTip(this.components);
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();

			this.label4.Text = "Quick slab";
			this.label4.AutoSize = true;
			this.label4.BackColor = Color.Transparent;
			this.label4.Font = new Font(this.Font.FontFamily, 12f, FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(8, 8);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Height = 40;
			this.panel1.Controls.Add(this.label4);
			this.panel1.Paint += this.panel1_Paint;

			this.label3.Text = "Slab:";
			this.label1.Text = lengthText;
			this.label2.Text = widthText;
			this.label5.Text = "Quantity:";
			foreach (Label label in new[] { this.label3, this.label1, this.label2, this.label5 })
			{
				label.AutoSize = true;
				label.Anchor = AnchorStyles.Left;
			}
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.Dock = DockStyle.Fill;
			this.comboBox1.SelectedIndexChanged += this.comboBox1_SelectedIndexChanged;
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Dock = DockStyle.Fill;
			this.comboBox2.SelectedIndexChanged += this.comboBox2_SelectedIndexChanged;
			this.comboBox2.TextChanged += this.comboBox2_SelectedIndexChanged;
			this.comboBox2.KeyDown += this.textBox_KeyDown;
			foreach (TextBoxUnits box in new[] { this.textBoxUnits1, this.textBoxUnits2 })
			{
				box.InternalUnits = Measurement.UnitSelection.Millimeters;
				box.DisplayUnits = Measurement.UnitSelection.Millimeters;
				box.Dock = DockStyle.Fill;
				box.KeyDown += this.textBox_KeyDown;
				box.ValueChanged += this.size_ValueChanged;
			}
			this.textBoxUnits1.Name = "textBoxUnits1";
			this.textBoxUnits2.Name = "textBoxUnits2";
			this.pictureBox1.Dock = DockStyle.Fill;
			this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
			this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;

			this.tableLayoutPanel2.ColumnCount = 4;
			this.tableLayoutPanel2.Dock = DockStyle.Fill;
			foreach (PictureBox box in new[] { this.pictureBox2, this.pictureBox3, this.pictureBox4, this.pictureBox5 })
			{
				box.Size = new Size(64, 64);
				box.SizeMode = PictureBoxSizeMode.Zoom;
				box.Cursor = Cursors.Hand;
				box.Click += this.pictureBox_Click;
				this.tableLayoutPanel2.Controls.Add(box);
			}

			this.buttonOK.Text = "OK";
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += this.buttonOK_Click;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += this.buttonCancel_Click;
			this.tableLayoutPanel3.ColumnCount = 2;
			this.tableLayoutPanel3.Dock = DockStyle.Right;
			this.tableLayoutPanel3.AutoSize = true;
			this.tableLayoutPanel3.Controls.Add(this.buttonOK);
			this.tableLayoutPanel3.Controls.Add(this.buttonCancel);

			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
			this.tableLayoutPanel1.SetColumnSpan(this.panel1, 3);
			this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.comboBox1, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 2, 1);
			this.tableLayoutPanel1.SetRowSpan(this.pictureBox1, 4);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.textBoxUnits1, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.textBoxUnits2, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.label5, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.comboBox2, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 5);
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 3);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 6);
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel3, 3);

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(420, 330);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Quick Slab";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}

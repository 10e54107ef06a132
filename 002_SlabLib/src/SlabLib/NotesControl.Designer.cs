using System.Drawing;
using System.Windows.Forms;

namespace SlabLib
{
	partial class NotesControl
	{
		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
			this.colorDialog = new ColorDialog ();
			this.toolTip1 = new ToolTip (this.components);
			this.tableLayoutPanel1 = new TableLayoutPanel ();
			this.tableLayoutPanel2 = new TableLayoutPanel ();
			this.TextArea = new TextBox ();
			this.groupBox1 = new GroupBox ();
			this.groupBox2 = new GroupBox ();
			this.groupBox3 = new GroupBox ();
			this.label1 = new Label ();
			this.label2 = new Label ();
			this.label4 = new Label ();
			this.sizeText = new Label ();
			this.FontButtonIcon = new Button ();
			this.BoldButton = new CheckBox ();
			this.ItalicButton = new CheckBox ();
			this.TextColorDrop = new ComboBox ();
			this.colorsPanel = new Panel ();
			this.RotateCombo = new RenveNex.TextBoxUnits ();
			this.Rotate90 = new CheckBox ();
			this.Rotate270 = new CheckBox ();
			this.UpsideDown = new CheckBox ();
			this.RemoveButton = new Button ();
			this.DoneButton = new Button ();
			this.CancelButton = new Button ();
			this.SaveButton = new Button ();
			this.SuspendLayout ();

			this.label1.Location = new Point (6, 20);
			this.label1.Size = new Size (50, 20);
			this.sizeText.Location = new Point (6, 46);
			this.sizeText.Size = new Size (120, 20);
			this.FontButtonIcon.Location = new Point (60, 16);
			this.BoldButton.Location = new Point (140, 16);
			this.BoldButton.Size = new Size (30, 24);
			this.ItalicButton.Location = new Point (175, 16);
			this.ItalicButton.Size = new Size (30, 24);
			this.label2.Location = new Point (6, 20);
			this.label2.Size = new Size (50, 20);
			this.TextColorDrop.Location = new Point (60, 16);
			this.colorsPanel.Location = new Point (190, 16);
			this.colorsPanel.Size = new Size (24, 24);
			this.label4.Location = new Point (6, 20);
			this.label4.Size = new Size (50, 20);
			this.RotateCombo.Location = new Point (60, 16);
			this.Rotate90.Location = new Point (6, 46);
			this.Rotate90.Size = new Size (60, 24);
			this.Rotate270.Location = new Point (70, 46);
			this.Rotate270.Size = new Size (60, 24);
			this.UpsideDown.Location = new Point (140, 46);
			this.UpsideDown.Size = new Size (110, 24);

			this.TextArea.Name = "TextArea";
			this.TextArea.Multiline = true;
			// Its own font, which Dispose releases.
			this.TextArea.Font = new Font (FontFamily.GenericSansSerif, 12f);
			this.TextArea.Dock = DockStyle.Fill;
			this.TextArea.MinimumSize = new Size (0, 80);
			this.TextArea.TextChanged += new System.EventHandler (this.TextArea_TextChanged);

			this.label1.Text = "Font";
			this.sizeText.Text = "Size";
			this.FontButtonIcon.Name = "FontButtonIcon";
			this.FontButtonIcon.Text = "Font...";
			this.toolTip1.SetToolTip (this.FontButtonIcon, "Choose the font");
			this.FontButtonIcon.Click += new System.EventHandler (this.FontButtonIcon_Click);
			this.BoldButton.Name = "BoldButton";
			this.BoldButton.Text = "B";
			this.BoldButton.Appearance = Appearance.Button;
			this.BoldButton.CheckedChanged += new System.EventHandler (this.Style_CheckedChanged);
			this.ItalicButton.Name = "ItalicButton";
			this.ItalicButton.Text = "I";
			this.ItalicButton.Appearance = Appearance.Button;
			this.ItalicButton.CheckedChanged += new System.EventHandler (this.Style_CheckedChanged);
			this.groupBox1.Text = "Font";
			this.groupBox1.AutoSize = true;
			this.groupBox1.Controls.AddRange (new Control[] { this.label1, this.sizeText, this.FontButtonIcon, this.BoldButton, this.ItalicButton });

			this.label2.Text = "Color";
			this.TextColorDrop.Name = "TextColorDrop";
			this.TextColorDrop.DropDownStyle = ComboBoxStyle.DropDownList;
			this.TextColorDrop.Items.AddRange (new object[] { "Black", "White", "Red", "Green", "Blue", "Yellow" });
			this.TextColorDrop.SelectedIndexChanged += new System.EventHandler (this.TextColorDrop_SelectedIndexChanged);
			this.colorsPanel.Name = "colorsPanel";
			this.colorsPanel.BorderStyle = BorderStyle.FixedSingle;
			this.toolTip1.SetToolTip (this.colorsPanel, "Choose another color");
			this.colorsPanel.Click += new System.EventHandler (this.colorsPanel_Click);
			this.groupBox2.Text = "Color";
			this.groupBox2.AutoSize = true;
			this.groupBox2.Controls.AddRange (new Control[] { this.label2, this.TextColorDrop, this.colorsPanel });

			this.label4.Text = "Rotation";
			((Control)this.RotateCombo).Name = "RotateCombo";
			this.RotateCombo.InternalUnits = GarviZo.Measurement.UnitSelection.Millimeters;
			this.RotateCombo.DisplayUnits = GarviZo.Measurement.UnitSelection.Millimeters;
			this.RotateCombo.Size = new Size (70, 20);
			this.toolTip1.SetToolTip (this.RotateCombo, "Rotation in degrees");
			this.RotateCombo.ValueChanged += new RenveNex.ValueChangedHandler (this.RotateCombo_ValueChanged);
			this.Rotate90.Name = "Rotate90";
			this.Rotate90.Text = "90°";
			this.Rotate90.CheckedChanged += new System.EventHandler (this.Rotate_CheckedChanged);
			this.Rotate270.Name = "Rotate270";
			this.Rotate270.Text = "270°";
			this.Rotate270.CheckedChanged += new System.EventHandler (this.Rotate_CheckedChanged);
			this.UpsideDown.Name = "UpsideDown";
			this.UpsideDown.Text = "Upside down";
			this.UpsideDown.CheckedChanged += new System.EventHandler (this.UpsideDown_CheckedChanged);
			this.groupBox3.Text = "Rotation";
			this.groupBox3.AutoSize = true;
			this.groupBox3.Controls.AddRange (new Control[] { this.label4, this.RotateCombo, this.Rotate90, this.Rotate270, this.UpsideDown });

			this.RemoveButton.Name = "RemoveButton";
			this.RemoveButton.Text = "Remove";
			this.RemoveButton.Click += new System.EventHandler (this.RemoveButton_Click);
			this.SaveButton.Name = "SaveButton";
			this.SaveButton.Text = "Save";
			this.SaveButton.Click += new System.EventHandler (this.SaveButton_Click);
			this.CancelButton.Name = "CancelButton";
			this.CancelButton.Text = "Cancel";
			this.CancelButton.Click += new System.EventHandler (this.CancelButton_Click);
			this.DoneButton.Name = "DoneButton";
			this.DoneButton.Text = "Done";
			this.DoneButton.Click += new System.EventHandler (this.DoneButton_Click);

			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.ColumnCount = 4;
			this.tableLayoutPanel2.Dock = DockStyle.Bottom;
			this.tableLayoutPanel2.Controls.AddRange (new Control[] { this.RemoveButton, this.SaveButton, this.CancelButton, this.DoneButton });
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Controls.AddRange (new Control[] { this.TextArea, this.groupBox1, this.groupBox2, this.groupBox3, this.tableLayoutPanel2 });

			this.Controls.Add (this.tableLayoutPanel1);
			this.Name = "NotesControl";
			this.Size = new Size (340, 440);
			this.ResumeLayout (false);
		}
	}
}

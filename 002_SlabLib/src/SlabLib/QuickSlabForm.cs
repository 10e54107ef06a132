using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ObveRex;
using PririRen;
using GarviZo;
using RenveNex;

namespace SlabLib
{
	/// <summary>
	/// Quick entry form for slabs: length and width with units, choices from two combo boxes,
	/// preview images and a gradient-painted panel.
	/// </summary>
	public class QuickSlabForm : Form
	{
		private Color gradientTop;
		private Color gradientBottom;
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

		public List<TemplateSlab> Slabs
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// showQuantity is passed in by the caller when the form is created.
		/// </summary>
		public QuickSlabForm(ServiceContracts.SlabsmithDBDataContext database, bool showQuantity)
		{
		}

		private void LoadChoices()
		{
		}

		private int GetQuantity()
		{
			return 0;
		}

		private void UpdateControls()
		{
		}

		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void panel1_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Paints a gradient from the top colour to the bottom colour in the given
		/// LinearGradientMode direction.
		/// </summary>
		private void PaintGradient(object sender, PaintEventArgs e, Color top, Color bottom, LinearGradientMode mode)
		{
		}

		private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void UpdatePreview()
		{
		}

		private void pictureBox_Click(object sender, EventArgs e)
		{
		}

		private void SetPreviewImage(Bitmap image)
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

		private void InitializeComponent()
		{
		}
	}
}

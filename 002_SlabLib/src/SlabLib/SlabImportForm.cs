/*
 * A dialog that lists the given slabtribute definitions, all checked at first. OK removes every
 * unchecked definition from the caller's own list, which is where the caller reads the result.
 * Closing the window any other way leaves that list untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SlabLib
{
	public class SlabImportForm : Form
	{
		private List<Slabtributes.SlabtributeDef> definitions;
		private IContainer components;
		private CheckedListBox checkedListBox1;
		private Label label1;
		private Button buttonOK;

		/// <summary>
		/// OK leaves in the given list only the definitions that are checked.
		/// </summary>
		public SlabImportForm(List<Slabtributes.SlabtributeDef> definitions)
		{
			InitializeComponent();
			this.definitions = definitions;
			foreach (Slabtributes.SlabtributeDef definition in definitions)
				AddDefinition(definition);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Matches by item object: of five definitions with two unchecked, three remain.
			definitions.RemoveAll(d => !checkedListBox1.CheckedItems.Contains(d));
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.checkedListBox1 = new CheckedListBox();
			this.label1 = new Label();
			this.buttonOK = new Button();
			this.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Text = "These slabtributes are not in the database. Check the ones to import:";
			this.checkedListBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.checkedListBox1.CheckOnClick = true;
			this.checkedListBox1.Location = new System.Drawing.Point(12, 30);
			this.checkedListBox1.Name = "checkedListBox1";
			this.checkedListBox1.Size = new System.Drawing.Size(360, 184);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Location = new System.Drawing.Point(297, 226);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += this.buttonOK_Click;
			this.AcceptButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(384, 261);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkedListBox1);
			this.Controls.Add(this.buttonOK);
			this.Name = "SlabImportForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Import Slabtributes";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void AddDefinition(Slabtributes.SlabtributeDef definition)
		{
			// Each definition is added already checked.
			checkedListBox1.Items.Add(definition, true);
		}
	}
}

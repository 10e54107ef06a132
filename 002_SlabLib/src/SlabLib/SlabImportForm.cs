using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SlabLib
{
	/// <summary>
	/// Shows the given attribute definitions in a checked list so the user can pick which ones to
	/// import.
	/// </summary>
	public class SlabImportForm : Form
	{
		private List<Slabtributes.SlabtributeDef> definitions;
		private IContainer components;
		private CheckedListBox checkedListBox1;
		private Label label1;
		private Button buttonOK;

		public SlabImportForm(List<Slabtributes.SlabtributeDef> definitions)
		{
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

		private void InitializeComponent()
		{
		}

		private void AddDefinition(Slabtributes.SlabtributeDef definition)
		{
		}
	}
}

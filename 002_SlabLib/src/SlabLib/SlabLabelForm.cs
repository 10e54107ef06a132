using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValtaVel;
using ServiceContracts;
using FENDETOData;
using LabelMakerDrawing;
using FENDETOLog;
using FENDETOMessageBox;
using FENDETOStats;
using SlabLib.Slabtributes;

namespace SlabLib
{
	/// <summary>
	/// Dialog for choosing, previewing and printing a label for one slab.
	/// </summary>
	public class SlabLabelForm : System.Windows.Forms.Form
	{
		Slab SlabEntity;
		/// <summary>
		/// When set, the chosen label becomes the default label instead of being saved on the slab,
		/// as the constructor's parameter describes.
		/// </summary>
		bool _ChangeDefaultLabel = false;
		/// <summary>
		/// The label selected when the form opened.
		/// </summary>
		string OriginalLabel;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cboLabel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblLabel;
		private ValtaVel.CustomFormControl customFormControl;
		private System.Windows.Forms.Button btnPreview;
		private System.Windows.Forms.Button btnChooseAdditionalImageFile;
		private System.Windows.Forms.CheckBox chkUseAsDefault;
		private System.Windows.Forms.CheckBox chkIncludeImage;
		private System.Windows.Forms.GroupBox grpLabel;
		private System.Windows.Forms.GroupBox grpPreview;

		/// <summary>
		/// Label form for the slab
		/// </summary>
		/// <param name="connParams">Connection string parameters</param>
		/// <param name="slab">Slab record</param>
		/// <param name="changeDefaultLabel">Don't save the label to the slab, instead set the default label</param>
		public SlabLabelForm(SlabsmithDBDataContext.ConnectionParameters connParams, Slab slab, bool changeDefaultLabel = false)
		{
		}

		private void LoadComboboxLabelSelections()
		{
		}

		private void LoadSlabLabel()
		{
		}

		/// <summary>
		/// Passed by reference so the attribute value is replaced only when the slabtribute is
		/// present.
		/// </summary>
		private static void LoadIfExists(ref object att, SlabtributeDef tributeDef)
		{
		}

		/// <summary>
		/// Builds the named values a label template draws from, keyed by tag name.
		/// </summary>
		private Dictionary<string, object> TagObjectData()
		{
			return null;
		}

		public void LoadSlabData(string slabLabelFile)
		{
		}

		private void cmdChooseAdditionalImageFile_Click(object sender, EventArgs e)
		{
		}

		private void AddImageFromFile(object sender, System.EventArgs e)
		{
		}

		public string SelectedLabel
		{
			get { return null; }
			set { }
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
		}

		private void Preview_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Combobox entry for a label. RealName holds the name and ToString supplies the text the
		/// combobox shows.
		/// </summary>
		private class AdhocLabelItem
		{
			private string _name;

			public string RealName
			{
				get { return null; }
				set { }
			}

			public AdhocLabelItem(string name)
			{
			}

			public override string ToString()
			{
				return null;
			}
		}

		/// <summary>
		/// Proposes a file name for a label from its name.
		/// </summary>
		private string SuggestFilename(string labelName)
		{
			return null;
		}

		private void RenameComboboxItems_Click(object sender, EventArgs e)
		{
		}

		private void btnDuplicateComboboxItem_Click(object sender, System.EventArgs e)
		{
		}

		private void btnDeleteComboboxItem_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Enables or disables the controls to match the current selection.
		/// </summary>
		private void UpdateControlStates()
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

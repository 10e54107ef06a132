/*
 * Asks the user a yes-or-no question: the OK and Cancel handlers set DialogResult and close the
 * form, so a caller using ShowDialog gets the answer as its return value. AdjustOrigin is a flag
 * the caller sets or reads, and neither handler changes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SlabLib
{
	public partial class SetOriginForm : Form
	{
		bool adjustOrigin;
		private System.ComponentModel.IContainer components;
		private SplitContainer splitContainer1;
		private RichTextBox richTextBox1;
		private Label label1;
		private Button btnCancel;
		private Button btnOK;

		public bool AdjustOrigin {
			get {
				return adjustOrigin;
			}
			set {
				adjustOrigin = value;
			}
		}
		/// <summary>
		/// Displays a form to ask if moveo of origin is required.
		/// </summary>
		public SetOriginForm ()
		{
			InitializeComponent ();
		}

		#region Dispose and button handlers
		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}
		private void btnCancel_Click (object sender, EventArgs e)
		{
			// DialogResult is set before Close, so ShowDialog returns Cancel.
			DialogResult = DialogResult.Cancel;
			this.Close ();
		}
		private void btnOK_Click (object sender, EventArgs e)
		{
			// The same pattern yields OK to the caller.
			DialogResult = DialogResult.OK;
			this.Close ();
		}

		#endregion
	}
}

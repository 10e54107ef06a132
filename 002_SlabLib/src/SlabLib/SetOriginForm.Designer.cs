using System.Windows.Forms;

namespace SlabLib
{
	partial class SetOriginForm
	{
		private void InitializeComponent ()
		{
			this.splitContainer1 = new SplitContainer ();
			this.richTextBox1 = new RichTextBox ();
			this.label1 = new Label ();
			this.btnOK = new Button ();
			this.btnCancel = new Button ();
			this.splitContainer1.SuspendLayout ();
			this.SuspendLayout ();
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Orientation = Orientation.Horizontal;
			this.splitContainer1.Size = new System.Drawing.Size (324, 190);
			this.splitContainer1.SplitterDistance = 100;
			this.splitContainer1.FixedPanel = FixedPanel.Panel2;
			this.splitContainer1.Panel1.Controls.Add (this.richTextBox1);
			this.splitContainer1.Panel2.Controls.Add (this.label1);
			this.splitContainer1.Panel2.Controls.Add (this.btnOK);
			this.splitContainer1.Panel2.Controls.Add (this.btnCancel);
			this.richTextBox1.Dock = DockStyle.Fill;
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Text = "The origin of the slab is about to move to the chosen point. Positions measured from the old origin will be measured from the new one.";
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point (12, 12);
			this.label1.Text = "Move the origin?";
			this.btnOK.Location = new System.Drawing.Point (156, 36);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler (this.btnOK_Click);
			this.btnCancel.Location = new System.Drawing.Point (237, 36);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler (this.btnCancel_Click);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size (324, 190);
			this.Controls.Add (this.splitContainer1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = "Set origin";
			this.splitContainer1.ResumeLayout (false);
			this.ResumeLayout (false);
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using ServiceContracts;

namespace SlabLib
{
	/// <summary>
	/// Lets the user check attribute choices in a tree after a scan, then commit the changes.
	/// </summary>
	public class ScanChoicesForm : Form
	{
		private List<SlabtributeChoiceManagement.ChoiceListItem> choiceItems;
		private SlabtributeChoiceManagement choiceManagement;
		/// <summary>
		/// Public field, so any caller can replace or clear the handler at any time.
		/// </summary>
		public ScanDoneHandler scanDoneHandler;
		/// <summary>
		/// The scan has its own thread, separate from the form's UI thread.
		/// </summary>
		private Thread scanThread;
		private IContainer components;
		private Label label1;
		private Button buttonOK;
		private Button buttonCancel;
		private TreeView treeView1;

		public ScanChoicesForm(ServiceContracts.SlabsmithDBDataContext database)
		{
		}

		private void LoadChoices()
		{
		}

		private void ScanChoices()
		{
		}

		private void ScanChoicesForm_Load(object sender, EventArgs e)
		{
		}

		public void CommitChanges()
		{
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
		}

		private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Signature the scan hands its choice manager to when scanning is done; the handler is
		/// held in the public scanDoneHandler field.
		/// </summary>
		public delegate void ScanDoneHandler(SlabtributeChoiceManagement choiceMgr);
	}
}

/*
 * A dialog that scans for slabtribute values that are not yet choices, shows them for checking,
 * and adds the checked values as choices. The scan starts on a background thread when the form
 * loads and stores its result in choiceItems. It then hands LoadChoices to the UI thread with
 * BeginInvoke, and OK stays disabled until that has run. Both the scan and the commit go through
 * the same SlabtributeChoiceManagement. The optional scanDoneHandler is called once the scan ends,
 * on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using ServiceContracts;

namespace SlabLib
{
	public class ScanChoicesForm : Form
	{
		private List<SlabtributeChoiceManagement.ChoiceListItem> choiceItems;
		private SlabtributeChoiceManagement choiceManagement;
		/// <summary>
		/// Set by the caller before the form loads; called from the scan thread, not the UI thread.
		/// </summary>
		public ScanDoneHandler scanDoneHandler;
		private Thread scanThread;
		private IContainer components;
		private Label label1;
		private Button buttonOK;
		private Button buttonCancel;
		private TreeView treeView1;

		public ScanChoicesForm(ServiceContracts.SlabsmithDBDataContext database)
		{
			InitializeComponent();
			choiceManagement = new SlabtributeChoiceManagement(database);
		}

		/// <summary>
		/// Shows what the scan found: a node per definition with its unknown values under it.
		/// </summary>
		private void LoadChoices()
		{
			treeView1.BeginUpdate();
			treeView1.Nodes.Clear();
			foreach (SlabtributeChoiceManagement.ChoiceListItem item in choiceItems)
			{
				TreeNode definition = treeView1.Nodes.Add(item.name);
				if (item.choices != null)
					foreach (string choice in item.choices)
						definition.Nodes.Add(choice);
			}
			treeView1.ExpandAll();
			treeView1.EndUpdate();
			label1.Text = choiceItems.Count == 0 ? "No unknown choices were found." : "Check the values to add as choices:";
			// OK was disabled in InitializeComponent until results are shown.
			buttonOK.Enabled = true;
		}

		private void ScanChoices()
		{
			choiceItems = choiceManagement.ScanForUnknownSlabtributeChoices();
			// BeginInvoke needs the window's handle; if the form is already gone, the tree is
			// simply not filled.
			if (IsHandleCreated && !IsDisposed)
				BeginInvoke(new MethodInvoker(LoadChoices));
			if (scanDoneHandler != null)
				scanDoneHandler(choiceManagement);
		}

		private void ScanChoicesForm_Load(object sender, EventArgs e)
		{
			// A background thread, so an unfinished scan doesn't keep the process alive.
			scanThread = new Thread(ScanChoices) { IsBackground = true };
			scanThread.Start();
		}

		/// <summary>
		/// Adds the checked values as choices of their definitions.
		/// </summary>
		public void CommitChanges()
		{
			List<SlabtributeChoiceManagement.ChoiceListItem> chosen = new List<SlabtributeChoiceManagement.ChoiceListItem>();
			foreach (TreeNode definition in treeView1.Nodes)
			{
				List<string> checkedChoices = new List<string>();
				foreach (TreeNode choice in definition.Nodes)
					if (choice.Checked)
						checkedChoices.Add(choice.Text);
				// Definitions with no checked value are left out of the call.
				if (checkedChoices.Count > 0)
					chosen.Add(new SlabtributeChoiceManagement.ChoiceListItem { name = definition.Text, choices = checkedChoices });
			}
			if (chosen.Count > 0)
				choiceManagement.AddChoices(chosen);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			CommitChanges();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Checking a definition checks all its values.
		/// </summary>
		private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Unknown means the check came from code, including the loop below, so child updates
			// don't cascade again; unchecking a definition also unchecks its values.
			if (e.Action == TreeViewAction.Unknown)
				return;
			foreach (TreeNode child in e.Node.Nodes)
				child.Checked = e.Node.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			label1 = new Label();
			treeView1 = new TreeView();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			label1.Location = new System.Drawing.Point(12, 9);
			label1.Size = new System.Drawing.Size(360, 20);
			label1.Text = "Scanning the slabs for values that are not choices...";
			treeView1.CheckBoxes = true;
			treeView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			treeView1.Location = new System.Drawing.Point(12, 32);
			treeView1.Size = new System.Drawing.Size(360, 280);
			treeView1.AfterCheck += treeView1_AfterCheck;
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.Enabled = false;
			buttonOK.Location = new System.Drawing.Point(216, 320);
			buttonOK.Size = new System.Drawing.Size(75, 23);
			buttonOK.Text = "OK";
			buttonOK.Click += buttonOK_Click;
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(297, 320);
			buttonCancel.Size = new System.Drawing.Size(75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.Click += buttonCancel_Click;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(384, 355);
			Controls.Add(label1);
			Controls.Add(treeView1);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			Text = "Scan Choices";
			Load += ScanChoicesForm_Load;
			ResumeLayout(false);
		}

		public delegate void ScanDoneHandler(SlabtributeChoiceManagement choiceMgr);
	}
}

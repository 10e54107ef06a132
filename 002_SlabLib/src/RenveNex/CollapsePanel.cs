/*
 * Builds a user control with a title bar, holding a title label, a min/max button and a close
 * button, above a panel that hides when collapsed. Callers put their own controls into
 * ControlPanel, and CollapsePanelDesigner opens that panel for editing in the designer. Collapsing
 * saves the current height and shrinks the control to the title bar; expanding restores the saved
 * height. The close button raises Exit, with the control as sender, and does nothing more itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;

namespace RenveNex
{
	[Designer(typeof(CollapsePanelDesigner))]
	public class CollapsePanel : System.Windows.Forms.UserControl
	{
		public delegate void ExitHandler(object sender, EventArgs e);
		private ExitHandler exitHandler;

#region " VISUAL DESIGNER GENERATED CODE "
		private System.ComponentModel.IContainer components;

#endregion

public new string AccessibleDescription
	{
		get { return base.AccessibleDescription; }
		set { base.AccessibleDescription = value; }
		}

		[Category("Custom"), Localizable(true), Description("Collapse panel title text")]
		public string Title
	{
		get { return ldTitle.Text; }
		set { ldTitle.Text = value; }
		}

		[Category("Custom"), Description("Title background color")]
		public Color TitleBackgroundColor
	{
		get { return tcpCollapsePanel.BackColor; }
		set { tcpCollapsePanel.BackColor = value; }
		}

		[Category("Custom"), Description("Background color for collapse portion")]
		public Color CollapsePanelBackColor
	{
		get { return pnlCollapsePanel.BackColor; }
		set { pnlCollapsePanel.BackColor = value; }
		}

		[Category("Custom"), Description("Gets the width of the CollapsePanel")]
		public int PanelWidth
	{
		get { return Width; }
		set { Width = value; }
		}

		[Category("Custom"), Description("Sets visibility of exit button")]
		public bool ShowExitButton
	{
		get { return showExitButton; }
		set { showExitButton = value; ibClose.Visible = value; }
		}

		[Category("Custom"), Description("Sets visibility of min/max button")]
		public bool ShowMinMaxArrow
	{
		get { return showMinMaxArrow; }
		set { showMinMaxArrow = value; btnMinMax.Visible = value; }
		}

		[Category("Custom"), Description("Event for exit button press")]
		public event ExitHandler Exit
	{
		add { exitHandler += value; }
		remove { exitHandler -= value; }
		}

		[Category("Custom"), Description("collapse state of the collapse panel.")]
		public bool Collapsed
	{
		get { return collapsed; }
		// The early return keeps the saved height from being overwritten when the value does not
		// change. Example: at height 150, collapsing stores 150 and sets the height to 26, the
		// title bar's height; expanding sets 150 again. Because collapsed starts false,
		// expandedHeight is read only after a collapse has stored it.
		set { if (value == collapsed) return;
			collapsed = value;
			if (collapsed) expandedHeight = Height;
			pnlCollapsePanel.Visible = !collapsed;
			btnMinMax.Text = collapsed ? "+" : "-";
			Height = collapsed ? tcpCollapsePanel.Height : expandedHeight; }
		}

		/// <summary>
		/// Content serialization makes the designer write out the controls placed inside the panel
		/// rather than the panel property itself.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Panel ControlPanel
	{
		get { return pnlCollapsePanel; }
		}

		[Category("Custom"), Description("sizing mode of the collapsed area.")]
		public bool CollapsePanelAutoSize
	{
		get { return pnlCollapsePanel.AutoSize; }
		set { pnlCollapsePanel.AutoSize = value; }
		}

		[Category("Custom"), Description("sizing mode of the collapsed area.")]
		public AutoSizeMode ControlPanelSizeMode
	{
		get { return pnlCollapsePanel.AutoSizeMode; }
		set { pnlCollapsePanel.AutoSizeMode = value; }
		}
		public CollapsePanel() {
			InitializeComponent();
		}

		/// <summary>
		/// Both handlers go through Collapsed, so the button text, the panel visibility and the
		/// height change together.
		/// </summary>
		void CollapseButton_Click (object sender, System.EventArgs e) {
			Collapsed = true;
		}

		void ExpandButton_Click (object sender, System.EventArgs e) {
			Collapsed = false;
		}

		#region " Dispose "

		protected override void Dispose (bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion " Dispose "

		private System.Windows.Forms.TableLayoutPanel tcpContainer;
		private System.Windows.Forms.Label ldTitle;
		private System.Windows.Forms.Button ibClose;
		private System.Windows.Forms.Button btnMinMax;
		private System.Windows.Forms.TableLayoutPanel tcpCollapsePanel;
		private System.Windows.Forms.Panel pnlCollapsePanel;
		private bool collapsed;
		private int expandedHeight;
		private bool showExitButton = true;
		private bool showMinMaxArrow = true;

		/// <summary>
		/// The min/max button picks collapse or expand from the current state. The close button
		/// calls the Exit handlers only when there are subscribers.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.tcpContainer = new System.Windows.Forms.TableLayoutPanel();
			this.tcpCollapsePanel = new System.Windows.Forms.TableLayoutPanel();
			this.ldTitle = new System.Windows.Forms.Label();
			this.btnMinMax = new System.Windows.Forms.Button();
			this.ibClose = new System.Windows.Forms.Button();
			this.pnlCollapsePanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// title bar: title, min/max and close buttons
			this.ldTitle.Dock = DockStyle.Fill;
			this.ldTitle.TextAlign = ContentAlignment.MiddleLeft;
			this.ldTitle.Name = "ldTitle";
			this.btnMinMax.Size = new Size(22, 22);
			this.btnMinMax.Text = "-";
			this.btnMinMax.Name = "btnMinMax";
			this.btnMinMax.Click += (s, e) => { if (collapsed) ExpandButton_Click(s, e); else CollapseButton_Click(s, e); };
			this.ibClose.Size = new Size(22, 22);
			this.ibClose.Text = "x";
			this.ibClose.Name = "ibClose";
			this.ibClose.Click += (s, e) => { if (exitHandler != null) exitHandler(this, e); };
			this.tcpCollapsePanel.ColumnCount = 3;
			this.tcpCollapsePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			this.tcpCollapsePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tcpCollapsePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tcpCollapsePanel.RowCount = 1;
			this.tcpCollapsePanel.Dock = DockStyle.Top;
			this.tcpCollapsePanel.Height = 26;
			this.tcpCollapsePanel.Margin = new Padding(0);
			this.tcpCollapsePanel.Controls.Add(this.ldTitle, 0, 0);
			this.tcpCollapsePanel.Controls.Add(this.btnMinMax, 1, 0);
			this.tcpCollapsePanel.Controls.Add(this.ibClose, 2, 0);
			// the panel that collapses
			this.pnlCollapsePanel.Dock = DockStyle.Fill;
			this.pnlCollapsePanel.Name = "pnlCollapsePanel";
			this.tcpContainer.Dock = DockStyle.Fill;
			this.tcpContainer.ColumnCount = 1;
			this.tcpContainer.RowCount = 2;
			this.tcpContainer.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tcpContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			this.tcpContainer.Margin = new Padding(0);
			this.tcpContainer.Controls.Add(this.tcpCollapsePanel, 0, 0);
			this.tcpContainer.Controls.Add(this.pnlCollapsePanel, 0, 1);
			this.Controls.Add(this.tcpContainer);
			this.Name = "CollapsePanel";
			this.Size = new Size(200, 150);
			this.ResumeLayout(false);
		}
	}
}

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;

namespace RenveNex
{
	/// <summary>
	/// The designer attribute lets controls be dropped onto the panel on a design surface.
	/// </summary>
	[Designer(typeof(CollapsePanelDesigner))]
	public class CollapsePanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Raised from the exit button; the delegate has the same shape as EventHandler.
		/// </summary>
		public delegate void ExitHandler(object sender, EventArgs e);
		/// <summary>
		/// Backing delegate for the Exit event; the add and remove accessors have to combine into
		/// and remove from this field.
		/// </summary>
		private ExitHandler exitHandler;

#region " VISUAL DESIGNER GENERATED CODE "
		private System.ComponentModel.IContainer components;

#endregion

/// <summary>
/// Hides the inherited property with new, so code that holds the panel as a Control still reaches
/// the base member.
/// </summary>
public new string AccessibleDescription
	{
[MethodImpl(MethodImplOptions.NoInlining)]
get { 
			return null; }
	[MethodImpl(MethodImplOptions.NoInlining)]
set { 
		}
	}

		/// <summary>
		/// Localizable, so the designer writes the title to the form's resources, not into code.
		/// </summary>
		[Category("Custom"), Localizable(true), Description("Collapse panel title text")]
		public string Title {

[MethodImpl(MethodImplOptions.NoInlining)]
get {
			return null; }
	[MethodImpl(MethodImplOptions.NoInlining)]
set {
		}
	}

		[Category("Custom"), Description("Title background color")]
		public Color TitleBackgroundColor
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return default(Color);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

		[Category("Custom"), Description("Background color for collapse portion")]
		public Color CollapsePanelBackColor {

[MethodImpl(MethodImplOptions.NoInlining)]
get {
			return default(Color); }
	[MethodImpl(MethodImplOptions.NoInlining)]
set {
			 }
	}

		[Category("Custom"), Description("Gets the width of the CollapsePanel")]
		public int PanelWidth
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

		[Category("Custom"), Description("Sets visibility of exit button")]
		public bool ShowExitButton
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

		[Category("Custom"), Description("Sets visibility of min/max button")]
		public bool ShowMinMaxArrow
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

		[Category("Custom"), Description("Event for exit button press")]
		public event ExitHandler Exit
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
add
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
remove
		{
		}
	}

		[Category("Custom"), Description("collapse state of the collapse panel.")]
		public bool Collapsed
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

		/// <summary>
		/// Content visibility makes the designer serialize the children placed in this panel rather
		/// than the panel reference.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Panel ControlPanel {
		[MethodImpl(MethodImplOptions.NoInlining)]
get {
			return null; }
	}

		[Category("Custom"), Description("sizing mode of the collapsed area.")]
		public bool CollapsePanelAutoSize
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

		/// <summary>
		/// Sizing mode for the inner panel; it sits next to CollapsePanelAutoSize, so the two
		/// settings belong together.
		/// </summary>
		[Category("Custom"), Description("sizing mode of the collapsed area.")]
		public AutoSizeMode ControlPanelSizeMode
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return default(AutoSizeMode);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}
		/// <summary>
		/// InitializeComponent must run before any property setter touches the child controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
public CollapsePanel() {
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void CollapseButton_Click (object sender, System.EventArgs e) {
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void ExpandButton_Click (object sender, System.EventArgs e) {
		}

		#region " Dispose "

		/// <summary>
		/// Releases the components container along with the child controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
protected override void Dispose (bool disposing) {
		}

		#endregion " Dispose "

		/// <summary>
		/// Child controls created by InitializeComponent: title label, close and min/max buttons,
		/// and the panel that collapses.
		/// </summary>
		private System.Windows.Forms.TableLayoutPanel tcpContainer;
		private System.Windows.Forms.Label ldTitle;
		private System.Windows.Forms.Button ibClose;
		private System.Windows.Forms.Button btnMinMax;
		private System.Windows.Forms.TableLayoutPanel tcpCollapsePanel;
		private System.Windows.Forms.Panel pnlCollapsePanel;

		[MethodImpl(MethodImplOptions.NoInlining)]
private void InitializeComponent() {
		}
	}
}

/*
 * Supplies the design-time behaviour of CollapsePanel. It enables the inner ControlPanel for
 * design mode, so controls can be dropped into the collapsible area; the drag overrides only pass
 * to the base.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;


namespace RenveNex
{
	public class CollapsePanelDesigner : System.Windows.Forms.Design.ParentControlDesigner
	{
        private CollapsePanel collapsePanel;

public override void Initialize(System.ComponentModel.IComponent component) {
			base.Initialize(component);
			collapsePanel = (CollapsePanel)component;
			EnableDesignMode(collapsePanel.ControlPanel, "ControlPanel");
		}

protected override void OnDragEnter(DragEventArgs de) {
			base.OnDragEnter(de);
		}

protected override void OnDragLeave(EventArgs e) {
			base.OnDragLeave(e);
		}

protected override void OnDragComplete(DragEventArgs de) {
			base.OnDragComplete(de);
		}
	}
}

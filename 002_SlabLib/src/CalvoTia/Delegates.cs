using System;

namespace CalvoTia
{
	/// <summary>
	/// Raised after a tracked list changes, by an edit, an undo or a redo.
	/// </summary>
	public delegate void OnListChanged(object sender, EventArgs e);

	/// <summary>
	/// Raised after a layer is shown or hidden.
	/// </summary>
	public delegate void VisibleChangedHandler(object sender, EventArgs e);
}

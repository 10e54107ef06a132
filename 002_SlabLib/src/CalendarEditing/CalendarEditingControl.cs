using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace CalendarEditing
{
	/// <summary>
	/// Date picker hosted by the grid as an in-cell editor; the grid drives it only through
	/// IDataGridViewEditingControl.
	/// </summary>
	internal class CalendarEditingControl : System.Windows.Forms.DateTimePicker, System.Windows.Forms.IDataGridViewEditingControl
	{
		/// <summary>
		/// Owning grid and the row being edited are set by the grid before each edit.
		/// </summary>
		private System.Windows.Forms.DataGridView dataGridView;
		/// <summary>
		/// Tracks an unsaved change so the grid knows whether to commit the value when the edit
		/// ends.
		/// </summary>
		private bool valueChanged;
		private int rowIndex;

		[MethodImpl(MethodImplOptions.NoInlining)]
public CalendarEditingControl()
		{
		}

        #region IDataGridViewEditingControl Members
		public object EditingControlFormattedValue
	{
[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return null;
		}
[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

/// <summary>
/// The context tells whether the grid is formatting, parsing or committing the value.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
	{
		return null;
	}

[MethodImpl(MethodImplOptions.NoInlining)]
public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
	{
	}

public int EditingControlRowIndex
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

		/// <summary>
		/// Returning true keeps the key in the picker; returning false lets the grid handle it, for
		/// example for cell navigation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
		return true;
	}

[MethodImpl(MethodImplOptions.NoInlining)]
public void PrepareEditingControlForEdit(bool selectAll)
	{
	}

/// <summary>
/// When true, the grid may move or resize the control after each value change.
/// </summary>
public bool RepositionEditingControlOnValueChange
	{
[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return true;
		}
	}

public DataGridView EditingControlDataGridView
	{
	[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return null;
		}
	[MethodImpl(MethodImplOptions.NoInlining)]
set
		{
		}
	}

public bool EditingControlValueChanged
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

public Cursor EditingPanelCursor
	{
[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return null;
		}
	}

		/// <summary>
		/// Value changes must be reported to the grid, or it treats the cell as unchanged and drops
		/// the edit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
protected override void OnValueChanged(EventArgs eventargs)
		{
		}
                #endregion
	}
}

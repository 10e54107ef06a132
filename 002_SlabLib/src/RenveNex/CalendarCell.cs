using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using CalendarEditing;

namespace RenveNex
{
/// <summary>
/// Text-box cell that edits through a date picker instead of a text box.
/// </summary>
public class CalendarCell : DataGridViewTextBoxCell
{
public CalendarCell()
			: base()
	{
		// Short date format.
		this.Style.Format = "d";
	}

/// <summary>
/// The grid calls this each time editing starts on a cell, passing the cell's formatted value and
/// style. The text box cell's base would put its own text box editor in place of the date picker,
/// so the picker is joined to the grid here.
/// </summary>
public override void InitializeEditingControl(int rowIndex,
			object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
	{
		CalendarEditingControl ctl = DataGridView.EditingControl as CalendarEditingControl;
		if (ctl == null)
			return;
		ctl.EditingControlDataGridView = DataGridView;
		ctl.ApplyCellStyleToEditingControl(dataGridViewCellStyle);
		ctl.Value = this.Value is DateTime ? (DateTime)this.Value : (DateTime)this.DefaultNewRowValue;
	}

/// <summary>
/// The grid creates and reuses an editing control of this type.
/// </summary>
public override Type EditType
	{
get
		{
			return typeof(CalendarEditingControl);
		}
	}

public override Type ValueType
	{
get
		{
			return typeof(DateTime);
		}
	}

public override object DefaultNewRowValue
	{
get
		{
			return DateTime.Now;
		}
	}
}
}

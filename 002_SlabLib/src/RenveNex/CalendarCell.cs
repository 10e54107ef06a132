using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace RenveNex
{
/// <summary>
/// Text-box cell that edits through a date picker instead of a text box.
/// </summary>
public class CalendarCell : DataGridViewTextBoxCell
{
[MethodImpl(MethodImplOptions.NoInlining)]
public CalendarCell()
			: base()
	{
	}

/// <summary>
/// The grid calls this each time editing starts on a cell, passing the cell's formatted value and
/// style.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public override void InitializeEditingControl(int rowIndex,
			object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
	{
	}

/// <summary>
/// The grid creates and reuses an editing control of this type.
/// </summary>
public override Type EditType
	{
[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return null;
		}
	}

public override Type ValueType
	{
[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return null;
		}
	}

public override object DefaultNewRowValue
	{
[MethodImpl(MethodImplOptions.NoInlining)]
get
		{
			return null;
		}
	}
}
}

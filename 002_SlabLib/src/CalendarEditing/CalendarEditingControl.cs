/*
 * Turns a DateTimePicker into the in-cell editor of a DataGridView. The grid hands it the owning
 * grid and the row index, applies the cell style, and reads the value back as short-date text
 * through EditingControlFormattedValue. Each change in the picker marks the control as changed and
 * tells the grid that the current cell is dirty, so the grid commits the edit.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace CalendarEditing
{
	internal class CalendarEditingControl : System.Windows.Forms.DateTimePicker, System.Windows.Forms.IDataGridViewEditingControl
	{
		private System.Windows.Forms.DataGridView dataGridView;
		private bool valueChanged;
		private int rowIndex;

public CalendarEditingControl()
		{
			this.Format = DateTimePickerFormat.Short;
		}

        #region IDataGridViewEditingControl Members
		public object EditingControlFormattedValue
	{
get
		{
			return this.Value.ToShortDateString();
		}
set
		{
			// Only string values are parsed, and DateTime.Parse throws on text it cannot read.
			// Values of any other type are ignored, and the picker keeps its date.
			if (value is string)
				this.Value = DateTime.Parse((string)value);
		}
	}

public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
	{
		return EditingControlFormattedValue;
	}

public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
	{
		this.Font = dataGridViewCellStyle.Font;
		this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
		// The foreground and background colours go to the drop-down month calendar, not to the
		// date text in the box.
		this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
	}

public int EditingControlRowIndex
	{
get
		{
			return rowIndex;
		}
set
		{
			rowIndex = value;
		}
	}

/// <summary>
/// Arrow, Home, End and paging keys always stay with the picker so the user can move between date
/// parts. Any other key goes to the grid when the grid asks for it.
/// </summary>
public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
		switch (keyData & Keys.KeyCode)
		{
			case Keys.Left: case Keys.Up: case Keys.Down: case Keys.Right:
			case Keys.Home: case Keys.End: case Keys.PageDown: case Keys.PageUp:
				return true;
			default:
				return !dataGridViewWantsInputKey;
		}
	}

public void PrepareEditingControlForEdit(bool selectAll)
	{
	}

public bool RepositionEditingControlOnValueChange
	{
get
		{
			return true;
		}
	}

public DataGridView EditingControlDataGridView
	{
get
		{
			return dataGridView;
		}
set
		{
			dataGridView = value;
		}
	}

public bool EditingControlValueChanged
	{
get
		{
			return valueChanged;
		}
set
		{
			valueChanged = value;
		}
	}

public Cursor EditingPanelCursor
	{
get
		{
			return base.Cursor;
		}
	}

protected override void OnValueChanged(EventArgs eventargs)
		{
			// The flag is set before the grid is told, so the grid already sees the control as
			// changed. The null check covers changes made before the grid is attached.
			valueChanged = true;
			if (dataGridView != null)
				dataGridView.NotifyCurrentCellDirty(true);
			base.OnValueChanged(eventargs);
		}
                #endregion
	}
}

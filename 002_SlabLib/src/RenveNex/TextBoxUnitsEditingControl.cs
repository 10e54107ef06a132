/*
 * Turns TextBoxUnits into a DataGridView editor. The cell supplies its grid, style, units and
 * value, the formatted value is the rebuilt Text, and each text change marks the grid's current
 * cell dirty so the grid commits the edit.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using RenveNex;

namespace RenveNex
{
    class TextBoxUnitsEditingControl : TextBoxUnits, IDataGridViewEditingControl
    {
        DataGridView dataGridView;
        private bool valueChanged = false;
        int rowIndex;

        public TextBoxUnitsEditingControl()
        {
        }

        public object EditingControlFormattedValue
        {
            get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            set
            {
                // Non-string values are ignored; a string goes through the Text setter, which
                // parses it as a measurement.
                if (value is string) Text = (string)value;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return Text;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle cellStyle)
        {
            Font = cellStyle.Font;
            ForeColor = cellStyle.ForeColor;
            BackColor = cellStyle.BackColor;
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Returning true for every key keeps all keys, arrows included, inside the box while
            // editing.
            return true;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll) SelectAll();
        }

        public bool RepositionEditingControlOnValueChange { get { return true; } }

        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        public bool EditingControlValueChanged { 
            // Always reports a change, whatever was stored in valueChanged.
            get { return true; } 
            set { valueChanged = value; } 
        }

        public Cursor EditingPanelCursor { get { return null; } }

        protected override void OnTextChanged(EventArgs e)
        {
            valueChanged = true;
            if (dataGridView != null) dataGridView.NotifyCurrentCellDirty(true);
            base.OnTextChanged(e);
        }
    }
}

/*
 * A grid cell whose value is a Measurement. It stores a measurement type, internal units and
 * display units, shows values with UnitsMixin.Display in the display units, and edits them with a
 * TextBoxUnitsEditingControl that receives these settings and the current value. Parsing uses the
 * editor's own value while this cell is the current cell, and UnitsMixin.Parse otherwise. Clone
 * copies the three settings, so a column's template cell passes them on to each cell the grid
 * creates from it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;  // for DataGridView, etc.
using System.Security.Permissions;
using GarviZo;
using UnitSelection = GarviZo.Measurement.UnitSelection;
using MeasurementType = GarviZo.Measurement.MeasurementType;

namespace RenveNex
{
    public class TextBoxUnitsCell : DataGridViewTextBoxCell
    {
        private MeasurementType measurementtype;
        private UnitSelection internalunits;
        private UnitSelection displayunits;

        public TextBoxUnitsCell()
        { }

        public MeasurementType MeasurementType
        {
            get { return measurementtype; }
            set { measurementtype = value; }
        }

        public UnitSelection DisplayUnits
        {
            get { return displayunits; }
            set { displayunits = value; }
        }

        public UnitSelection InternalUnits
        {
            get { return internalunits; }
            set { internalunits = value; }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The text box cell's base would put its own text box editor in place of this one, so
            // the editor is joined to the grid here.
            TextBoxUnitsEditingControl control = DataGridView.EditingControl as TextBoxUnitsEditingControl;
            // The cast yields null when the grid's editor is of another type, and in that case
            // nothing is set up.
            if (control != null)
            {
                control.EditingControlDataGridView = DataGridView;
                control.ApplyCellStyleToEditingControl(dataGridViewCellStyle);
                // The type and units are set before Value, so the value arrives with this cell's
                // settings already in place on the editor.
                control.MeasurementType = measurementtype;
                control.InternalUnits = internalunits;
                control.DisplayUnits = displayunits;
                Measurement measurement = this.Value as Measurement;
                // A null or non-Measurement cell value is replaced by DefaultNewRowValue, which is
                // a new Measurement in the internal units.
                control.Value = measurement ?? (Measurement)DefaultNewRowValue;
            }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            Measurement m = value as Measurement;
            // A null format is passed to Display. Values that are not Measurements, such as null
            // or DBNull, fall back to the base text formatting.
            if (m != null) return UnitsMixin.Display(m, displayunits, null);
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        /// <summary>
        /// The editor's text back to a measurement in the cell's internal units. While this cell is
        /// edited, the measurement is the one the editor parsed from what was typed: its text is
        /// already rounded to the display units.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            TextBoxUnitsEditingControl control = DataGridView == null ? null : DataGridView.EditingControl as TextBoxUnitsEditingControl;
            // The editor's value belongs to this cell only when it is the current cell; any other
            // cell parses the text it was given.
            if (control != null && DataGridView.CurrentCell == this)
                return control.Value;
            return UnitsMixin.Parse(formattedValue as string, displayunits, internalunits, measurementtype);
        }

        public override object Clone()
        {
            // The base clone does not know the three private fields, so they are copied here.
            TextBoxUnitsCell cell = (TextBoxUnitsCell)base.Clone();
            cell.measurementtype = measurementtype;
            cell.internalunits = internalunits;
            cell.displayunits = displayunits;
            return cell;
        }

        public override Type EditType
        {
            get { return typeof(TextBoxUnitsEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(Measurement); }
        }

        public override object DefaultNewRowValue
        {
            // A new instance is built on each read, so new rows never share one Measurement
            // object.
            get { return new Measurement(internalunits, measurementtype); }
        }
    }
}

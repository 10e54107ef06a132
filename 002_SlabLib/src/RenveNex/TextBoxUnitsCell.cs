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
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // Only the units editor gets configured; any other editing control is left as the base
            // set it.
            TextBoxUnitsEditingControl control = DataGridView.EditingControl as TextBoxUnitsEditingControl;
            if (control != null)
            {
                control.MeasurementType = measurementtype;
                control.InternalUnits = internalunits;
                control.DisplayUnits = displayunits;
                // A cell value that is not a Measurement, including null, is replaced by a fresh
                // empty measurement in the cell's internal units and type.
                Measurement measurement = this.Value as Measurement;
                control.Value = measurement ?? (Measurement)DefaultNewRowValue;
            }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        public override Type EditType
        {
            get { return typeof(TextBoxUnitsEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(Measurement); }
        }

        /// <summary>
        /// Builds a new instance on every read, so rows never share one Measurement.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get { return new Measurement(internalunits, measurementtype); }
        }
    }
}

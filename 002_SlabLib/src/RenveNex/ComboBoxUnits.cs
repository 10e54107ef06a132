/*
 * Keeps a combo box's value as a Measurement held by a UnitsMixin, and every units property is
 * passed through to that mixin. Measurement items are formatted by the mixin, and picking one
 * assigns Value. Typed text goes to the mixin only while nothing is selected. Reading Text formats
 * Value, except while EventSuspender reports this control suspended, when the raw text is returned
 * instead. Writing Text parses the string into Value.
 */
using System.ComponentModel;
using System.Windows.Forms;

using GarviZo;
using static GarviZo.Measurement;
using GarviZo.ParsingLib;

namespace RenveNex
{
    /// <summary>
    /// Drop-down that carries a unit-aware measurement through a UnitsMixin; its items are
    /// measurements, shown in the display units, and picking one sets Value.
    /// </summary>
    public class ComboBoxUnits : ComboBox, IUnitsMixinOwnerTemplate
    {
        private UnitsMixin unitsMixin;

        public ComboBoxUnits()
        {
            // The Text getter and setter check for a null unitsMixin, which it is until this
            // assignment runs.
            unitsMixin = new UnitsMixin(this);
            FormattingEnabled = true;
        }

        /// <summary>
        /// Reads and writes the base combo text directly, skipping the parse and format done by the
        /// Text override.
        /// </summary>
        internal string RawText
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            Measurement m = e.ListItem as Measurement;
            // Only Measurement items are rewritten, using the current Format; other items keep the
            // text the base class produced.
            if (m != null) e.Value = MakeDisplayString(m, Format);
            base.OnFormat(e);
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            Measurement m = SelectedItem as Measurement;
            // A non-Measurement item leaves Value unchanged.
            if (m != null) Value = m;
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            // A SelectedIndex of -1 means the text was typed rather than picked, so only then is
            // it handed to the mixin for parsing.
            if (SelectedIndex < 0) unitsMixin.TextBox_TextChanged(this, e);
            base.OnTextChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        // UserForcedUnits is ignored by ComboBoxUnits
        public bool UserForcedUnits
        {
            // Always true, whatever the mixin holds.
            get { return true; }
        }

        [Description("Units used for the internal value")]
        [Category("Units definition")]
        public UnitSelection InternalUnits
        {
            get { return unitsMixin.InternalUnits; }
            set { unitsMixin.InternalUnits = value; }
        }
        [Description("Dimension/Area/Volume specification. not usually changed at runtime")]
        [Category("Units definition")]
        public MeasurementType MeasurementType
        {
            get { return unitsMixin.MeasurementType; }
            set { unitsMixin.MeasurementType = value; }
        }

        [Category("Units definition")]
        [Description("Format string for the numeric portion of the displayed value")]
        [Localizable(true)]
        public string Format
        {
            get { return unitsMixin.Format; }
            set { unitsMixin.Format = value; }
        }
        [Description("Units used for the displayed value and for interpreting input values that don't specify units")]
        [Category("Units definition")]
        public UnitSelection DisplayUnits
        {
            get { return unitsMixin.DisplayUnits; }
            // RefreshItems re-runs OnFormat for each item, so the list shows in the new units.
            set { unitsMixin.DisplayUnits = value; RefreshItems(); }
        }

        [Category("Units definition")]
        [Description("Default value")]
        public override string Text
        {
            // While suspended, the stored text is returned as it is, so the text shown is not
            // rebuilt from Value.
            get { return unitsMixin == null ? "" : (EventSuspender.IsSuspended(this) ? base.Text : unitsMixin.MakeDisplayString(Value, Format)); }
            set { if (unitsMixin != null) Value = unitsMixin.ParseMeasurement(value); }
        }
        [Description("Default value")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Units definition")]
        public Measurement Value { get { return unitsMixin.Value; } set { unitsMixin.Value = value; } }

        [Description("Normal control name, also used to define storage location for forced units")]
        [Category("Units definition")]
        public string Name { get { return unitsMixin.Name; } set { unitsMixin.Name = value; } }

        public string MakeDisplayString(Measurement m, string format)
        {
            return unitsMixin.MakeDisplayString(m, format);
        }
        public string UnformattedDisplayValue { get { return unitsMixin.UnformattedDisplayValue; } }

    }
}

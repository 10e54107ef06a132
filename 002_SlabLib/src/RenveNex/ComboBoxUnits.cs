using System.ComponentModel;
using System.Windows.Forms;

using GarviZo.Measurement;
using GarviZo.ParsingLib;

namespace RenveNex
{
    /// <summary>
    /// Drop-down that carries a unit-aware measurement through a UnitsMixin; every member shown
    /// returns null or true and accepts writes without storing them.
    /// </summary>
    public class ComboBoxUnits : ComboBox, IUnitsMixinOwnerTemplate
    {
        private UnitsMixin unitsMixin;

        public ComboBoxUnits()
        {
            // The mixin is given this control as its owner, so it is built before any property is
            // read.
            unitsMixin = new UnitsMixin(this);
        }

        /// <summary>
        /// Does not call base.Dispose, so the base combo box does not release its resources here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        // UserForcedUnits is ignored by ComboBoxUnits
        public bool UserForcedUnits
        {
            // Always true, so this control reports units as forced whatever the user did.
            get { return true; }
        }

        [Description("Units used for the internal value")]
        [Category("Units definition")]
        public UnitSelection InternalUnits
        {
            // Always null; a value assigned in the designer or at runtime is not kept.
            get { return null; }
            set
            {
            }
        }
        [Description("Dimension/Area/Volume specification. not usually changed at runtime")]
        [Category("Units definition")]
        public MeasurementType MeasurementType
        {
            get { return null; }
            set
            {
            }
        }

        [Category("Units definition")]
        [Description("Format string for the numeric portion of the displayed value")]
        [Localizable(true)]
        public string Format
        {
            get { return null; }
            set
            {
            }
        }
        [Description("Units used for the displayed value and for interpreting input values that don't specify units")]
        [Category("Units definition")]
        public UnitSelection DisplayUnits
        {
            get { return null; }
            set
            {
            }
        }

        [Category("Units definition")]
        [Description("Default value")]
        public override string Text { get { return null; } set { } }
        [Description("Default value")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Units definition")]
        public Measurement Value { get { return null; } set{} }

        [Description("Normal control name, also used to define storage location for forced units")]
        [Category("Units definition")]
        public string Name { get { return null; } set { } }

        public string MakeDisplayString(Measurement m, string format)
        {
            // Returns null whatever measurement and format are passed.
            return null;
        }
        public string UnformattedDisplayValue { get { return null; } }

    }
}

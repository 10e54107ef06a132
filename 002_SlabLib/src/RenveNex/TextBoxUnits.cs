/*
 * A text box that holds a Measurement instead of a plain string. A UnitsMixin created with the box
 * keeps the value, units, format and name, and the unit properties here pass straight through to
 * it. Reading Text rebuilds the string from Value, while RawText reads or writes what is actually
 * in the box. Text changes go to the mixin, and the mixin's ValueChanged is raised again as this
 * box's own event. Gaining focus calls the mixin's unit forcing with Name and swaps in the focus
 * colours, and losing focus releases both.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using GarviZo;
using UnitSelection = GarviZo.Measurement.UnitSelection;
using MeasurementType = GarviZo.Measurement.MeasurementType;

namespace RenveNex
{
    public partial class TextBoxUnits : TextBox, IUnitsMixinOwnerTemplate
    {
        //---
        UnitsMixin unitsMixin;

        //---
        public event ValueChangedHandler ValueChanged;

        /// <summary>
        /// Color.Empty, the default, means no focus colour; the focus handlers then leave the
        /// normal colour alone.
        /// </summary>
        Color BackColorFocused;
        Color ForeColorFocused;
        /// <summary>
        /// Set by the focus handlers so the focus colour setters can apply a new colour at once
        /// while the box is focused.
        /// </summary>
        bool IsFocused;

        //---
        public TextBoxUnits()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The mixin is created before the focus and text handlers are attached, because every one
        /// of those handlers calls into it.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            InitializeIUnitsMixinCore();
            this.GotFocus += new EventHandler(TextBoxUnits_GotFocus);
            this.LostFocus += new EventHandler(TextBoxUnits_LostFocus);
            this.TextChanged += new EventHandler(TextBoxUnits_TextChanged);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public bool UserForcedUnits { get { return true; } }

        [Description("Units used for the internal value"),
         Category("Units definition")]
        public UnitSelection InternalUnits
        {
            get { return unitsMixin.InternalUnits; }
            set { unitsMixin.InternalUnits = value; }
        }

        [Description("Dimension/Area/Volume specification. not usually changed at runtime"),
         Category("Units definition")]
        public MeasurementType MeasurementType
        {
            get { return unitsMixin.MeasurementType; }
            set { unitsMixin.MeasurementType = value; }
        }

        [Description("Format string for the numeric portion of the displayed value"),
        Category("Units definition")]
        [Localizable(true)]
        public string Format
        {
            get { return unitsMixin.Format; }
            set { unitsMixin.Format = value; }
        }

        [Description("Units used for the displayed value and for interpreting input values that don't specify units"),
         Category("Units definition")]
        public UnitSelection DisplayUnits
        {
            get { return unitsMixin.DisplayUnits; }
            set { unitsMixin.DisplayUnits = value; }
        }

        [Description("This property setter should not normally be used.  Prefer setting Value."),
         Obsolete("Prefer using Value", false),
         Category("Units definition")]
        public override string Text
        {
            // Returns a string including the unit name
            get
            {
                // Text is always rebuilt from Value, so it includes the unit name rather than
                // echoing what was typed. The base constructor reads it before the mixin exists,
                // and the base setter reads it while the mixin writes the shown text.
                if (unitsMixin == null) return "";
                if (EventSuspender.IsSuspended(this)) return base.Text;
                return unitsMixin.MakeDisplayString(Value, Format);
            }
            set
            {
                // This setter may only be used with a value returned from the Text getter.
                // It may not be used with just a string containing a number: there is no default unit.
                Measurement m = new Measurement(InternalUnits, MeasurementType);
                double d;
                // On success d holds the parsed number. On failure the else branch below replaces
                // whatever was typed.
                if (unitsMixin.TryParseMeasurementStringBase(value.ToString(), out d))
                {
                    switch (InternalUnits)
                    {
                        // For architectural internal units the number is divided by 12 and stored
                        // as FeetDecimal, not in the internal units: a parsed 30 becomes a 2.5
                        // FeetDecimal measurement.
                        case UnitSelection.EnglishArchitectural:
                            m = new Measurement(d / 12.0, UnitSelection.FeetDecimal, MeasurementType);
                            break;
                        default:
                            m = new Measurement(d, unitsMixin.InternalUnits, MeasurementType);
                            break;
                    }
                }
                else
                {
                    // Text that does not parse resets Value to a new Measurement in the internal
                    // units, so the typed text is lost.
                    m = new Measurement(InternalUnits, MeasurementType);
                }
                Value = m;
            }
        }

        [Description("Default value"),
        Category("Units definition"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Measurement Value
        {
            get { return unitsMixin.Value; }
            set { unitsMixin.Value = value; }
        }

        [Description("Normal control name, also used to define storage location for forced units"),
        Category("Units definition")]
        public string Name
        {
            get { return unitsMixin.Name; }
            set { unitsMixin.Name = value; }
        }

        /// <summary>
        /// The text as typed or shown, beside the Text that is rebuilt from Value.
        /// </summary>
        internal string RawText
        {
            // Goes around the overridden Text, so it neither rebuilds nor parses through the
            // mixin.
            get { return base.Text; }
            set { base.Text = value; }
        }

        public string MakeDisplayString(Measurement m, string format)
        {
            return unitsMixin.MakeDisplayString(m, format);
        }

        public string UnformattedDisplayValue
        {
            get { return unitsMixin.UnformattedDisplayValue; }
        }

        [Description("Color of the background when control has focus, as an alternate to the parent background color"),
         Category("Custom")]
        public Color FocusedBackgroundColor
        {
            get { return BackColorFocused; }
            set
            {
                BackColorFocused = value;
                // While unfocused, only the stored colour changes; it is applied on the next
                // GotFocus.
                if (IsFocused) BackColor = value;
            }
        }

        [Description("Color of the foreground when control has focus, as an alternate to the parent foreground color"),
        Category("Custom")]
        public Color FocusedForegroundColor
        {
            get { return ForeColorFocused; }
            set
            {
                ForeColorFocused = value;
                if (IsFocused) ForeColor = value;
            }
        }

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
            }
        }

        public void SetForeColor(Color color)
        {
            ForeColor = color;
        }

        void InitializeIUnitsMixinCore()
        {
            // Change events are suspended while the mixin is created.
            using (EventSuspender suspender = new ChangeEventSuspender(this))
            {
                // The mixin is handed this box as its owner, and the suspension ends when the
                // using block disposes the suspender.
                unitsMixin = new UnitsMixin(this);
                unitsMixin.ValueChanged += new ValueChangedHandler(unitsMixin_ValueChanged);
            }
        }

        void TextBoxUnits_GotFocus(object sender, EventArgs e)
        {
            // Name and the measurement type go to the mixin, and LostFocus releases the forcing
            // under that same Name.
            unitsMixin.forceDisplayUnits(Name, unitsMixin.MeasurementType);
            if (FocusedBackgroundColor != Color.Empty) { BackColor = BackColorFocused; }
            if (FocusedForegroundColor != Color.Empty) { ForeColor = ForeColorFocused; }
            IsFocused = true;
        }

        void TextBoxUnits_LostFocus(object sender, EventArgs e)
        {
            unitsMixin.releaseUnitsForce(Name);
            // ResetBackColor returns to the default or ambient colour, so a BackColor set directly
            // before focus is not restored afterwards.
            if (FocusedBackgroundColor != Color.Empty) { ResetBackColor(); }
            if (FocusedForegroundColor != Color.Empty) { ResetForeColor(); }
            IsFocused = false;
        }

        void TextBoxUnits_TextChanged(object sender, EventArgs e)
        {
            // Keeps the original sender, so the mixin sees this box as the source of the change.
            unitsMixin.TextBox_TextChanged(sender, e);
        }

        void unitsMixin_ValueChanged(object sender, EventArgs e)
        {
            // Passes on the sender the mixin raised the event with, which need not be this box.
            if (ValueChanged != null) ValueChanged(sender, e);
        }
    }
}

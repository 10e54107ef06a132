/*
 * Holds one double as a slabtribute value and converts text, unit-bearing measurements and other
 * convertible objects to it. GetData returns the double boxed, the form numeric queries test for.
 * DataAsText and SetData(string) both use the invariant culture, so the text round-trips on any
 * machine.
 */
namespace SlabLib.Slabtributes
{
    using System;

    [Serializable]
    public class SlabtributeNumeric : SlabtributeData
    {
        private double _num;

        public SlabtributeNumeric()
        {
        }

        public SlabtributeNumeric(string fieldName, bool oimUse, bool readOnly, bool custom, double number) : base(fieldName, oimUse, readOnly, custom)
        {
            FieldType = FieldTypes.Numeric;
            Data = number;
        }

        public override SlabtributeData Clone()
        {
            return new SlabtributeNumeric(Name, OimInternal, ReadOnly, Custom, Data);
        }

        /// <summary>
        /// Numbers are ordered by value; anything else as the base orders it.
        /// </summary>
        public override int CompareTo(SlabtributeData c)
        {
            SlabtributeNumeric other = c as SlabtributeNumeric;
            // double.CompareTo places NaN below every other number; an argument that is not
            // numeric falls back to the base ordering.
            return other == null ? base.CompareTo(c) : Data.CompareTo(other.Data);
        }

        public override string DataAsText()
        {
            return Data.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override object GetData()
        {
            return Data;
        }

        public override void SetData(string input)
        {
            double number;
            // Float style accepts a sign, a decimal point, an exponent and surrounding spaces, but
            // no thousands separators. So 1.5e3 gives 1500, while 1,500 or a null input throws.
            if (!double.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                throw new SlabtributeFormatException("Not a number: " + input);
            Data = number;
        }

        /// <summary>
        /// A value with units is kept in its system units (lengths in millimetres).
        /// </summary>
        public override void SetData(object input)
        {
            if (input is string)
                SetData((string)input);
            else if (input is GarviZo.Unit.UnitOfMeasurement)
                Data = ((GarviZo.Unit.UnitOfMeasurement)input).ToSystemUnits().value;
            else if (input is GarviZo.Measurement)
                Data = ((GarviZo.Measurement)input).Value;
            else if (input is IConvertible)
                Data = Convert.ToDouble(input, System.Globalization.CultureInfo.InvariantCulture);
            else
                throw new SlabtributeFormatException("Not a number: " + input);
        }

        public override string ToString()
        {
            return base.ToString() + DataAsText();
        }

        public double Data { get; set; }
    }
}

/*
 * Holds one DateTime as a slab attribute, with text going in and out in a fixed invariant-culture
 * format in UTC. Text that DataAsText writes reads back through SetData to the same value.
 */
namespace SlabLib.Slabtributes
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Slab attribute holding a date and time. Its text form is "MM/dd/yyyy hh:mm:ss gmt": the
    /// time in GMT on a 24-hour clock.
    /// </summary>
    [Serializable]
    public class SlabtributeDate : SlabtributeData
    {
        /// <summary>
        /// HH is the 24-hour clock, and the quoted gmt is a literal suffix, not a time-zone
        /// pattern.
        /// </summary>
        internal const string TextFormat = "MM/dd/yyyy HH:mm:ss 'gmt'";

        public SlabtributeDate()
        {
        }

        public SlabtributeDate(string fieldName, bool oimUse, bool readOnly, bool custom, DateTime date) : base(fieldName, oimUse, readOnly, custom)
        {
            FieldType = FieldTypes.Date;
            Data = date;
        }

        public override SlabtributeData Clone()
        {
            return new SlabtributeDate(Name, OimInternal, ReadOnly, Custom, Data);
        }

        public override int CompareTo(SlabtributeData c)
        {
            SlabtributeDate other = c as SlabtributeDate;
            // Against a value of another kind, the base comparison is used.
            return other == null ? base.CompareTo(c) : Data.CompareTo(other.Data);
        }

        public override string DataAsText()
        {
            // ToUniversalTime shifts Local and Unspecified values by the machine's offset; a Utc
            // value, as SetData(string) produces, prints unchanged.
            return Data.ToUniversalTime().ToString(TextFormat, CultureInfo.InvariantCulture);
        }

        public override object GetData()
        {
            return Data;
        }

        /// <summary>
        /// Takes the text form, with or without its " gmt".
        /// </summary>
        public override void SetData(string input)
        {
            DateTime date;
            // AssumeUniversal reads the text as UTC, and AdjustToUniversal keeps the result's Kind
            // as Utc instead of converting it to local time.
            if (!DateTime.TryParseExact(input, new[] { TextFormat, "MM/dd/yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date))
                throw new SlabtributeFormatException("Not a date: " + input);
            Data = date;
        }

        public override void SetData(object input)
        {
            // Any other value is turned into invariant text and parsed, so it throws
            // SlabtributeFormatException unless it is in one of the two formats.
            if (input is DateTime)
                Data = (DateTime)input;
            else
                SetData(Convert.ToString(input, CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return base.ToString() + DataAsText();
        }

        public DateTime Data { get; set; }
    }
}

/*
 * Holds a string as a slabtribute value and passes it unchanged through DataAsText, GetData and
 * the string setter. The four-argument constructor sets the field type to Text32; the six-argument
 * one takes the given type, which is how Clone keeps it.
 */
namespace SlabLib.Slabtributes
{
    using System;

    [Serializable]
    public class SlabtributeText : SlabtributeData
    {
        private string _Data;

        public SlabtributeText()
        {
        }

        public SlabtributeText(string fieldName, string fieldValue, bool readOnly, bool custom) : base(fieldName, readOnly, custom)
        {
            FieldType = FieldTypes.Text32;
            Data = fieldValue;
        }

        public SlabtributeText(string fieldName, bool oimUse, bool readOnly, bool custom, Slabtribute.FieldTypes type, string text) : base(fieldName, oimUse, readOnly, custom)
        {
            FieldType = type;
            Data = text;
        }

        public override SlabtributeData Clone()
        {
            return new SlabtributeText(Name, OimInternal, ReadOnly, Custom, FieldType, Data);
        }

        /// <summary>
        /// May return null; SlabtributeQuery turns that into an empty string before matching.
        /// </summary>
        public override string DataAsText()
        {
            return Data;
        }

        public override object GetData()
        {
            return Data;
        }

        public override void SetData(string input)
        {
            Data = input;
        }

        public override void SetData(object input)
        {
            // Unlike the string overload, which keeps null, this turns a null object into an empty
            // string; numbers and dates are written in the invariant culture.
            Data = Convert.ToString(input, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            // A null Data adds nothing after the base text.
            return base.ToString() + Data;
        }

        public string Data { get; set; }
    }
}

namespace SlabLib.Slabtributes
{
    using System;

    /// <summary>
    /// Serializable lets the runtime's binary serialization handle this attribute alongside the
    /// numeric attribute.
    /// </summary>
    [Serializable]
    public class SlabtributeText : SlabtributeData
    {
        private string _Data;

        public SlabtributeText()
        {
        }

        /// <summary>
        /// This overload calls the three-argument base constructor, so no oimUse flag is passed to
        /// the base.
        /// </summary>
        public SlabtributeText(string fieldName, string fieldValue, bool readOnly, bool custom) : base(fieldName, readOnly, custom)
        {
        }

        /// <summary>
        /// This overload passes oimUse to the base and also takes a field type and the text.
        /// </summary>
        public SlabtributeText(string fieldName, bool oimUse, bool readOnly, bool custom, Slabtribute.FieldTypes type, string text) : base(fieldName, oimUse, readOnly, custom)
        {
        }

        public override SlabtributeData Clone()
        {
            return null;
        }

        public override string DataAsText()
        {
            return null;
        }

        public override object GetData()
        {
            return null;
        }

        public override void SetData(string input)
        {
        }

        public override void SetData(object input)
        {
        }

        public override string ToString()
        {
            return null;
        }

        /// <summary>
        /// The value is kept as a plain string, so an empty string is a distinct value from null.
        /// </summary>
        public string Data { get; set; }
    }
}

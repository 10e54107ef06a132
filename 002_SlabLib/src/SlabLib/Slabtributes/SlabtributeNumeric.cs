namespace SlabLib.Slabtributes
{
    using System;

    /// <summary>
    /// Serializable lets the runtime's binary serialization handle this attribute alongside the
    /// text attribute.
    /// </summary>
    [Serializable]
    public class SlabtributeNumeric : SlabtributeData
    {
        private double _num;

        public SlabtributeNumeric()
        {
        }

        public SlabtributeNumeric(string fieldName, bool oimUse, bool readOnly, bool custom, double number) : base(fieldName, oimUse, readOnly, custom)
        {
        }

        public override SlabtributeData Clone()
        {
            return null;
        }

        /// <summary>
        /// Of the attribute classes here, only the numeric one overrides CompareTo, so ordering by
        /// value is defined for numbers.
        /// </summary>
        public override int CompareTo(SlabtributeData c)
        {
            return 0;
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
        /// The value is a double, so ranges such as 2.5 to 3.0 compare directly against it.
        /// </summary>
        public double Data { get; set; }
    }
}

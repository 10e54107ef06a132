namespace SlabLib.Slabtributes
{
    using PririRen;

    /// <summary>
    /// Slab attribute holding L-shaped geometry as a BasicL2D. Unlike the numeric and text
    /// attributes it carries no Serializable attribute, so binary serialization of it is not
    /// declared here.
    /// </summary>
    public class SlabtributeL : SlabtributeData
    {
        private BasicL2D _data;

        public SlabtributeL()
        {
        }

        /// <summary>
        /// The oimUse, readOnly and custom flags go to the base class; the shape is passed as a
        /// separate argument.
        /// </summary>
        public SlabtributeL(string fieldName, bool oimUse, bool readOnly, bool custom, BasicL2D l) : base(fieldName, oimUse, readOnly, custom)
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

        public BasicL2D Data { get; set; }
    }
}

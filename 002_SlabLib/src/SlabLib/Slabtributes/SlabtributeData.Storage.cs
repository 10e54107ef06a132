namespace SlabLib.Slabtributes
{
    /// <summary>
    /// A value as a store names it: by the definition it is a value of.
    /// </summary>
    public abstract partial class SlabtributeData
    {
        public SlabtributeDef Key
        {
            get { return new SlabtributeDef(Name, FieldType); }
        }
    }
}

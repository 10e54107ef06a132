using System;

namespace SlabLib.Slabtributes
{
    /// <summary>
    /// This is the base class for data slabtributes. Data slabtributes are the only
    /// type of slabtribute that can be stored.
    /// </summary>
    [Serializable()]
    public abstract partial class SlabtributeData : Slabtribute, IComparable<SlabtributeData>
    {
        public abstract SlabtributeData Clone();
        public SlabtributeData() : this("Empty Slabtribute", false, false, false) { }
        public SlabtributeData(string fieldName, bool oimUse, bool readOnly, bool custom) : base(fieldName, oimUse, readOnly, custom) {}
        public SlabtributeData(string fieldName, bool readOnly, bool custom) : this(fieldName, false, readOnly, custom) {}

        /// <summary>
        /// The definition's flags, name and display settings are copied onto this data.
        /// </summary>
        public void SetDefinitionByFieldType(SlabtributeDef newDef)
        {
            Name = newDef.Name;
            OimInternal = newDef.OimInternal;
            ReadOnly = newDef.ReadOnly;
            Custom = newDef.Custom;
            MapDataItem = newDef.MapDataItem;
            FieldType = newDef.FieldType;
            DefaultValue = newDef.DefaultValue;
            DisplayName = newDef.DisplayName;
            Special = newDef.Special;
            StatusItem = newDef.StatusItem;
            SpecMarker = newDef.SpecMarker;
        }

        /// <summary>
        /// The default slabtribute in all its textual glory.
        /// </summary>
        /// <returns>Null</returns>
        public virtual string DataAsText()
        {
            // The base gives null, and its SetData overloads do nothing; derived types must
            // override both to store or read data.
            return null;
        }

        public virtual void SetData(string input)
        {
        }

        public override string ToString()
        {
            // The trailing comma lets derived types append their value, as in "COLOR,Red".
            return Name + ",";
        }

        public virtual object GetData()
        {
            return null;
        }

        public virtual void SetData(object input)
        {
        }

        public virtual int CompareTo(SlabtributeData c)
        {
            // The base order is by name with the current culture's string comparison; it throws if
            // this.Name is null.
            return this.Name.CompareTo(c.Name);
        }
    }
}

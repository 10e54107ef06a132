/*
 * Holds a single true/false slabtribute value that travels as the text "1" or "0". DataAsText
 * writes it that way, and the string overload of SetData reads it back and rejects any other text.
 * The object overload also accepts a bool. For names listed by MarkingPostProcessor, ordering
 * compares only the values.
 */
using System;
using System.ComponentModel;

namespace SlabLib.Slabtributes
{
    [Serializable]
    public class SlabtributeBoolean : SlabtributeData
    {        
        public bool Data { get; set; }

        public override object GetData()
        {
            return this.Data;
        }

        public override void SetData(object input)
        {
            // Anything other than "1", "0" or a bool leaves Data unchanged and raises no error.
            if (input.Equals("1")) Data = true;
            else if (input.Equals("0")) Data = false;
            else if (input is bool) Data = (bool)input;
        }

        public SlabtributeBoolean() : this("Empty Slabtribute", false, false, false, false) { }
        /// <summary>
        /// Here the second parameter is the value, and the oim-use flag is fixed at false.
        /// </summary>
        public SlabtributeBoolean(string fieldName, bool fieldValue, bool readOnly, bool custom) : this(fieldName, false, readOnly, custom, fieldValue) { }
        public SlabtributeBoolean(string fieldName, bool oimUse, bool readOnly, bool custom, bool value) : base(fieldName, oimUse, readOnly, custom) { Data = value; }

        public override SlabtributeData Clone() { return new SlabtributeBoolean(Name, OimInternal, ReadOnly, Custom, Data); }
        public override string DataAsText() { if (Data) return "1"; else return "0"; }
        public override void SetData(String input)
        {
            if(input.Equals("1")) Data = true;
            else if (input.Equals("0")) Data = false;
            else throw new SlabtributeFormatException("Invalid Data Type");
        }

        public override string ToString() { return base.ToString() + Data.ToString(); }
        
        public override int CompareTo(SlabtributeData c)
        {
            // For the listed names, equal values give 0 and differing values give 1, never a
            // negative number. c.GetData() must be a bool or the cast throws; all other names fall
            // back to name ordering.
            if (MarkingPostProcessor.TablePopulationProcedures.Contains(Name)) return Data == (bool)c.GetData() ? 0 : 1;
            return base.CompareTo(c);
        }
    }
}

namespace SlabLib
{
    using PririRen;
    using SlabLib.Slabtributes;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// XmlSerializer only knows the nested range structs through these XmlInclude declarations, so
    /// they must stay if the structs are kept in serialized lists.
    /// </summary>
    [XmlInclude(typeof(NumericRange)), XmlInclude(typeof(DateRange))]
    public class SlabtributeQuery
    {
        private string _name;
        private bool _custom;
        private QueryType _type;
        private List<string> _texts;
        private List<NumericRange> _numRanges;
        private BasicL2D _l;
        private List<DateRange> _dates;
        private List<bool> _bools;
        private List<bool> _notQBools;
        private string _explicitQuery;
        /// <summary>
        /// This is static, so every query instance shares one value.
        /// </summary>
        public static string ExplicitQueryText;

        /// <summary>
        /// Every constructor starts the lists empty and L at null, so the list properties are
        /// non-null right after construction.
        /// </summary>
        public SlabtributeQuery()
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
        }

        public SlabtributeQuery(SlabtributeDef definition)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
        }

        public SlabtributeQuery(SlabtributeQuery query)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
        }

        private void CopyFrom(SlabtributeQuery query)
        {
        }

        private void AddText(string text)
        {
            this.Texts.Add(text);
        }

        public SlabtributeQuery(string id, bool custom, string substringSearch)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
            this.Name = id;
            this.IsCustom = custom;
            this.Type = QueryType.Text;
            AddText(substringSearch);
        }

        private void AddNumberRange(NumericRange range)
        {
        }

        public SlabtributeQuery(string id, bool custom, NumericRange range)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
        }

        private void AddDateRange(DateRange range)
        {
        }

        public SlabtributeQuery(string id, bool custom, DateRange range)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
        }

        public SlabtributeQuery(string id, bool custom, BasicL2D l)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
        }

        public SlabtributeQuery(string id, bool custom, bool b, bool active)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
        }

        public bool AllMatch()
        {
            return true;
        }

        public bool Combine(SlabtributeQuery join)
        {
            return true;
        }

        public List<SlabtributeQuery> Decompose()
        {
            return null;
        }

        private void DecomposeNotQuery()
        {
        }

        public override string ToString()
        {
            return null;
        }

        public string ToXML()
        {
            return null;
        }

        public static string AllMatchText { get; }

        /// <summary>
        /// The single-value properties marked XmlIgnore are not written by ToXML's serializer. Only
        /// the list forms and the unmarked properties reach the XML.
        /// </summary>
        [XmlIgnore]
        public NumericRange NumberRange { get; set; }

        [XmlIgnore]
        public DateTime Date { get; set; }

        public string ExplicitQuery { get; set; }

        public BasicL2D L { get; set; }

        [XmlIgnore]
        public bool BoolTrue { get; set; }

        /// <summary>
        /// NotQuerys is a plain list of flags with no size link enforced to the other lists.
        /// </summary>
        public List<bool> NotQuerys { get; set; }

        [XmlIgnore]
        public bool NotQuery { get; set; }

        [XmlIgnore]
        public string NotQueryAsText { get; set; }

        public string Name { get; set; }

        [XmlIgnore]
        public string Number { get; set; }

        [XmlIgnore]
        public string Text { get; set; }

        public List<bool> BoolTrues { get; set; }

        public List<NumericRange> NumberRanges { get; set; }

        public List<DateRange> DateRanges { get; set; }

        public bool IsCustom { get; set; }

        public List<string> Texts { get; set; }

        /// <summary>
        /// The type records which criterion kind the query holds: text, numeric, date, L, boolean
        /// or explicit.
        /// </summary>
        public QueryType Type { get; set; }

        /// <summary>
        /// Start and end are stored as given, with no check that start is at or before end.
        /// </summary>
        public struct DateRange
        {
            public DateTime start;
            public DateTime end;

            public DateRange(DateTime start, DateTime end)
            {
                this.start = start;
                this.end = end;
            }
        }

        /// <summary>
        /// XmlSerializer writes enum members by name, so renaming one makes stored XML with the old
        /// name fail to read.
        /// </summary>
        public enum QueryType
        {
            Text,
            Numeric,
            Date,
            L,
            Boolean,
            Explicit
        }

        /// <summary>
        /// Min and max are stored unchecked, so a range such as 5 to 2 is kept as is.
        /// </summary>
        public struct NumericRange
        {
            public double min;
            public double max;

            public NumericRange(double min, double max)
            {
                this.min = min;
                this.max = max;
            }
        }
    }
}

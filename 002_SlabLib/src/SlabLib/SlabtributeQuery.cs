/*
 * Holds a filter on one slabtribute of a slab and tests SlabtributeData values against it. A query
 * has one QueryType and keeps its criteria in the list for that type (Texts, NumberRanges,
 * DateRanges, BoolTrues), or in L or ExplicitQuery, while NotQuerys holds a negation flag for each
 * criterion at the same index. Combine merges queries on the same slabtribute into one OR list,
 * and Decompose splits them back into single-criterion queries. Combine, Decompose, Matches and
 * ToString all first pad NotQuerys with false so the flags line up with the criteria. Matches
 * reads a value through GetData and DataAsText, ToString renders the filter for people, and ToXML
 * serializes it.
 */
namespace SlabLib
{
    using PririRen;
    using SlabLib.Slabtributes;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Names the nested range structs to the XmlSerializer that ToXML uses.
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
        /// Prefix that CriterionText puts before an explicit query's text; being static, one value
        /// is shared by every query, and a null prefix adds nothing.
        /// </summary>
        public static string ExplicitQueryText;

        /// <summary>
        /// Every constructor starts from empty criterion lists and no L, so a query that has no
        /// criteria added matches every value (see AllMatch); Decompose builds its parts from this
        /// one.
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

        /// <summary>
        /// Takes the name, custom flag and query kind from the definition; the criteria stay empty,
        /// so the query matches everything until some are added.
        /// </summary>
        public SlabtributeQuery(SlabtributeDef definition)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
            this.Name = definition.Name;
            this.IsCustom = definition.Custom;
            this.Type = TypeOf(definition.FieldType);
        }

        /// <summary>
        /// Copies into fresh lists through CopyFrom, so a later Combine or DecomposeNotQuery on
        /// either query leaves the other query's lists unchanged.
        /// </summary>
        public SlabtributeQuery(SlabtributeQuery query)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
            CopyFrom(query);
        }

        /// <summary>
        /// The query kind that filters a field type: numbers, dates, L shapes and booleans by
        /// their values, every other type by its text.
        /// </summary>
        static QueryType TypeOf(Slabtribute.FieldTypes fieldType)
        {
            switch (fieldType)
            {
                case Slabtribute.FieldTypes.Numeric: return QueryType.Numeric;
                case Slabtribute.FieldTypes.Date: return QueryType.Date;
                case Slabtribute.FieldTypes.L: return QueryType.L;
                case Slabtribute.FieldTypes.Boolean: return QueryType.Boolean;
            }
            return QueryType.Text;
        }

        private void CopyFrom(SlabtributeQuery query)
        {
            this.Name = query.Name;
            this.IsCustom = query.IsCustom;
            this.Type = query.Type;
            this.Texts.AddRange(query.Texts);
            this.NumberRanges.AddRange(query.NumberRanges);
            this.DateRanges.AddRange(query.DateRanges);
            this.BoolTrues.AddRange(query.BoolTrues);
            this.NotQuerys.AddRange(query.NotQuerys);
            // The L shape is rebuilt from its centre, four lengths and rotation, so the copy holds
            // its own shape object.
            this.L = query.L == null ? null : new BasicL2D(query.L.Center, query.L.A, query.L.B, query.L.C, query.L.D, query.L.Rotation);
            this.ExplicitQuery = query.ExplicitQuery;
        }

        private void AddText(string text)
        {
            this.Texts.Add(text);
        }

        /// <summary>
        /// A null or empty substring leaves AllMatch true, so such a query restricts nothing.
        /// </summary>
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
            this.NumberRanges.Add(range);
        }

        /// <summary>
        /// Bounds are inclusive in Criterion, so a range of 10 to 20 matches 10, 15 and 20.
        /// </summary>
        public SlabtributeQuery(string id, bool custom, NumericRange range)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
            this.Name = id;
            this.IsCustom = custom;
            this.Type = QueryType.Numeric;
            AddNumberRange(range);
        }

        private void AddDateRange(DateRange range)
        {
            this.DateRanges.Add(range);
        }

        /// <summary>
        /// Both ends of the range are inclusive when Criterion compares a slab's date.
        /// </summary>
        public SlabtributeQuery(string id, bool custom, DateRange range)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
            this.Name = id;
            this.IsCustom = custom;
            this.Type = QueryType.Date;
            AddDateRange(range);
        }

        /// <summary>
        /// Matches the L shapes that hold l.
        /// </summary>
        public SlabtributeQuery(string id, bool custom, BasicL2D l)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = l;
            this.Name = id;
            this.IsCustom = custom;
            this.Type = QueryType.L;
        }

        /// <summary>
        /// Matches the value b; an inactive query matches every value.
        /// </summary>
        public SlabtributeQuery(string id, bool custom, bool b, bool active)
        {
            this.Texts = new List<string>();
            this.NumberRanges = new List<NumericRange>();
            this.DateRanges = new List<DateRange>();
            this.BoolTrues = new List<bool>();
            this.NotQuerys = new List<bool>();
            this.L = null;
            this.Name = id;
            this.IsCustom = custom;
            this.Type = QueryType.Boolean;
            // An inactive query keeps BoolTrues empty, so Count is 0 and AllMatch returns true.
            if (active)
                this.BoolTrues.Add(b);
        }

        /// <summary>
        /// The number of criteria the query holds for its type (an L or explicit query one).
        /// </summary>
        int Count
        {
            get
            {
                switch (Type)
                {
                    case QueryType.Text: return Texts.Count;
                    case QueryType.Numeric: return NumberRanges.Count;
                    case QueryType.Date: return DateRanges.Count;
                    case QueryType.Boolean: return BoolTrues.Count;
                    case QueryType.L: return L == null ? 0 : 1;
                }
                // Explicit is the only kind that falls through the switch; a null ExplicitQuery
                // counts as no criterion, while an empty one counts as one.
                return ExplicitQuery == null ? 0 : 1;
            }
        }

        /// <summary>
        /// True when the query restricts nothing: no criteria, or only empty substrings.
        /// </summary>
        public bool AllMatch()
        {
            // An empty Texts list also gives true; once any substring is non-empty the query
            // restricts, and its empty entries then match every non-null value, since IndexOf of
            // an empty string is 0.
            if (Type == QueryType.Text)
                return Texts.TrueForAll(string.IsNullOrEmpty);
            if (Type == QueryType.Explicit)
                return string.IsNullOrEmpty(ExplicitQuery);
            // Numbers, dates, booleans and L shapes restrict as soon as they hold one criterion.
            return Count == 0;
        }

        /// <summary>
        /// Adds the criteria of a query on the same slabtribute and kind to this one; a value
        /// then matches when it meets any of the criteria and none of the negated ones. L and
        /// explicit queries hold only one criterion and do not combine.
        /// </summary>
        public bool Combine(SlabtributeQuery join)
        {
            // Names compare case-sensitively, and IsCustom is not compared, so the joined query
            // keeps this query's flag.
            if (join.Name != Name || join.Type != Type || Type == QueryType.L || Type == QueryType.Explicit)
                return false;
            // Both flag lists are padded before appending so that each flag stays beside its
            // criterion. With texts Red and Blue and no flags here, and join holding Green with
            // flag true, NotQuerys becomes false, false, true; unpadded, the true would land on
            // Red. The join query's list is padded in place.
            DecomposeNotQuery();
            join.DecomposeNotQuery();
            // All four lists are appended, but Count and Matches read only the one that matches
            // Type.
            Texts.AddRange(join.Texts);
            NumberRanges.AddRange(join.NumberRanges);
            DateRanges.AddRange(join.DateRanges);
            BoolTrues.AddRange(join.BoolTrues);
            NotQuerys.AddRange(join.NotQuerys);
            return true;
        }

        /// <summary>
        /// One query per criterion, each with its own negation flag.
        /// </summary>
        public List<SlabtributeQuery> Decompose()
        {
            DecomposeNotQuery();
            List<SlabtributeQuery> result = new List<SlabtributeQuery>();
            // A query with zero or one criterion comes back as a single copy, which covers L and
            // explicit queries and queries that match everything.
            if (Count <= 1)
            {
                result.Add(new SlabtributeQuery(this));
                return result;
            }
            for (int i = 0; i < Count; i++)
            {
                // Each part starts empty and gets only the i-th criterion of its type plus its
                // flag. For example, texts Red and Blue with flags false and true give one query
                // for Red and one for not Blue.
                SlabtributeQuery single = new SlabtributeQuery { Name = Name, IsCustom = IsCustom, Type = Type };
                if (Type == QueryType.Text) single.Texts.Add(Texts[i]);
                if (Type == QueryType.Numeric) single.NumberRanges.Add(NumberRanges[i]);
                if (Type == QueryType.Date) single.DateRanges.Add(DateRanges[i]);
                if (Type == QueryType.Boolean) single.BoolTrues.Add(BoolTrues[i]);
                single.NotQuerys.Add(NotQuerys[i]);
                result.Add(single);
            }
            return result;
        }

        /// <summary>
        /// Gives each criterion its negation flag: missing flags are false.
        /// </summary>
        private void DecomposeNotQuery()
        {
            // Only pads: extra flags beyond Count stay in the list and are skipped by every loop
            // over Count.
            while (NotQuerys.Count < Count)
                NotQuerys.Add(false);
        }

        /// <summary>
        /// Whether a slab's value of this slabtribute (null when the slab has none) passes the
        /// filter: texts by case-insensitive substring, numbers and dates within a range
        /// (inclusive), booleans by value, L shapes that hold the query's L, explicit queries by
        /// the whole text.
        /// </summary>
        public bool Matches(SlabtributeData value)
        {
            // A query that restricts nothing passes every value, null included.
            if (AllMatch())
                return true;
            DecomposeNotQuery();
            bool anyWanted = false, wantedFound = false;
            for (int i = 0; i < Count; i++)
            {
                // A null value hits no criterion, so it fails any query that has a non-negated
                // criterion and passes a query that only negates.
                bool hit = value != null && Criterion(i, value);
                if (NotQuerys[i])
                {
                    // A single negated hit rejects the value at once, whatever else hits.
                    if (hit)
                        return false;
                }
                else
                {
                    anyWanted = true;
                    wantedFound |= hit;
                }
            }
            // Passes when some non-negated criterion hit, or when every criterion is negated and
            // none hit. For example, Red or not Blue rejects Dark Blue Red and accepts Dark Red,
            // and not Blue on its own accepts Green.
            return wantedFound || !anyWanted;
        }

        bool Criterion(int i, SlabtributeData value)
        {
            // DataAsText may be null, for a text slabtribute with no text or an L slabtribute with
            // no shape; it becomes empty so the text comparisons below still run.
            object data = value.GetData();
            string text = value.DataAsText() ?? "";
            switch (Type)
            {
                case QueryType.Text:
                    return text.IndexOf(Texts[i] ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
                case QueryType.Numeric:
                    // The boxed value must be exactly a double, as SlabtributeNumeric returns it;
                    // NaN, or a range whose min exceeds its max, never matches.
                    return data is double && (double)data >= NumberRanges[i].min && (double)data <= NumberRanges[i].max;
                case QueryType.Date:
                    return data is DateTime && (DateTime)data >= DateRanges[i].start && (DateTime)data <= DateRanges[i].end;
                case QueryType.Boolean:
                    return data is bool && (bool)data == BoolTrues[i];
                case QueryType.L:
                    BasicL2D l = data as BasicL2D;
                    // Centre and rotation are not compared, only the four lengths. Query lengths
                    // 100, 50, 20, 20 match a shape of 120, 50, 30, 20 but not one of 90, 50, 30,
                    // 20.
                    return l != null && l.A >= L.A && l.B >= L.B && l.C >= L.C && l.D >= L.D;
            }
            // Only Explicit reaches here, and the slab's whole text must equal ExplicitQuery
            // ignoring case, with no substring search.
            return string.Equals(text, ExplicitQuery, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The filter as a reader sees it, as in "COLOR: Red or Blue" or
        /// "PRODUCT_LENGTH: not 10 - 20".
        /// </summary>
        public override string ToString()
        {
            // A query that restricts nothing shows as, for example, COLOR: All.
            if (AllMatch())
                return Name + ": " + AllMatchText;
            // Padding makes criteria that have no flag print without "not".
            DecomposeNotQuery();
            List<string> parts = new List<string>();
            for (int i = 0; i < Count; i++)
                parts.Add((NotQuerys[i] ? "not " : "") + CriterionText(i));
            return Name + ": " + string.Join(" or ", parts);
        }

        string CriterionText(int i)
        {
            // The invariant culture keeps the text the same on every machine: numbers use a dot,
            // as in 10.5 - 20, and dates the invariant short pattern of month/day/year.
            System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
            switch (Type)
            {
                case QueryType.Text: return Texts[i];
                case QueryType.Numeric: return string.Format(invariant, "{0} - {1}", NumberRanges[i].min, NumberRanges[i].max);
                case QueryType.Date: return string.Format(invariant, "{0:d} - {1:d}", DateRanges[i].start, DateRanges[i].end);
                // Prints True or False.
                case QueryType.Boolean: return BoolTrues[i].ToString();
                case QueryType.L: return string.Format(invariant, "L {0} x {1} ({2}, {3})", L.A, L.B, L.C, L.D);
            }
            // Only Explicit reaches here; the shared static prefix goes before the query text.
            return ExplicitQueryText + ExplicitQuery;
        }

        /// <summary>
        /// The query as XML; XmlSerializer of SlabtributeQuery reads it back.
        /// </summary>
        public string ToXML()
        {
            // XmlSerializer writes the public read/write properties that lack XmlIgnore: Name,
            // IsCustom, Type, ExplicitQuery, L, NotQuerys and the four criterion lists. It skips
            // static members such as ExplicitQueryText and AllMatchText.
            using (System.IO.StringWriter writer = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                new XmlSerializer(typeof(SlabtributeQuery)).Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// ToString shows this in place of the criteria when AllMatch is true.
        /// </summary>
        public static string AllMatchText { get; } = "All";

        /// <summary>
        /// XmlIgnore keeps this and the other single-value properties out of ToXML; the criteria
        /// travel in the list properties.
        /// </summary>
        [XmlIgnore]
        public NumericRange NumberRange { get; set; }

        [XmlIgnore]
        public DateTime Date { get; set; }

        public string ExplicitQuery { get; set; }

        /// <summary>
        /// The criterion of an L query, with null meaning none; Count, Criterion and CriterionText
        /// read it only when Type is L.
        /// </summary>
        public BasicL2D L { get; set; }

        [XmlIgnore]
        public bool BoolTrue { get; set; }

        /// <summary>
        /// Negation flags indexed like the criterion list of Type; the list may be shorter, and
        /// missing flags count as false.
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

        public QueryType Type { get; set; }

        /// <summary>
        /// Inclusive date interval for Date queries; its public fields are what XmlSerializer
        /// writes.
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
        /// Neither TypeOf nor any constructor here produces Explicit; a query becomes explicit only
        /// when Type is set to it.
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
        /// Inclusive interval for Numeric queries, compared against the slab's double.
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

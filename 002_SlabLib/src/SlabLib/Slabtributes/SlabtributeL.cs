/*
 * Stores an L shape as a slabtribute value and converts it to and from a comma-separated text of
 * seven numbers. DataAsText writes lengths A to D, then centre x and y, then rotation, and
 * SetData(string) reads them back in that order, so the two must change together. GetData hands
 * out the shape object itself, which SlabtributeQuery compares by its lengths.
 */
namespace SlabLib.Slabtributes
{
    using System.Globalization;
    using System.Linq;
    using GarviZo;
    using PririRen;

    public class SlabtributeL : SlabtributeData
    {
        private BasicL2D _data;

        public SlabtributeL()
        {
        }

        public SlabtributeL(string fieldName, bool oimUse, bool readOnly, bool custom, BasicL2D l) : base(fieldName, oimUse, readOnly, custom)
        {
            FieldType = FieldTypes.L;
            Data = l;
        }

        public override SlabtributeData Clone()
        {
            // Builds a new shape from the centre, lengths and rotation, so the clone holds its own
            // shape object.
            return new SlabtributeL(Name, OimInternal, ReadOnly, Custom, Data == null ? null : new BasicL2D(Data.Center, Data.A, Data.B, Data.C, Data.D, Data.Rotation));
        }

        /// <summary>
        /// The text form is "A,B,C,D,x,y,rotation" (invariant numbers); no shape gives null.
        /// </summary>
        public override string DataAsText()
        {
            if (Data == null)
                return null;
            // The R format writes each double so that parsing the text gives the same value back.
            return string.Join(",", new[] { Data.A, Data.B, Data.C, Data.D, Data.Center.x, Data.Center.y, Data.Rotation }.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        public override object GetData()
        {
            return Data;
        }

        public override void SetData(string input)
        {
            // A null input becomes one empty part and fails the count check. Text such as
            // 100,50,20,20,0,0,90 gives lengths 100, 50, 20, 20, centre (0, 0) and rotation 90.
            string[] parts = (input ?? "").Split(',');
            double[] v = new double[parts.Length];
            // The count is checked first so every part has a slot in v; TryParse fills v as it
            // goes, and one part that fails to parse rejects the whole text.
            if (parts.Length != 7 || parts.Where((p, i) => !double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])).Any())
                throw new SlabtributeFormatException("Not an L shape: " + input);
            Data = new BasicL2D(new BasicPoint(v[4], v[5]), v[0], v[1], v[2], v[3], v[6]);
        }

        public override void SetData(object input)
        {
            // A shape or null is stored as given, not copied; anything else goes through its text
            // form.
            if (input is BasicL2D || input == null)
                Data = (BasicL2D)input;
            else
                SetData(input as string ?? input.ToString());
        }

        public override string ToString()
        {
            return base.ToString() + DataAsText();
        }

        public BasicL2D Data { get; set; }
    }
}

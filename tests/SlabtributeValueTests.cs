/*
 * Checks slabtribute values of each field type, their XML form and how SlabtributeQuery matches
 * them. A value is made from its definition's initializer over a new SlabData, then set from text,
 * from typed data or by cloning. Text of the wrong kind must throw and leave the value as it was.
 * SampleSlabtributes gives one value of each class for the serializer and query tests. Queries are
 * checked one at a time, combined into OR lists on one slabtribute, split back with Decompose and
 * round-tripped through XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using PririRen;
using SlabLib;
using SlabLib.Slabtributes;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Slabtribute values of each kind, a slab's slabtributes as XML, and filters on them.
	/// </summary>
	public class SlabtributeValueTests
	{
		static SlabtributeData New(SlabtributeDef def)
		{
			// A value of the definition's own class, with no data set yet.
			return def.Intializer(new SlabData());
		}

		[Fact]
		public void Values_TakeTextAndData_AndGiveThemBack()
		{
			SlabtributeData text = New(SlabtributeNames.InspectorName), number = New(SlabtributeNames.Width),
				flag = New(SlabtributeNames.CoatBaking), date = New(SlabtributeNames.InspectionDate), l = New(new SlabtributeDef("REMNANT", Slabtribute.FieldTypes.L));

			// Each kind is set from its text form: numbers with a dot, booleans as "1", dates as
			// month/day/year with a 24-hour time and "gmt", and an L as seven comma-separated
			// numbers.
			text.SetData("Ann Lee");
			number.SetData("12.5");
			flag.SetData("1");
			date.SetData("03/04/2024 17:05:06 gmt");
			l.SetData("100,80,30,20,5,6,90");
			// DataAsText gives the same text back, and ToString puts the name and a comma in
			// front.
			Assert.Equal(new[] { "Ann Lee", "12.5", "1", "03/04/2024 17:05:06 gmt", "100,80,30,20,5,6,90" }, new[] { text, number, flag, date, l }.Select(v => v.DataAsText()));
			Assert.Equal("PRODUCT_WIDTH,12.5", number.ToString());
			Assert.Equal(12.5, number.GetData());
			Assert.Equal(true, flag.GetData());
			Assert.Equal(new DateTime(2024, 3, 4, 17, 5, 6, DateTimeKind.Utc), date.GetData());
			// The fourth of the seven L numbers becomes D, here 20.
			Assert.Equal(20, ((BasicL2D)l.GetData()).D);

			// A unit value is stored in millimetres: 2 inches give 50.8.
			number.SetData(new Inch(2));
			Assert.Equal(50.8, (double)number.GetData(), 6);
			// The cast to object sends the DateTime through the object overload, and it comes back
			// in the same text format.
			date.SetData((object)new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
			Assert.Equal("01/02/2020 03:04:05 gmt", date.DataAsText());

			// Clone copies the data, so setting the original afterwards leaves the copy with the
			// earlier numbers.
			SlabtributeData copy = l.Clone();
			l.SetData("1,1,1,1,0,0,0");
			Assert.Equal("REMNANT,100,80,30,20,5,6,90", copy.ToString());
		}

		/// <summary>
		/// Each input is the wrong kind for its value: a comma decimal with a unit, "yes" for a
		/// flag, a year-first date, and only two numbers for an L.
		/// </summary>
		[Theory]
		[InlineData("PRODUCT_WIDTH", "12,5 mm")]
		[InlineData("COAT_BAKING", "yes")]
		[InlineData("INSPECTION_DATE", "2024-03-04")]
		[InlineData("REMNANT", "100,80")]
		public void Values_RefuseTextOfAnotherKind(string name, string input)
		{
			var defs = new[] { SlabtributeNames.Width, SlabtributeNames.CoatBaking, SlabtributeNames.InspectionDate, new SlabtributeDef("REMNANT", Slabtribute.FieldTypes.L) };
			SlabtributeData value = New(defs.Single(d => d.Name == name));
			string before = value.DataAsText();
			// The failed SetData throws SlabtributeFormatException and leaves the value's text as
			// it was.
			Assert.Throws<SlabtributeFormatException>(() => value.SetData(input));
			Assert.Equal(before, value.DataAsText());
		}

		internal static SlabtributeData[] SampleSlabtributes()
		{
			// One value of each class with mixed flags, so a round trip can show that class,
			// value, field type and both flags survive.
			return new SlabtributeData[]
			{
				new SlabtributeText("COLOR", false, false, false, Slabtribute.FieldTypes.Choice, "Red"),
				new SlabtributeNumeric("PRODUCT_LENGTH", false, true, false, 3000.25),
				new SlabtributeBoolean("COAT_BAKING", true, false, true),
				new SlabtributeDate("INSPECTION_DATE", false, false, false, new DateTime(2023, 12, 31, 23, 59, 58, DateTimeKind.Utc)),
				new SlabtributeL("REMNANT", false, false, true, new BasicL2D(new BasicPoint(1, 2), 10, 20, 3, 4, 45)),
			};
		}

		[Fact]
		public void SerializedSlabtributes_ReadBackEqual_EachKindKept()
		{
			// The XML writes each value under an element named after its class, with the
			// slabtribute name in an ID attribute.
			var read = AttributedGeometryTests.XmlRoundTrip(new SerializedSlabtributes { Slabtributes = SampleSlabtributes() }, out string xml);
			Assert.Contains("<SlabtributeDate ID=\"INSPECTION_DATE\"", xml);
			SlabtributeData[] expected = SampleSlabtributes();
			Assert.Equal(expected.Select(v => v.GetType()), read.Slabtributes.Select(v => v.GetType()));
			Assert.Equal(expected.Select(v => v.ToString()), read.Slabtributes.Select(v => v.ToString()));
			Assert.Equal(expected.Select(v => (v.FieldType, v.ReadOnly, v.Custom)), read.Slabtributes.Select(v => (v.FieldType, v.ReadOnly, v.Custom)));
		}

		static bool Match(SlabtributeQuery query, SlabtributeData value) => query.Matches(value);

		[Fact]
		public void Queries_OfEachKind_MatchAndReject()
		{
			SlabtributeData[] v = SampleSlabtributes();
			// A text query matches part of the value whatever the case: "re" finds "Red", while
			// "Blue" does not.
			Assert.True(Match(new SlabtributeQuery("COLOR", false, "re"), v[0]));
			Assert.False(Match(new SlabtributeQuery("COLOR", false, "Blue"), v[0]));
			// Numeric ranges include their upper end: 3000.25 lies in 3000–3000.25 but not in
			// 0–3000.
			Assert.True(Match(new SlabtributeQuery("PRODUCT_LENGTH", false, new SlabtributeQuery.NumericRange(3000, 3000.25)), v[1]));
			Assert.False(Match(new SlabtributeQuery("PRODUCT_LENGTH", false, new SlabtributeQuery.NumericRange(0, 3000)), v[1]));
			Assert.True(Match(new SlabtributeQuery("COAT_BAKING", true, true, true), v[2]));
			// The boolean query matches only the value it asks for.
			Assert.False(Match(new SlabtributeQuery("COAT_BAKING", true, false, true), v[2]));
			var december = new SlabtributeQuery.DateRange(new DateTime(2023, 12, 1), new DateTime(2024, 1, 1));
			Assert.True(Match(new SlabtributeQuery("INSPECTION_DATE", false, december), v[3]));
			// A date range that starts where the first one ends does not reach the earlier sample
			// value.
			Assert.False(Match(new SlabtributeQuery("INSPECTION_DATE", false, new SlabtributeQuery.DateRange(december.end, december.end.AddDays(9))), v[3]));
			// An L query matches when its legs fit within the value's: 10 x 15 fits the sample's
			// 10 x 20, but an 11 leg does not.
			Assert.True(Match(new SlabtributeQuery("REMNANT", true, new BasicL2D(new BasicPoint(), 10, 15, 3, 4, 0)), v[4]));
			Assert.False(Match(new SlabtributeQuery("REMNANT", true, new BasicL2D(new BasicPoint(), 11, 15, 3, 4, 0)), v[4]));
			// An explicit query needs the whole text, whatever the case: "red" matches, "Re" does
			// not.
			var exact = new SlabtributeQuery(SlabtributeNames.Color) { Type = SlabtributeQuery.QueryType.Explicit, ExplicitQuery = "red" };
			Assert.True(Match(exact, v[0]));
			exact.ExplicitQuery = "Re";
			Assert.False(Match(exact, v[0]));
		}

		[Fact]
		public void Queries_AllMatch_OnlyWithoutCriteria_AndNeverOnAMissingValue()
		{
			// A query built with false as its last argument is inactive: it matches everything,
			// even a missing value.
			var inactive = new SlabtributeQuery("COAT_BAKING", true, true, false);
			var fromDefinition = new SlabtributeQuery(SlabtributeNames.Width);
			Assert.True(inactive.AllMatch());
			// Empty text also matches everything, as does a query made only from a definition;
			// that query takes Numeric as its type and prints "All".
			Assert.True(new SlabtributeQuery("COLOR", false, "").AllMatch());
			Assert.True(fromDefinition.AllMatch());
			Assert.Equal(("PRODUCT_WIDTH", SlabtributeQuery.QueryType.Numeric), (fromDefinition.Name, fromDefinition.Type));
			Assert.Equal("PRODUCT_WIDTH: All", fromDefinition.ToString());
			Assert.True(inactive.Matches(null));
			Assert.False(new SlabtributeQuery("COLOR", false, "Red").AllMatch());
			// A query with a criterion never matches a missing value.
			Assert.False(new SlabtributeQuery("COLOR", false, "Red").Matches(null));
		}

		[Fact]
		public void Queries_CombineOnOneSlabtribute_DecomposeBack_AndTheirXml()
		{
			SlabtributeData length = SampleSlabtributes()[1];
			var shortOnes = new SlabtributeQuery("PRODUCT_LENGTH", false, new SlabtributeQuery.NumericRange(0, 1000));
			var middle = new SlabtributeQuery("PRODUCT_LENGTH", false, new SlabtributeQuery.NumericRange(2000, 4000));
			// Combine refuses a query on another slabtribute and a query of another kind,
			// returning false and leaving this one unchanged.
			Assert.False(shortOnes.Combine(new SlabtributeQuery("PRODUCT_WIDTH", false, new SlabtributeQuery.NumericRange(0, 1))));
			Assert.False(shortOnes.Combine(new SlabtributeQuery("PRODUCT_LENGTH", false, "3")));
			Assert.False(shortOnes.Matches(length));
			// A range on the same slabtribute joins as an alternative, so 3000.25 now matches
			// through 2000–4000.
			Assert.True(shortOnes.Combine(middle));
			Assert.True(shortOnes.Matches(length));
			Assert.Equal("PRODUCT_LENGTH: 0 - 1000 or 2000 - 4000", shortOnes.ToString());

			var notBig = new SlabtributeQuery("PRODUCT_LENGTH", false, new SlabtributeQuery.NumericRange(3000, 9000));
			// A true in NotQuerys negates that range. Once it is combined, 3000.25 no longer
			// matches even though 2000–4000 holds it, so a negated part excludes.
			notBig.NotQuerys.Add(true);
			Assert.True(shortOnes.Combine(notBig));
			Assert.False(shortOnes.Matches(length));
			Assert.Equal("PRODUCT_LENGTH: 0 - 1000 or 2000 - 4000 or not 3000 - 9000", shortOnes.ToString());

			// Decompose gives one query per part, and each part keeps its negation.
			List<SlabtributeQuery> parts = shortOnes.Decompose();
			Assert.Equal(new[] { "PRODUCT_LENGTH: 0 - 1000", "PRODUCT_LENGTH: 2000 - 4000", "PRODUCT_LENGTH: not 3000 - 9000" }, parts.Select(p => p.ToString()));

			// The ToXML output reads back through XmlSerializer with the same text and type.
			string xml = shortOnes.ToXML();
			var read = (SlabtributeQuery)new XmlSerializer(typeof(SlabtributeQuery)).Deserialize(new StringReader(xml));
			Assert.Equal(shortOnes.ToString(), read.ToString());
			Assert.Equal(SlabtributeQuery.QueryType.Numeric, read.Type);
		}
	}
}

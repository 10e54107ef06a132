/*
 * Tests geometry wrappers that carry attributes: Line and Arc, AttributeDictionary,
 * CompositeGeometry and Note. They check that attributes survive Break, Clone, XML serialization
 * and DXF output, and that equality takes the attributes into account. The composite outline test
 * traces how a parameter from 0 to 1 maps onto the length of its lines. XmlRoundTrip is shared as
 * internal for other tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using ObveRex;
using PririRen;
using Xunit;

namespace Tests
{
    public class AttributedGeometryTests
    {
        /// <summary>
        /// The arc runs from (1,0) to (0,1) around the origin with its normal along +Z, so its
        /// radius is 1 and its sweep is 90 degrees.
        /// </summary>
        static readonly BasicArc Quarter = new BasicArc(new BasicPoint(1, 0), new BasicPoint(0, 1), new BasicPoint(0, 0), new BasicVector(0, 0, 1));

        /// <summary>
        /// The value is serialized and then read back by a second serializer instance, and the
        /// intermediate XML is returned so that callers can inspect it.
        /// </summary>
        internal static T XmlRoundTrip<T>(T value, out string xml)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            xml = writer.ToString();
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }

        [Fact]
        public void LinesAndArcsCarryTheirAttributes()
        {
            // The attributes are given as a flat array of key and value pairs: colour red and
            // level 3.
            var line = new Line(new BasicLine(new BasicPoint(0, 0), new BasicPoint(10, 0)), new object[] { StandardAttributes.Color, Color.Red, StandardAttributes.Level, 3 });
            // Breaking the 10-long line at parameter 0.5 gives two halves that meet at (5,0), and
            // each half keeps the colour.
            List<IBasicGeometry> halves = line.Break(new List<TParameter> { 0.5 });
            Assert.All(halves, h => Assert.Equal(Color.Red, ((Line)h)[StandardAttributes.Color]));
            Assert.Equal(new BasicPoint(5, 0), halves[0].EndPoint);
            var copy = (Line)line.Clone();
            Assert.True(copy.isEqual(line));
            // Changing only the level makes isEqual false, so equality compares the attributes as
            // well as the geometry. The original keeps its level of 3.
            copy[StandardAttributes.Level] = 4;
            Assert.False(copy.isEqual(line));
            Assert.Equal(3, line.TryGetValue(StandardAttributes.Level, 0));
            Assert.Equal("none", line.TryGetValue("missing", "none"));
            // The expected text shows the level written as layer group 8 with value 3, followed by
            // the start point's 10 and 20 groups.
            Assert.Contains("LINE\n8\n3\n10\n0\n20\n0", line.WriteDXF());
            var info = new Dictionary<string, object>();
            line.GetInfo(ref info);
            Assert.Equal(Color.Red, info[StandardAttributes.Color]);

            var arc = new Arc(Quarter, new Dictionary<string, object> { [StandardAttributes.Weight] = 0.5 });
            Assert.Equal(1, arc.Radius, 9);
            Assert.Equal(90, arc.Sweep().angle, 9);
            var pieces = arc.Break(new List<TParameter> { 0.5 });
            Assert.All(pieces, p => Assert.IsType<Arc>(p));
            // Each piece of the broken arc is an Arc, and the second one still carries weight 0.5.
            Assert.Equal(0.5, ((Arc)pieces[1])[StandardAttributes.Weight]);
            Assert.Contains("ARC", arc.WriteDXF());
            string xml;
            Arc back = XmlRoundTrip(arc, out xml);
            Assert.Contains("<center>", xml);
            Assert.Equal(Quarter, back.Geometry);
            Assert.Equal(0.5, back[StandardAttributes.Weight]);
        }

        [Fact]
        public void AttributeDictionaryXmlRoundTrip()
        {
            // The dictionary holds six entries, but the one holding a plain object does not come
            // back, which is why the count below is 5.
            var attributes = new AttributeDictionary { ["c"] = Color.FromArgb(10, 20, 30), ["d"] = 2.5, ["i"] = 7, ["s"] = "text", ["b"] = true, ["skipped"] = new object() };
            string xml;
            AttributeDictionary back = XmlRoundTrip(attributes, out xml);
            Assert.StartsWith("<?xml", xml);
            Assert.Contains("attribute_dictionary", xml);
            Assert.Equal(5, back.Count);
            // The colours are compared through ToArgb, because Color equality also weighs how a
            // colour was created, not just its channels.
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), ((Color)back["c"]).ToArgb());
            Assert.Equal(2.5, back["d"]);
            Assert.Equal(7, back["i"]);
            Assert.Equal("text", back["s"]);
            Assert.Equal(true, back["b"]);
            // An empty dictionary comes back empty rather than failing.
            Assert.Empty(XmlRoundTrip(new AttributeDictionary(), out xml));
        }

        [Fact]
        public void CompositeOutlines()
        {
            var outline = new CompositeGeometry();
            // A null part is refused with false and is not added.
            Assert.False(outline.Add(null));
            outline.Add(new BasicLine(new BasicPoint(0, 0), new BasicPoint(10, 0)));
            outline.Add(new BasicLine(new BasicPoint(10, 0), new BasicPoint(10, 10)));
            // Two lines of length 10 give a total of 20. Parameter 0.75 lies 15 along that length,
            // which is (10,5), the middle of the second line.
            Assert.Equal(20, outline.Length, 9);
            Assert.Equal(new BasicPoint(10, 5), outline.ParametricPoint(0.75));
            var p = new BasicPoint(10, 5);
            Assert.Equal(0.75, outline.GetParameter(ref p, true), 9);
            var parts = outline.Break(new List<TParameter> { 0.25, 0.75 });
            // Cuts at 0.25 and 0.75 fall at lengths 5 and 15, giving parts of 5, 10 and 5.
            Assert.Equal(new[] { 5.0, 10.0, 5.0 }, parts.Select(g => g.Length));
            var reversed = (CompositeGeometry)outline.Clone();
            // Only the clone is reversed: it starts at (10,10), while the original still starts at
            // (0,0).
            reversed.Reverse();
            Assert.Equal(new BasicPoint(10, 10), reversed.StartPoint);
            Assert.Equal(new BasicPoint(0, 0), outline.StartPoint);
            var box = new BoundingBox();
            outline.AddToBounds(box);
            Assert.Equal(new BasicPoint(10, 10), box.Max);
            // Setting Length to 15 shortens the outline from its end, so the end point moves back
            // to (10,5).
            outline.Length = 15;
            Assert.Equal(15, outline.Length, 9);
            Assert.Equal(new BasicPoint(10, 5), outline.EndPoint);
        }

        [Fact]
        public void NotesWithLeaders()
        {
            // The newline splits the text into two Comment lines, with "Crack" first.
            var note = new Note { Text = "Crack\nleft edge", TextAnchor = new BasicPoint(10, 10), LeaderAnchor = new BasicPoint(0, 0), Leader = true, Color = Color.Blue };
            Assert.Equal("Crack", note.Comment[0]);
            Assert.Equal(2, note.Comment.Length);
            // The copy constructor gives an equal note, and changing its text alone makes IsEqual
            // false.
            var copy = new Note(note);
            Assert.True(copy.IsEqual(note));
            copy.Text = "other";
            Assert.False(copy.IsEqual(note));
        }
    }
}

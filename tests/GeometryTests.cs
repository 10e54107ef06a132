/*
 * Checks the geometry value types (points, vectors, lines, rectangles, triangles, arcs, locations,
 * bounding boxes), the tessellation collector and the rotation handles by building small shapes
 * with hand-worked coordinates and asserting results. The static helpers are shared by every test:
 * Near compares points within a distance tolerance, and RoundTrip pushes a value through its
 * binary writer and reader and returns the copy read back. Several tests copy a value type, change
 * the copy and then go on using the untouched original. The rotation-handle test pumps the Windows
 * Forms message queue, so its event only arrives while that loop runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using PelleVio;
using PririRen;
using Xunit;
using Math = System.Math;

namespace Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// The x and y of the point at 45 degrees on a unit circle, which the arc tests expect
        /// halfway along a quarter arc from (1,0) to (0,1).
        /// </summary>
        const double Half = 0.70710678118654757;

        /// <summary>
        /// Compares by Euclidean distance below 1e-9 instead of exact equality, so rounding from
        /// rotations and trigonometry does not fail an assertion.
        /// </summary>
        static void Near(BasicPoint expected, BasicPoint actual)
        {
            Assert.True(expected.Distance(actual) < 1e-9, $"expected {expected}, got {actual}");
        }

        /// <summary>
        /// Writes the value to a stream, rewinds to position 0 so the reader starts at the first
        /// byte, and fills a fresh T from it. The returned bytes of both objects are then compared,
        /// and the copy is handed back so callers can also check value equality. The new()
        /// constraint is what allows the empty instance to be built before reading.
        /// </summary>
        static T RoundTrip<T>(T value) where T : ITestCaptureSupport, new()
        {
            var stream = new MemoryStream();
            value.BinarySerializeOut(new BinaryWriter(stream));
            stream.Position = 0;
            T back = new T();
            back.BinarySerializeIn(new BinaryReader(stream));
            Assert.Equal(value.BinarySerializeOut(), back.BinarySerializeOut());
            return back;
        }

        [Fact]
        public void PointAndVectorArithmetic()
        {
            var p = new BasicPoint(1, 2, 2);
            // (1,2,2) to (4,6,2) differs by 3 and 4 in x and y, so the distance is 5.
            Assert.Equal(5, p.Distance(new BasicPoint(4, 6, 2)), 9);
            var x = new BasicVector(1, 0, 0);
            var y = new BasicVector(0, 1, 0);
            Assert.Equal(0, x.Dot(y));
            Assert.Equal(new BasicVector(0, 0, 1), x.Cross(y));
            var v = new BasicVector(3, 4, 0);
            v.Normalize();
            Assert.Equal(new BasicVector(0.6, 0.8, 0), v);
            // Subtracting two points gives (2,2,0), and adding that to (1,2,2) gives (3,4,2).
            Assert.Equal(new BasicPoint(3, 4, 2), p + (new BasicPoint(5, 6, 0) - new BasicPoint(3, 4, 0)));

            // The constructor is fed radians; a quarter turn sends (1,0,0) to (0,1,0). Entry [0,3]
            // is the x translation, so the result is shifted by 10 to (10,1,0).
            BasicMatrix m = BasicMath.RotationTransform2D(new Degree(Math.PI / 2));
            m.m[0, 3] = 10;
            var q = new BasicPoint(1, 0, 0);
            Near(new BasicPoint(10, 1, 0), q.TransformMe(m));
            // TransformMe left q at (1,0,0); applying the same matrix again in place gives
            // (10,1,0), not the point a second transform of (10,1,0) would give.
            q.Transform(ref m);
            Near(new BasicPoint(10, 1, 0), q);
        }

        [Fact]
        public void LineSegments()
        {
            var line = new BasicLine(new BasicPoint(0, 0, 0), new BasicPoint(10, 0, 0));
            Assert.Equal(new BasicPoint(2.5, 0, 0), line.ParametricPoint(0.25));
            // ParametricVector scales the start-to-end vector (10,0,0) by the parameter, so 0.5
            // gives (5,0,0).
            Assert.Equal(new BasicVector(5, 0, 0), line.ParametricVector(0.5));
            var p = new BasicPoint(3, 4, 0);
            Assert.Equal(new BasicPoint(3, 0, 0), line.Project(ref p));
            Assert.Equal(4, line.Distance(ref p), 9);
            // A positive offset moves the line to the right of its direction: heading along +x,
            // that is toward -y.
            Assert.Equal(new BasicLine(new BasicPoint(0, -2, 0), new BasicPoint(10, -2, 0)), line.Offset(2));

            // BasicLine copies by value, so shorter, longer and reversed each change without
            // touching line, which the Break checks below still use as 0 to 10.
            var shorter = line;
            shorter.SetLength(4, BasicLine.PtToMove.EndPt);
            Assert.Equal(new BasicPoint(4, 0, 0), shorter.end);
            var longer = line;
            // The delta of 2 is split between the two ends, so the 10-long line becomes -1 to 11,
            // length 12.
            longer.DeltaLength(2, BasicLine.PtToMove.Both);
            Assert.Equal(new BasicLine(new BasicPoint(-1, 0, 0), new BasicPoint(11, 0, 0)), longer);
            var reversed = line;
            reversed.Reverse();
            Assert.Equal(line.start, reversed.end);

            // Two parameters make three pieces, cut at 2.5 and 5.
            var pieces = line.Break(new List<TParameter> { 0.25, 0.5 });
            Assert.Equal(new IBasicGeometry[] {
                new BasicLine(new BasicPoint(0, 0, 0), new BasicPoint(2.5, 0, 0)),
                new BasicLine(new BasicPoint(2.5, 0, 0), new BasicPoint(5, 0, 0)),
                new BasicLine(new BasicPoint(5, 0, 0), new BasicPoint(10, 0, 0)) }, pieces);
            // Parameters in descending order are rejected with a plain Exception.
            Assert.Throws<Exception>(() => line.Break(new List<TParameter> { 0.5, 0.25 }));

            // The points are given out of order and include the end point; the result is still
            // three pieces (0 to 2.5, 2.5 to 7.5, 7.5 to 10), so the second piece ends at 7.5.
            var atPoints = line.Break(new List<BasicPoint> { new BasicPoint(7.5, 0, 0), new BasicPoint(2.5, 0, 0), new BasicPoint(10, 0, 0) });
            Assert.Equal(3, atPoints.Count);
            Near(new BasicPoint(7.5, 0, 0), atPoints[1].EndPoint);

            Assert.Equal(line, RoundTrip(line));
        }

        [Fact]
        public void RotatedRectangles()
        {
            // Centre (0,0), width 4, height 2, turned a quarter turn. Unturned, corner 0 is
            // (-2,-1); a quarter turn sends it to (1,-2), and the other corners follow the same
            // order.
            var rect = new BasicRectangle2D(new BasicPoint(0, 0), 4, 2, new Degree(Math.PI / 2));
            Near(new BasicPoint(1, -2), rect[0]);
            Near(new BasicPoint(1, 2), rect[1]);
            Near(new BasicPoint(-1, 2), rect[2]);
            Near(new BasicPoint(-1, -2), rect[3]);

            // The hit tolerance is 0.1. (1,2.05) is 0.05 from corner P1 at (1,2), (1.05,0) is 0.05
            // from the edge joining corners 0 and 1, the centre is inside, and (5,5) is far from
            // everything.
            Assert.Equal(BasicRectangle2D.RectangleHit.P1, rect.HitTest(new BasicPoint(1, 2.05), 0.1));
            Assert.Equal(BasicRectangle2D.RectangleHit.L01, rect.HitTest(new BasicPoint(1.05, 0), 0.1));
            Assert.Equal(BasicRectangle2D.RectangleHit.INTERNAL, rect.HitTest(new BasicPoint(0, 0), 0.1));
            Assert.Equal(BasicRectangle2D.RectangleHit.NONE, rect.HitTest(new BasicPoint(5, 5), 0.1));

            // The rotation is stored in degrees, so two quarter turns read back as 180. Corner 0,
            // which is (-2,-1) unturned, then lands at (2,1).
            rect.Rotate(new Degree(Math.PI / 2));
            Assert.Equal(180, rect.Rotation.angle, 9);
            Near(new BasicPoint(2, 1), rect[0]);

            var fitted = new BasicRectangle2D(8, 9, 4, 2);
            // Fitting the 4 by 2 rectangle into an 8 by 8 one gives a scale of min(8/4, 8/2) = 2,
            // which is returned. The size becomes 8 by 4 while the first two values stay 8 and 9.
            Assert.Equal(2, fitted.FitAndCenterTo(new BasicRectangle2D(0, 0, 8, 8)));
            Assert.Equal(new BasicRectangle2D(8, 9, 8, 4), fitted);
            var expanded = new BasicRectangle2D(8, 9, 2, 4);
            // The 2 by 4 rectangle also scales by min(8/2, 8/4) = 2 to 4 by 8, but this call also
            // takes the target's first two values, 0 and 0.
            Assert.Equal(2, expanded.FitAndExpandTo(new BasicRectangle2D(0, 0, 8, 8)));
            Assert.Equal(new BasicRectangle2D(0, 0, 4, 8), expanded);

            Assert.Equal(rect, RoundTrip(rect));
        }

        [Fact]
        public void RotationThroughTheHandlesIsInDegrees()
        {
            var box = new BoundingBox(new List<BasicPoint> { new BasicPoint(0, 0), new BasicPoint(10, 10) });
            using (var handles = new ValtaVel.RotationHandles(box))
            {
                // The pick line passes through (6,5) along y, one unit to the right of the box
                // centre (5,5), and registers as a hit on the handles.
                var pick = new BasicInfiniteLine(new BasicPoint(6, 5), new BasicVector(0, 1, 0));
                Assert.True(handles.HitTest(pick, 0.1));
                handles.Move(pick);
                // The move sets the rotation to atan2(100, 1) converted from radians to degrees,
                // about 89.4; the matrix must turn (1,0) to that same angle.
                double expected = Math.Atan2(100, 1) * 180 / Math.PI;
                Assert.Equal(expected, handles.RotAmount.angle, 6);
                Near(new BasicPoint(Math.Cos(expected * Math.PI / 180), Math.Sin(expected * Math.PI / 180)), new BasicPoint(1, 0).TransformMe(handles.Rotation));
                // A line along z at (20,20) lies outside the 0..10 box and hits nothing.
                Assert.False(handles.HitTest(new BasicInfiniteLine(new BasicPoint(20, 20), new BasicVector(0, 0, 1)), 0.1));

                // A cancelled move after a hit on the object leaves the rotation as it was.
                Assert.True(handles.HitTest(pick, 0.1));
                // After the cancel, the move to (4,5) must not change the rotation amount that was
                // set earlier.
                handles.CancelMove();
                handles.Move(new BasicInfiniteLine(new BasicPoint(4, 5), new BasicVector(0, 1, 0)));
                Assert.Equal(expected, handles.RotAmount.angle, 6);

                // Holding the pointer on the centre tells the listeners once the timer ticks.
                int told = 0;
                handles.OnOverRotationCenter += (sender, e) => told++;
                System.Windows.Forms.Application.DoEvents(); // this thread's message queue, as a window's thread has
                Assert.True(handles.HitTest(new BasicInfiniteLine(new BasicPoint(5, 5), new BasicVector(0, 0, 1)), 0.1));
                // The loop pumps messages for at most five seconds and stops at the first
                // notification. If the handler never runs, told stays 0 and the assertion below
                // fails instead of the loop hanging.
                for (var until = DateTime.Now.AddSeconds(5); told == 0 && DateTime.Now < until; )
                    System.Windows.Forms.Application.DoEvents();
                // The loop exits as soon as told turns positive, so exactly one shows that a
                // single tick raised the event only once.
                Assert.Equal(1, told);
            }
        }

        [Fact]
        public void TrianglesAndTessellation()
        {
            var t = new BasicTriangle(new BasicPoint(0, 0, 0), new BasicPoint(4, 0, 0), new BasicPoint(0, 3, 0));
            // The centroid is the mean of the corners: ((0+4+0)/3, (0+0+3)/3) = (4/3, 1). The area
            // is 4·3/2 = 6.
            Near(new BasicPoint(4 / 3.0, 1, 0), t.Centroid());
            Assert.Equal(6, t.Area(), 9);
            // The corners run counter-clockwise in the xy plane, so the unit normal points along
            // +z.
            Assert.Equal(new BasicVector(0, 0, 1), t.Normal());
            Assert.False(t.IsDegenerate());
            Assert.True(new BasicTriangle(new BasicPoint(0, 0), new BasicPoint(1, 1), new BasicPoint(2, 2)).IsDegenerate());
            var m = new BasicMatrix();
            m.m[0, 3] = 1;
            m.m[1, 3] = 2;
            // Translation by (1,2): p1, the second corner (4,0,0), moves to (5,2,0).
            t.Transform(ref m);
            Assert.Equal(new BasicPoint(5, 2, 0), t.p1);

            // The tolerance is 0.01. The second line starts at (1,0.001), only 0.001 from the
            // first line's end, so it is merged with it and three distinct points are stored.
            var tess = new BasicTesselation(0.01);
            new BasicLine(new BasicPoint(0, 0), new BasicPoint(1, 0)).Tessellate(tess);
            new BasicLine(new BasicPoint(1, 0.001), new BasicPoint(2, 0)).Tessellate(tess);
            Assert.Equal(3, tess.points.Count);
            // The strip holds each line as a start/end pair and uses the merged (1,0) for the
            // second line's start.
            Assert.Equal(new[] { new BasicPoint(0, 0), new BasicPoint(1, 0), new BasicPoint(1, 0), new BasicPoint(2, 0) }, tess.lineStrip);
            // Without the strip the lines' own ends are listed.
            Assert.Equal(new[] { new BasicPoint(0, 0), new BasicPoint(1, 0), new BasicPoint(1, 0.001), new BasicPoint(2, 0) }, tess.GetCompletePointList());
            // With the strip turned on, the complete list has five entries instead of the four
            // line ends.
            tess.UseStrip = true;
            Assert.Equal(5, tess.GetCompletePointList().Count);
        }

        [Fact]
        public void BoundingBoxes()
        {
            var box = new BoundingBox(new List<BasicPoint> { new BasicPoint(0, 0, 0), new BasicPoint(2, 3, 1) });
            // Adding (-1,5,0) widens x down to -1 and y up to 5. z stays 0..1, so the centre is
            // the midpoint (0.5,2.5,0.5).
            box.Add(new BasicPoint(-1, 5, 0));
            Assert.Equal(new BasicPoint(-1, 0, 0), box.Min);
            Assert.Equal(new BasicPoint(2, 5, 1), box.Max);
            Assert.Equal(new BasicPoint(0.5, 2.5, 0.5), box.GetCenter());

            var a = new BoundingBox(new List<BasicPoint> { new BasicPoint(0, 0, 0), new BasicPoint(1, 1, 1) });
            var b = new BoundingBox(new List<BasicPoint> { new BasicPoint(2, 2, 2), new BasicPoint(3, 3, 3) });
            // The union spans both boxes, 0..3 on every axis, so it contains a, but a does not
            // contain it.
            var union = a + b;
            Assert.Equal(new BasicPoint(3, 3, 3), union.Max);
            Assert.True(union.Contains(a));
            Assert.False(a.Contains(union));
            Assert.False(a.Intersects(b));
            var above = new BoundingBox(new List<BasicPoint> { new BasicPoint(0.5, 0.5, 5), new BasicPoint(2, 2, 6) });
            Assert.False(a.Intersects(above));
            // a covers z 0..1 and above covers z 5..6, yet their x and y ranges overlap on 0.5..1.
            // With the flag set the test counts that overlap, while the plain test rejects the
            // pair on z.
            Assert.True(a.Intersects(above, true));
            // A point on the max corner counts as inside. PointInBox2D ignores z, so (1,1,2)
            // passes there but not in the 3D test.
            Assert.True(a.PointInBox(new BasicPoint(1, 1, 1)));
            Assert.False(a.PointInBox(new BasicPoint(1, 1, 2)));
            Assert.True(a.PointInBox2D(new BasicPoint(1, 1, 2)));

            // The copy compares equal through the overloaded operators, and comparing with null
            // returns false instead of throwing.
            var copy = new BoundingBox(a);
            Assert.True(copy == a);
            Assert.False(copy != a);
            Assert.True(a != b);
            Assert.False(a == null);
            // Expanding by 1 grows each side to -1..2. Shifting by (1,1,1) then gives max (3,3,3).
            copy.Expand(1);
            Assert.Equal(new BasicPoint(-1, -1, -1), copy.Min);
            copy.Shift(1, 1, 1);
            Assert.Equal(new BasicPoint(3, 3, 3), copy.Max);
            // topleft takes x from Min and y from Max: (-1,5), with z 0.
            Assert.Equal(new BasicPoint(-1, 5, 0), box.topleft);

            // A box with no points reports Empty, has a diagonal of 0 and intersects nothing.
            var empty = new BoundingBox();
            Assert.True(empty.Empty());
            Assert.Equal(0, empty.DiagonalSize);
            Assert.False(empty.Intersects(a));
            Assert.True(a == RoundTrip(a));
        }

        [Fact]
        public void Arcs()
        {
            // A quarter arc of radius 1 around the origin, from (1,0) to (0,1), turning about +z.
            // Sweep is 90 degrees and length π/2.
            var arc = new BasicArc(new BasicPoint(1, 0, 0), new BasicPoint(0, 1, 0), new BasicPoint(0, 0, 0), new BasicVector(0, 0, 1));
            Assert.Equal(new BasicPoint(0, 0, 0), arc.Center);
            Assert.Equal(1, arc.Radius, 9);
            Assert.Equal(90, arc.Sweep().angle, 9);
            // With the flag false, a Degree built from π/4 gives the 45 degree point (Half, Half).
            // With the flag true, the Degree built from π gives the arc's end point (0,1).
            Near(new BasicPoint(Half, Half, 0), arc.GetPoint(new Degree(Math.PI / 4), false));
            Near(new BasicPoint(0, 1, 0), arc.GetPoint(new Degree(Math.PI), true));
            Near(new BasicPoint(Half, Half, 0), arc.ParametricPoint(0.5));
            Assert.Equal(Math.PI / 2, arc.Length, 9);
            // Only the direction is tested: (1,1) is √2 from the centre yet inside the sweep,
            // while (-1,-1) lies outside the 0 to 90 degree range.
            Assert.True(arc.PointInSweep(new BasicPoint(1, 1, 0)));
            Assert.False(arc.PointInSweep(new BasicPoint(-1, -1, 0)));

            // Reversing swaps the start and end, keeps the 90 degree sweep and leaves the midpoint
            // at (Half, Half).
            var reversed = arc;
            reversed.Reverse();
            Assert.Equal(new BasicPoint(0, 1, 0), reversed.start);
            Assert.Equal(90, reversed.Sweep().angle, 9);
            Near(new BasicPoint(Half, Half, 0), reversed.ParametricPoint(0.5));

            // A pure translation by (1,1) moves the centre but must leave the normal at (0,0,1).
            var moved = arc;
            var m = new BasicMatrix();
            m.m[0, 3] = 1;
            m.m[1, 3] = 1;
            moved.Transform(ref m);
            Assert.Equal(new BasicPoint(1, 1, 0), moved.center);
            Assert.Equal(new BasicVector(0, 0, 1), moved.normal);

            // Bounds grown from an empty box reach (1,1,0), taken from the arc's endpoints.
            var box = new BoundingBox();
            arc.AddToBounds(box);
            Assert.Equal(new BasicPoint(1, 1, 0), box.Max);

            // The XML must carry start, end, centre and normal as elements (the start's x shows as
            // <x>1</x>), and must not write the computed Length.
            var xml = new StringWriter();
            new XmlSerializer(typeof(BasicArc)).Serialize(xml, arc);
            foreach (string element in new[] { "<start>", "<end>", "<center>", "<normal>", "<x>1</x>" })
                Assert.Contains(element, xml.ToString());
            Assert.DoesNotContain("Length", xml.ToString());
            // XML written for BasicArc reads back through the BasicArcSerialized surrogate and
            // converts to an equal arc.
            var back = (BasicArcSerialized)new XmlSerializer(typeof(BasicArcSerialized)).Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(arc, (BasicArc)back);
            var surrogate = new StringWriter();
            new XmlSerializer(typeof(BasicArcSerialized)).Serialize(surrogate, new BasicArcSerialized(arc));
            // Serializing the surrogate must give the same document as serializing the arc, once
            // every occurrence of BasicArc is removed from both texts.
            Assert.Equal(xml.ToString().Replace("BasicArc", ""), surrogate.ToString().Replace("BasicArc", ""));
            Assert.Equal(arc, RoundTrip(arc));
        }

        [Fact]
        public void LocationsAreZeroLengthGeometry()
        {
            // The text is parsed as comma-separated x, y, z. Used as IBasicGeometry, a location
            // starts and ends at the same point and has zero length.
            IBasicGeometry location = new BasicLocation("1.5, 2, 3", ParseStyle.Standard);
            Assert.Equal(new BasicPoint(1.5, 2, 3), location.StartPoint);
            Assert.Equal(location.StartPoint, location.EndPoint);
            Assert.Equal(0, location.Length);
            // A half turn about z sends (1.5,2,3) to (-1.5,-2,3), and any parameter returns that
            // single point.
            BasicMatrix m = BasicMath.RotationTransform2D(new Degree(Math.PI));
            location.Transform(ref m);
            Near(new BasicPoint(-1.5, -2, 3), location.ParametricPoint(0.5));
            var box = new BoundingBox();
            location.AddToBounds(box);
            Assert.Equal(box.Min, box.Max);
            // A location cannot be split, so breaking it yields one piece.
            Assert.Single(location.Break(new List<TParameter> { 0.5 }));

            var original = new BasicLocation(1.0, 2.0, 3.0);
            var back = RoundTrip(original);
            Assert.Equal((BasicPoint)original, (BasicPoint)back);
            // AsTestConstructor prints integral coordinates without decimals.
            Assert.Equal("new BasicLocation(1, 2, 3)", original.AsTestConstructor());
            // A NaN coordinate makes the location report itself invalid.
            Assert.False(new BasicLocation(double.NaN, 0).Valid);
        }
    }
}

/*
 * Checks the geometry code on shapes whose answers can be worked out by hand. The Intersection
 * tests cover rays, segments, planes, boxes, arcs, circles, spheres, triangles and polygons with
 * holes. The other tests cover polygon triangulation, Delaunay triangulation of random points,
 * LineFilter point reduction, Grid building from dot centres, PickList picking and
 * GeometricContainerTree nesting. The shared shapes are static and read-only so every test can
 * reuse them, while Ray, Segment and Circle build inputs from plain numbers and Near compares
 * points within Tol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenreLor;
using GarviZo;
using GarviZo.Unit;
using PririRen;
using TelriVel;
using Triangulator;
using Triangulator.Geometry;
using ValbeRen;
using Xunit;
using Math = System.Math;

namespace Tests
{
    public class GeometryAlgorithmTests
    {
        /// <summary>
        /// Distance tolerance for Near and for the intersection calls that take one.
        /// </summary>
        const double Tol = 1e-6;
        /// <summary>
        /// √3/2 ≈ 0.866, the y of the points where two unit circles whose centres are one unit
        /// apart cross.
        /// </summary>
        static readonly double Root3Half = Math.Sqrt(0.75);
        /// <summary>
        /// Unit semicircle about the origin, from (1,0) counterclockwise over (0,1) to (-1,0).
        /// </summary>
        static readonly BasicArc UpperHalf = new BasicArc(new BasicPoint(1, 0), new BasicPoint(-1, 0), new BasicPoint(0, 0), new BasicVector(0, 0, 1));
        /// <summary>
        /// Quarter of the unit circle, from (1,0) to (0,1).
        /// </summary>
        static readonly BasicArc QuarterArc = new BasicArc(new BasicPoint(1, 0), new BasicPoint(0, 1), new BasicPoint(0, 0), new BasicVector(0, 0, 1));
        /// <summary>
        /// Square is 4×4 and Hole is the 2×2 square at its centre, so the two as one surface cover
        /// 16 − 4 = 12.
        /// </summary>
        static readonly List<BasicPoint> Square = new List<BasicPoint> { new BasicPoint(0, 0), new BasicPoint(4, 0), new BasicPoint(4, 4), new BasicPoint(0, 4) };
        static readonly List<BasicPoint> Hole = new List<BasicPoint> { new BasicPoint(1, 1), new BasicPoint(3, 1), new BasicPoint(3, 3), new BasicPoint(1, 3) };

        static BasicInfiniteLine Ray(double x, double y, double z, double dx, double dy, double dz)
        {
            return new BasicInfiniteLine(new BasicPoint(x, y, z), new BasicVector(dx, dy, dz));
        }

        static IBasicLine Segment(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            return new BasicLine(x1, y1, z1, x2, y2, z2);
        }

        static BasicArc Circle(double cx, double cy)
        {
            // Start and end are the same point, which the tests use as a full circle of radius 1.
            return new BasicArc(new BasicPoint(cx + 1, cy), new BasicPoint(cx + 1, cy), new BasicPoint(cx, cy), new BasicVector(0, 0, 1));
        }

        static void Near(BasicPoint expected, BasicPoint actual)
        {
            Assert.True(expected.Distance(actual) < Tol, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void InfiniteLinesMeetLinesPlanesBoxesAndEachOther()
        {
            TParameter t, t2;
            // The ray from (0,-5) along +y meets the x axis 5 units on, so t = 5.
            Assert.True(Intersection.Get(Ray(0, -5, 0, 0, 1, 0), Segment(-5, 0, 0, 5, 0, 0), out t, Tol));
            Assert.Equal(5, t, 9);
            // A ray parallel to the segment misses, and t is NaN.
            Assert.False(Intersection.Get(Ray(0, 1, 0, 1, 0, 0), Segment(-5, 0, 0, 5, 0, 0), out t, Tol));
            Assert.True(t.IsNaN);

            // t is measured on the first line (x reaches 2 at t = 2) and t2 on the second (y goes
            // from -1 to 0 at t2 = 1).
            Assert.True(Intersection.Get(Ray(0, 0, 0, 1, 0, 0), Ray(2, -1, 0, 0, 1, 0), out t, out t2, Tol));
            Assert.Equal(2, t, 9);
            Assert.Equal(1, t2, 9);
            // Raising the second line to z = 1 makes the lines skew, so they don't meet.
            Assert.False(Intersection.Get(Ray(0, 0, 0, 1, 0, 0), Ray(2, -1, 1, 0, 1, 0), out t, out t2, Tol));

            // t counts direction vectors, not length. With direction (2,4), x reaches 4 at t = 2
            // and y reaches 4 at t = 1.
            Assert.True(Intersection.GetX(Ray(0, 0, 0, 2, 4, 0), 4, out t));
            Assert.Equal(2, t, 9);
            Assert.True(Intersection.GetY(Ray(0, 0, 0, 2, 4, 0), 4, out t));
            Assert.Equal(1, t, 9);
            // A line along y never reaches x = 4.
            Assert.False(Intersection.GetX(Ray(0, 0, 0, 0, 1, 0), 4, out t));

            var plane = new BasicPlane(new BasicPoint(0, 0, 2), new BasicVector(0, 0, 1));
            // On a segment, t runs from 0 at the start to 1 at the end. The plane z = 2 lies
            // halfway along 0..4, so t = 0.5.
            Assert.True(Intersection.Get(ref plane, Segment(0, 0, 0, 0, 0, 4), out t));
            Assert.Equal(0.5, t, 9);
            // This segment stops at z = 1, short of the plane, and the horizontal ray below runs
            // parallel to it.
            Assert.False(Intersection.Get(ref plane, Segment(0, 0, 0, 0, 0, 1), out t));
            Assert.False(Intersection.Get(ref plane, Ray(0, 0, 0, 1, 0, 0), out t));
            BasicPoint hit;
            // The coefficients (0,0,1,-2) describe z − 2 = 0, the same plane, and this overload
            // returns the hit point itself.
            Assert.True(Intersection.Get(new BasicImplicitPlane(0, 0, 1, -2), Ray(1, 1, 0, 0, 0, 1), out hit));
            Near(new BasicPoint(1, 1, 2), hit);

            var box = new BoundingBox(new List<BasicPoint> { new BasicPoint(0, 0, 0), new BasicPoint(2, 2, 2) });
            var tList = new List<TParameter>();
            // Along x from -1 to 3, entry at x = 0 and exit at x = 2 give t = 0.25 and 0.75.
            Assert.True(Intersection.Get(box, Segment(-1, 1, 1, 3, 1, 1), tList));
            Assert.Equal(new TParameter[] { 0.25, 0.75 }, tList);
            Assert.False(Intersection.Get(box, Segment(-1, 5, 1, 3, 5, 1), new List<TParameter>()));
        }

        [Fact]
        public void SegmentsCrossUnlessParallel()
        {
            TParameter t1, t2;
            // The two diagonals of the 2×2 square cross at the midpoint of each.
            Assert.True(Intersection.Get(Segment(0, 0, 0, 2, 2, 0), Segment(0, 2, 0, 2, 0, 0), out t1, out t2));
            Assert.Equal(0.5, t1, 9);
            Assert.Equal(0.5, t2, 9);
            // Parallel segments give false, with both parameters NaN.
            Assert.False(Intersection.Get(Segment(0, 0, 0, 1, 0, 0), Segment(0, 1, 0, 1, 1, 0), out t1, out t2));
            Assert.True(t1.IsNaN && t2.IsNaN);
            // The supporting lines meet at (2,2), beyond the first segment's end at (1,1), so the
            // segments themselves don't meet.
            Assert.False(Intersection.Get(Segment(0, 0, 0, 1, 1, 0), Segment(0, 4, 0, 4, 0, 0), out t1, out t2));

            var points = new List<BasicPoint>();
            // GetGeneric returns the crossing point instead of parameters.
            Assert.True(Intersection.GetGeneric(Segment(0, 0, 0, 2, 2, 0), Segment(0, 2, 0, 2, 0, 0), points));
            Near(new BasicPoint(1, 1), points.Single());
        }

        [Fact]
        public void ArcsCirclesAndSpheres()
        {
            var tList = new List<TParameter>();
            // The line crosses the unit circle at x = -1 and x = 1, but only (1,0) lies on the
            // quarter arc. Starting from x = -5, that hit is at t = 6.
            Assert.True(Intersection.Get(Ray(-5, 0, 0, 1, 0, 0), QuarterArc, tList, Tol));
            Assert.Equal(new TParameter[] { 6 }, tList);
            TParameter at1, at2;
            // With the arc first, at1 is measured on the arc: 0 at its start point. The missing
            // second hit is NaN.
            Assert.True(Intersection.Get(QuarterArc, Ray(-5, 0, 0, 1, 0, 0), out at1, out at2, Tol));
            Assert.Equal(0, at1, 9);
            Assert.True(at2.IsNaN);
            // At y = 1 the line touches the arc's end (0,1). At y = -0.5 it crosses the circle
            // only below the arc.
            Assert.True(Intersection.Test(QuarterArc, Ray(-5, 1, 0, 1, 0, 0), Tol));
            Assert.False(Intersection.Test(QuarterArc, Ray(-5, -0.5, 0, 1, 0, 0), Tol));

            var points = new List<BasicPoint>();
            // The line y = 0.5 crosses the upper semicircle at x = ±0.866, while y = -0.5 passes
            // under it.
            Assert.True(Intersection.Get(UpperHalf, Segment(-2, 0.5, 0, 2, 0.5, 0), points, Tol));
            Assert.Equal(2, points.Count);
            Assert.False(Intersection.Test(UpperHalf, Segment(-2, -0.5, 0, 2, -0.5, 0)));

            BasicPoint p1, p2;
            // p1 gets the upper crossing and p2 the lower.
            Assert.True(Intersection.CircleCircleIntersection(Circle(0, 0), Circle(1, 0), out p1, out p2));
            Near(new BasicPoint(0.5, Root3Half), p1);
            Near(new BasicPoint(0.5, -Root3Half), p2);
            // Centres 2 apart touch at (1,0), which comes back as both points.
            Assert.True(Intersection.CircleCircleIntersection(Circle(0, 0), Circle(2, 0), out p1, out p2));
            Near(new BasicPoint(1, 0), p1);
            Near(p1, p2);
            Assert.False(Intersection.CircleCircleIntersection(Circle(0, 0), Circle(3, 0), out p1, out p2));

            // Upper half of the unit circle about (1,0). The full circles cross at (0.5, ±0.866),
            // but only the upper point lies on both halves.
            var otherHalf = new BasicArc(new BasicPoint(2, 0), new BasicPoint(0, 0), new BasicPoint(1, 0), new BasicVector(0, 0, 1));
            points.Clear();
            Assert.True(Intersection.Get(UpperHalf, otherHalf, points));
            Near(new BasicPoint(0.5, Root3Half), points.Single());

            int count;
            // Through the centre, the line hits at x = -1 and x = 1, in the line's direction
            // order.
            Assert.True(Intersection.SphereLineIntersection(Ray(-5, 0, 0, 1, 0, 0), new BasicPoint(0, 0, 0), 1, out count, out p1, out p2));
            Assert.Equal(2, count);
            Near(new BasicPoint(-1, 0, 0), p1);
            Near(new BasicPoint(1, 0, 0), p2);
            // At y = 1 the line is tangent and counts one point. At y = 2 it misses and count is
            // 0.
            Assert.True(Intersection.SphereLineIntersection(Ray(-5, 1, 0, 1, 0, 0), new BasicPoint(0, 0, 0), 1, out count, out p1, out p2));
            Assert.Equal(1, count);
            Assert.False(Intersection.SphereLineIntersection(Ray(-5, 2, 0, 1, 0, 0), new BasicPoint(0, 0, 0), 1, out count, out p1, out p2));
            Assert.Equal(0, count);
        }

        [Fact]
        public void TrianglesAndPolygonsWithHoles()
        {
            var tri = new BasicTriangle(new BasicPoint(0, 0), new BasicPoint(4, 0), new BasicPoint(0, 4));
            BasicPoint hit;
            TParameter u, v;
            // The ray falls to (1,1,0). u and v are each 0.25, since (1,1) lies a quarter of the
            // way along both 4-long legs.
            Assert.True(Intersection.Get(ref tri, Ray(1, 1, 5, 0, 0, -1), out hit, out u, out v));
            Near(new BasicPoint(1, 1, 0), hit);
            Assert.Equal(0.25, u, 9);
            Assert.Equal(0.25, v, 9);
            Assert.False(Intersection.Get(tri, Ray(5, 5, 5, 0, 0, -1)));
            // A ray running parallel to the triangle's plane returns false.
            Assert.False(Intersection.Get(ref tri, Ray(1, 1, 5, 1, 0, 0), out hit));
            Assert.True(Intersection.Test(tri, new BasicPoint(1, 1)));
            // A point on an edge, (2,0), counts as inside, while (3,3) lies past the hypotenuse x
            // + y = 4.
            Assert.True(Intersection.Test(tri, new BasicPoint(2, 0)));
            Assert.False(Intersection.Test(tri, new BasicPoint(3, 3)));
            Assert.True(Intersection.Test(new List<BasicTriangle> { tri }, Ray(1, 1, 5, 0, 0, -1)));

            // The first list is the outline and any later ones are holes.
            var surface = new List<List<BasicPoint>> { Square, Hole };
            Assert.True(Intersection.Test(Square, new BasicPoint(2, 2)));
            // (2,2) is inside the hole, so it is not on the surface. Points on the hole's edge at
            // (1,2) and on the outline's edge at (4,2) both count.
            Assert.False(Intersection.Test(surface, new BasicPoint(2, 2)));
            Assert.True(Intersection.Test(surface, new BasicPoint(0.5, 0.5)));
            Assert.True(Intersection.Test(surface, new BasicPoint(1, 2)));
            Assert.True(Intersection.Test(surface, new BasicPoint(4, 2)));
            Assert.False(Intersection.Test(surface, new BasicPoint(5, 2)));
            // Vertical rays follow the point tests: through the surface at (0.5,0.5), through the
            // hole at (2,2). A ray parallel to the plane gives false.
            Assert.True(Intersection.Test(surface, Ray(0.5, 0.5, 3, 0, 0, -1)));
            Assert.False(Intersection.Test(surface, Ray(2, 2, 3, 0, 0, -1)));
            Assert.False(Intersection.Test(Square, Ray(2, 2, 3, 1, 0, 0)));
        }

        [Fact]
        public void TriangulationCoversThePolygonMinusItsHoles()
        {
            var surface = new List<List<BasicPoint>> { Square, Hole };
            List<BasicTriangle> triangles = Triangulation.Get(surface);
            // The triangles must cover exactly the 12 units of surface, and each centroid must lie
            // on it, so none falls in the hole.
            Assert.Equal(12, triangles.Sum(t => t.Area()), 9);
            Assert.All(triangles, t => Assert.True(Intersection.Test(surface, t.Centroid())));
            // A positive z normal means every triangle is wound counterclockwise when seen from
            // above.
            Assert.All(triangles, t => Assert.True(t.Normal().z > 0));

            // The L repeats its first point at the end. Its six distinct corners give 6 − 2 = 4
            // triangles with area 4 − 1 = 3.
            var ell = new List<BasicPoint> { new BasicPoint(0, 0), new BasicPoint(2, 0), new BasicPoint(2, 1), new BasicPoint(1, 1), new BasicPoint(1, 2), new BasicPoint(0, 2), new BasicPoint(0, 0) };
            var lTriangles = Triangulation.Get(new List<List<BasicPoint>> { ell });
            Assert.Equal(4, lTriangles.Count);
            Assert.Equal(3, lTriangles.Sum(t => t.Area()), 9);
        }

        [Fact]
        public void DelaunayTriangulatesPoints()
        {
            // A fixed seed makes the 30 points the same on every run.
            var random = new Random(7);
            var points = Enumerable.Range(0, 30).Select(i => new Point2D(random.NextDouble() * 100, random.NextDouble() * 100)).ToList();
            List<Triangle> triangles = Delaunay.Triangulate(points);
            Assert.True(triangles.Count >= 30);
            foreach (Triangle t in triangles)
            {
                // Triangles refer to their corners by index into the points list.
                Point2D a = points[t.p1], b = points[t.p2], c = points[t.p3];
                // Circumcentre by the standard formula; d is zero only for collinear corners.
                double d = 2 * (a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));
                double ux = ((a.X * a.X + a.Y * a.Y) * (b.Y - c.Y) + (b.X * b.X + b.Y * b.Y) * (c.Y - a.Y) + (c.X * c.X + c.Y * c.Y) * (a.Y - b.Y)) / d;
                double uy = ((a.X * a.X + a.Y * a.Y) * (c.X - b.X) + (b.X * b.X + b.Y * b.Y) * (a.X - c.X) + (c.X * c.X + c.Y * c.Y) * (b.X - a.X)) / d;
                double r = Math.Sqrt((a.X - ux) * (a.X - ux) + (a.Y - uy) * (a.Y - uy));
                // This is the Delaunay property: no input point lies inside any triangle's
                // circumcircle, allowing 1e-7 for rounding.
                Assert.All(points, p => Assert.True(Math.Sqrt((p.X - ux) * (p.X - ux) + (p.Y - uy) * (p.Y - uy)) >= r - 1e-7));
            }

            var square = new List<Point2D> { new Point2D(0, 0), new Point2D(1, 0), new Point2D(1, 1), new Point2D(0, 1), new Point2D(0.5, 0.5) };
            // A unit square plus its centre gives four triangles meeting at the centre, and two
            // points give none.
            Assert.Equal(4, Delaunay.Triangulate(square).Count);
            Assert.Empty(Delaunay.Triangulate(square.Take(2).ToList()));
            // Edges compare equal regardless of direction.
            Assert.True(new Edge(1, 2).Equals(new Edge(2, 1)));
        }

        [Fact]
        public void LineFilterKeepsFewerPointsWithinTolerance()
        {
            // A zigzag of amplitude 0.2 along x up to x = 100, then a straight run up x = 100 to y
            // = 50, for 151 points in all.
            var traced = Enumerable.Range(0, 101).Select(i => new BasicPoint(i, i % 2 == 0 ? 0 : 0.2)).ToList();
            traced.AddRange(Enumerable.Range(1, 50).Select(i => new BasicPoint(100, i)));
            var filter = new LineFilter(traced, 0.5, 0, 0.5);
            List<BasicPoint> kept = filter.Filtered;
            // With 0.5 as the first value the 0.2 zigzag counts as straight, leaving only the two
            // ends and the corner.
            Assert.Equal(new[] { new BasicPoint(0, 0), new BasicPoint(100, 0), new BasicPoint(100, 50) }, kept);

            // The smaller 0.05 keeps zigzag points but still leaves fewer than 151/4 = 37, and the
            // first point is kept.
            var relaxed = new LineFilter(traced, 0.05, 3, 0.5).Filtered;
            Assert.True(relaxed.Count < traced.Count / 4);
            Assert.Equal(traced[0], relaxed[0]);
            // Null input leaves Filtered null.
            Assert.Null(new LineFilter(null, 1, 1, 0.5).Filtered);
        }

        [Fact]
        public void GridFromDotCentres()
        {
            var grid = new Grid();
            // Nine dot centres of a 3×3 lattice spaced 100 apart, given out of order and all
            // shifted by (+2,-1).
            foreach (var p in new[] { (0, 0), (200, 100), (100, 0), (0, 200), (200, 0), (100, 100), (0, 100), (200, 200), (100, 200) })
                grid.AddPoint(new GridPoint(new BasicPoint(p.Item1 + 2, p.Item2 - 1)));
            // Sorts the dots into FinalGrid by position: the x index counts columns from the left,
            // and the y index counts rows upward as y grows.
            grid.BuildDistortionCorrection(new Millimeter(100));
            Assert.Equal(3, grid.XCount);
            Assert.Equal(3, grid.YCount);
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    Assert.Equal(new BasicPoint(x * 100 + 2, y * 100 - 1), grid.FinalGrid[x, y].location);

            // With origin 0 and spacing 100, (150,250) falls in cell (1,2).
            grid.CorrectedOrigin = new BasicPoint(0, 0);
            grid.GridPixelSpacing = 100;
            int gx, gy;
            grid.GetDistortedGridLocation(150, 250, out gx, out gy);
            Assert.Equal((1, 2), (gx, gy));
            // A point outside the grid is clamped to the nearest cell, so (-50,900) gives (0,2).
            grid.GetDistortedGridLocation(-50, 900, out gx, out gy);
            Assert.Equal((0, 2), (gx, gy));

            // A single dot can't form a grid, leaving XCount at 0.
            var few = new Grid();
            few.AddPoint(new GridPoint(new BasicPoint(0, 0)));
            few.BuildDistortionCorrection(new Millimeter(100));
            Assert.Equal(0, few.XCount);
        }

        static Contour SquareContour(string name, double x, double y, double size)
        {
            var corners = new[] { new BasicPoint(x, y), new BasicPoint(x + size, y), new BasicPoint(x + size, y + size), new BasicPoint(x, y + size) };
            // The modulo joins the last corner back to the first, closing the square.
            return new Contour(name, Enumerable.Range(0, 4).Select(i => (IBasicGeometry)new BasicLine(corners[i], corners[(i + 1) % 4])));
        }

        [Fact]
        public void PicksAndTangents()
        {
            var picked = new List<Pick>();
            var list = new PickList { PickHandler = p => picked.Add(p) };
            Contour outline = SquareContour("outline", 0, 0, 10);
            IBasicGeometry edge = outline.Entities[0];
            // A vertical ray at (5,0) picks the bottom edge halfway along. The same pick again is
            // rejected and BadPick is never added, so the handler runs once.
            Assert.True(list.AddPick(edge, 0.5, outline, Ray(5, 0, 5, 0, 0, -1), 1));
            Assert.False(list.AddPick(edge, 0.5, outline, Ray(5, 0, 5, 0, 0, -1), 2));
            Assert.False(list.AddPick(Pick.BadPick));
            Assert.Single(picked);
            // The bottom edge runs from (0,0) to (10,0), so the tangent from its closest endpoint
            // is +x.
            Assert.Equal(new BasicVector(1, 0, 0), list.LastPick.MakeTransformedTangentVectorFromClosestEndpoint());
            // BadPick has no geometry, so its tangent is NaN.
            Assert.True(double.IsNaN(Pick.BadPick.MakeTransformedTangentVectorFromClosestEndpoint().x));

            // The pick alone marks the outline as selected, before AddContour is called.
            Assert.True(list.IsContourSelected(outline));
            list.AddContour(outline);
            Contour other = SquareContour("other", 20, 0, 5);
            list.AddContour(other);
            Assert.Equal(new[] { outline, other }, list.GetContours());
            // Removing outline leaves other as the only entry.
            list.RemoveContour(outline);
            Assert.Equal(1, list.Count);
            list.RejectLastPick();
            // After rejection, LastPick is no longer valid.
            Assert.False(list.LastPick.Valid);
        }

        [Fact]
        public void ContoursNestInAContainmentTree()
        {
            // big spans 0..10 and contains small at 2..5. apart at 20..25 is clear of it, and
            // crossing at 8..13 overlaps one corner.
            Contour big = SquareContour("big", 0, 0, 10), small = SquareContour("small", 2, 2, 3), apart = SquareContour("apart", 20, 0, 5), crossing = SquareContour("crossing", 8, 8, 5);
            Assert.True(big.Contains(small));
            Assert.False(small.Contains(big));
            Assert.False(big.Contains(crossing));
            Assert.True(big.Intersects(crossing));
            Assert.False(big.Intersects(apart));
            Assert.Equal(new BasicPoint(10, 10), big.Bounds.Max);

            // Added in mixed order, yet ToList yields apart, big, small. StripLevels(1) keeps only
            // small, the contour nested inside another.
            var tree = new GeometricContainerTree<Contour> { small, apart, big };
            Assert.Equal(3, tree.Count);
            Assert.Equal(new[] { apart, big, small }, tree.ToList());
            Assert.Equal(new[] { small }, tree.StripLevels(1).ToList());
            // Propagate returns two entries for this tree.
            Assert.Equal(2, tree.Propagate().Count);
            // After big is removed, ToList yields apart then small.
            Assert.True(tree.Remove(big));
            Assert.False(tree.Contains(big));
            Assert.Equal(new[] { apart, small }, tree.ToList());
        }
    }
}

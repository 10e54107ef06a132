using System.Collections.Generic;
using PririRen;
using GarviZo;
using GarviZo.Unit;


namespace ValbeRen {
/// <summary>
/// Static helpers that test or compute intersections between lines, arcs, triangles, planes, boxes
/// and polygons. Overloads without a tolerance argument keep the same parameters as their
/// tolerance-taking counterparts.
/// </summary>
public class Intersection
{
    /// <summary>
    /// Reports the number of crossings through numberInterX; interX1 and interX2 are out
    /// parameters, so they are assigned on every return.
    /// </summary>
    public static bool SphereLineIntersection(BasicInfiniteLine il, BasicPoint sphereCenter, double sphereRadius, out int numberInterX, out BasicPoint interX1, out BasicPoint interX2)
    {
        interX1 = interX2 = NoPoint;
        double a = il.ab.Dot(il.ab);
        BasicVector f = il.source - sphereCenter;
        double b = 2 * f.Dot(il.ab), c = f.Dot(f) - sphereRadius * sphereRadius;
        double disc = b * b - 4 * a * c;
        numberInterX = a == 0 || disc < 0 ? 0 : disc == 0 ? 1 : 2;
        if (numberInterX == 0)
            return false;
        double root = System.Math.Sqrt(disc);
        interX1 = il.source + ((-b - root) / (2 * a)) * il.ab;
        interX2 = il.source + ((-b + root) / (2 * a)) * il.ab;
        return true;
    }
    /// <summary>
    /// Both points are out parameters and are assigned on every return, whether the circles meet at
    /// one point or two.
    /// </summary>
    public static bool CircleCircleIntersection(IBasicArc cir1, IBasicArc cir2, out BasicPoint interX1, out BasicPoint interX2)
    {
        // Both circles lie in the plane of the first; tangent circles give the same point twice.
        interX1 = interX2 = NoPoint;
        BasicVector between = cir2.Center - cir1.Center;
        double d = between.Norm(), r1 = cir1.Radius, r2 = cir2.Radius;
        if (d <= GlobalArguments.Epsilon || d > r1 + r2 + GlobalArguments.Epsilon || d < System.Math.Abs(r1 - r2) - GlobalArguments.Epsilon)
            return false;
        double along = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
        double h = System.Math.Sqrt(System.Math.Max(0, r1 * r1 - along * along));
        BasicVector ex = (1 / d) * between;
        BasicVector n = cir1.Normal;
        n.Normalize();
        BasicVector ey = n.Cross(ex);
        BasicPoint foot = cir1.Center + along * ex;
        interX1 = foot + h * ey;
        interX2 = foot - h * ey;
        return true;
    }    
    public static bool Test(IBasicArc arc, IBasicLine line)
    {
        return Test(arc, line, GlobalArguments.Epsilon);
    }
    public static bool Test(IBasicArc arc, IBasicLine line, double tolerance)
    {
        return Get(arc, line, new List<BasicPoint>(), tolerance);
    }
    public static bool Test(IBasicArc a, BasicInfiniteLine il)
    {
        return Test(a, il, GlobalArguments.Epsilon);
    }
    public static bool Test(IBasicArc a, BasicInfiniteLine il, double tolerance)
    {
        TParameter t1, t2;
        return Get(a, il, out t1, out t2, tolerance);
    }
    public static bool Test(BasicTriangle t, BasicPoint p)
    {
        return Test(t, p, GlobalArguments.Epsilon);
    }
    public static bool Test(BasicTriangle t, BasicPoint p, double tolerance)
    {
        // Inside (edges included) in the triangle's plane, or within tolerance of an edge.
        if (t.IsDegenerate())
            return p.distanceToLine(t.l01()) <= tolerance || p.distanceToLine(t.l02()) <= tolerance || p.distanceToLine(t.l12()) <= tolerance;
        BasicVector n = t.Normal();
        if (System.Math.Abs((p - t.p0).Dot(n)) > tolerance)
            return false;
        if (p.distanceToLine(t.l01()) <= tolerance || p.distanceToLine(t.l02()) <= tolerance || p.distanceToLine(t.l12()) <= tolerance)
            return true;
        return n.Dot((t.p1 - t.p0).Cross(p - t.p0)) >= 0 && n.Dot((t.p2 - t.p1).Cross(p - t.p1)) >= 0 && n.Dot((t.p0 - t.p2).Cross(p - t.p2)) >= 0;
    }
    /// <summary>
    /// A single polygon is a list of vertices; the overload below takes several polygons as a list
    /// of such lists.
    /// </summary>
    public static bool Test(List<BasicPoint> pgon, BasicPoint point)
    {
        // Even-odd rule in XY; a point on an edge is inside.
        if (Near(pgon, point, GlobalArguments.Epsilon))
            return true;
        bool inside = false;
        for (int i = 0, j = pgon.Count - 1; i < pgon.Count; j = i++)
        {
            BasicPoint a = pgon[j], b = pgon[i];
            if ((b.Y > point.Y) != (a.Y > point.Y) && point.X < (a.X - b.X) * (point.Y - b.Y) / (a.Y - b.Y) + b.X)
                inside = !inside;
        }
        return inside;
    }
    public static bool Test(List<List<BasicPoint>> polygons, BasicPoint p)
    {
        // Inside an odd number of the outlines, so a hole inside an outline is outside; a point on
        // any edge is inside.
        bool inside = false;
        foreach (List<BasicPoint> pgon in polygons)
        {
            if (Near(pgon, p, GlobalArguments.Epsilon))
                return true;
            if (Test(pgon, p))
                inside = !inside;
        }
        return inside;
    }
    public static bool Test(List<BasicTriangle> triangles, BasicInfiniteLine il)
    {
        return Test(triangles, il, GlobalArguments.Epsilon);
    }
    public static bool Test(List<BasicTriangle> triangles, BasicInfiniteLine il, double tolerance)
    {
        BasicPoint hit;
        for (int i = 0; i < triangles.Count; i++)
        {
            BasicTriangle t = triangles[i];
            if (Get(ref t, il, out hit, tolerance))
                return true;
        }
        return false;
    }
    public static bool Test(List<BasicPoint> polygon, BasicInfiniteLine il)
    {
        return Test(polygon, il, GlobalArguments.Epsilon);
    }
    public static bool Test(List<BasicPoint> polygon, BasicInfiniteLine il, double tolerance)
    {
        return Test(new List<List<BasicPoint>> { polygon }, il, tolerance);
    }
    public static bool Test(List<List<BasicPoint>> polygons, BasicInfiniteLine il)
    {
        return Test(polygons, il, GlobalArguments.Epsilon);
    }
    public static bool Test(List<List<BasicPoint>> polygons, BasicInfiniteLine il, double tolerance)
    {
        // The line meets the plane of the outlines (parallel to XY, at the first point's Z)
        // inside them.
        if (polygons.Count == 0 || polygons[0].Count == 0 || System.Math.Abs(il.ab.z) <= GlobalArguments.Epsilon)
            return false;
        double t = (polygons[0][0].z - il.source.z) / il.ab.z;
        BasicPoint hit = il.source + t * il.ab;
        hit.z = polygons[0][0].z;
        return Test(polygons, hit) || polygons.Exists(pgon => Near(pgon, hit, tolerance));
    }
    /// <summary>
    /// Takes the interface types so that either argument can be any geometry, which lets callers
    /// skip checking the concrete type.
    /// </summary>
    public static bool TestGeneric(IBasicGeometry left, IBasicGeometry right, double tolerance)
    {
        return GetGeneric(left, right, new List<BasicPoint>(), tolerance);
    }
    /// <summary>
    /// Finds the parameter on the infinite line where its X coordinate equals x; GetY does the same
    /// for Y.
    /// </summary>
    public static bool GetX(BasicInfiniteLine il, double x, out TParameter t)
    {
        t = TParameter.NaN;
        if (System.Math.Abs(il.ab.x) <= GlobalArguments.Epsilon)
            return false;
        t = (x - il.source.x) / il.ab.x;
        return true;
    } 
    public static bool GetY(BasicInfiniteLine il, double y, out TParameter t)
    {
        t = TParameter.NaN;
        if (System.Math.Abs(il.ab.y) <= GlobalArguments.Epsilon)
            return false;
        t = (y - il.source.y) / il.ab.y;
        return true;
    }
    public static bool Get(BasicInfiniteLine il1, BasicInfiniteLine il2, out TParameter t1, out TParameter t2, double tolerance)
    {
        // Parameters of the closest points; the lines meet if those are within tolerance.
        // Parallel lines give NaN.
        t1 = t2 = TParameter.NaN;
        double s, u;
        if (!ClosestParameters(il1.source, il1.ab, il2.source, il2.ab, out s, out u))
            return false;
        t1 = s;
        t2 = u;
        return (il1.source + s * il1.ab).Distance(il2.source + u * il2.ab) <= tolerance;
    }
    /// <summary>
    /// Private helper shared by the overloads that collect line parameters into a caller-supplied
    /// list.
    /// </summary>
    private static void AddParameter(List<TParameter> t, TParameter parameter)
    {
        if (!t.Exists(existing => System.Math.Abs(existing - parameter) <= GlobalArguments.Epsilon))
            t.Add(parameter);
    }
    public static bool Get(BasicInfiniteLine il, IBasicLine l, out TParameter t, double tolerance)
    {
        // t is the parameter on il where it meets the segment.
        t = TParameter.NaN;
        double s, u;
        BasicVector along = l.EndPoint - l.StartPoint;
        if (!ClosestParameters(il.source, il.ab, l.StartPoint, along, out s, out u))
            return false;
        double slack = tolerance / System.Math.Max(along.Norm(), GlobalArguments.Epsilon);
        if (u < -slack || u > 1 + slack || (il.source + s * il.ab).Distance(l.StartPoint + u * along) > tolerance)
            return false;
        t = s;
        return true;
    }
    /// <summary>
    /// Results are appended to tList, which the caller creates and owns, so an arc can give several
    /// parameters.
    /// </summary>
    public static bool Get(BasicInfiniteLine il, IBasicArc a, List<TParameter> tList, double tolerance)
    {
        bool found = false;
        foreach (double t in LineArcParameters(il.source, il.ab, a, tolerance))
        {
            AddParameter(tList, t);
            found = true;
        }
        return found;
    }
    public static bool GetGeneric(BasicInfiniteLine il, IBasicGeometry g, List<TParameter> ilTList)
    {
        return GetGeneric(il, g, ilTList, GlobalArguments.Epsilon);
    }
    public static bool GetGeneric(BasicInfiniteLine il, IBasicGeometry g, List<TParameter> ilTList, double tolerance)
    {
        if (g is IBasicArc)
            return Get(il, (IBasicArc)g, ilTList, tolerance);
        if (g is IBasicLine)
        {
            TParameter t;
            if (!Get(il, (IBasicLine)g, out t, tolerance))
                return false;
            AddParameter(ilTList, t);
            return true;
        }
        if (g is BasicPoint)
        {
            BasicPoint p = (BasicPoint)g;
            double t = (p - il.source).Dot(il.ab) / il.ab.Dot(il.ab);
            if ((il.source + t * il.ab).Distance(p) > tolerance)
                return false;
            AddParameter(ilTList, t);
            return true;
        }
        return false;
    }
    public static bool Get(IBasicLine l1, IBasicLine l2, out TParameter t1, out TParameter t2)
    {
        return Get(l1, l2, out t1, out t2, GlobalArguments.Epsilon);
    }
    public static bool Get(IBasicLine l1, IBasicLine l2, out TParameter t1, out TParameter t2, double tolerance)
    {
        // The segments cross: t1 and t2 are the parameters of the crossing on each. Parallel
        // segments give NaN and false.
        t1 = t2 = TParameter.NaN;
        double s, u;
        BasicVector a = l1.EndPoint - l1.StartPoint, b = l2.EndPoint - l2.StartPoint;
        if (!ClosestParameters(l1.StartPoint, a, l2.StartPoint, b, out s, out u))
            return false;
        t1 = s;
        t2 = u;
        double slack1 = tolerance / System.Math.Max(a.Norm(), GlobalArguments.Epsilon), slack2 = tolerance / System.Math.Max(b.Norm(), GlobalArguments.Epsilon);
        return s >= -slack1 && s <= 1 + slack1 && u >= -slack2 && u <= 1 + slack2
            && (l1.StartPoint + s * a).Distance(l2.StartPoint + u * b) <= tolerance;
    }
    private static bool GetLineLineIntersections(IBasicLine line1, IBasicLine line2, List<BasicPoint> intersectList, double tolerance)
    {
        TParameter t1, t2;
        if (!Get(line1, line2, out t1, out t2, tolerance))
            return false;
        AddIntersection(intersectList, line1.ParametricPoint(t1));
        return true;
    }
    public static bool Get(IBasicArc a, BasicInfiniteLine il, out TParameter at1, out TParameter at2, double tolerance)
    {
        // at1 and at2 are the parameters on the arc of up to two meetings; a missing one is NaN.
        at1 = at2 = TParameter.NaN;
        List<double> hits = LineArcParameters(il.source, il.ab, a, tolerance);
        if (hits.Count == 0)
            return false;
        BasicPoint p = il.source + hits[0] * il.ab;
        at1 = a.GetParameter(ref p, true);
        if (hits.Count > 1)
        {
            p = il.source + hits[1] * il.ab;
            at2 = a.GetParameter(ref p, true);
        }
        return true;
    }
    /// <summary>
    /// Private helper shared by the overloads that collect intersection points into a
    /// caller-supplied list.
    /// </summary>
    private static void AddIntersection(List<BasicPoint> intersections, BasicPoint point)
    {
        if (!intersections.Exists(existing => existing.Distance(point) <= GlobalArguments.Epsilon))
            intersections.Add(point);
    }
    public static bool Get(IBasicArc arc, IBasicLine line, List<BasicPoint> intersections, double tolerance)
    {
        BasicVector along = line.EndPoint - line.StartPoint;
        double slack = tolerance / System.Math.Max(along.Norm(), GlobalArguments.Epsilon);
        bool found = false;
        foreach (double t in LineArcParameters(line.StartPoint, along, arc, tolerance))
        {
            if (t < -slack || t > 1 + slack)
                continue;
            AddIntersection(intersections, line.StartPoint + t * along);
            found = true;
        }
        return found;
    }
    public static bool Get(IBasicArc a1, IBasicArc a2, List<BasicPoint> intersections)
    {
        return Get(a1, a2, intersections, GlobalArguments.Epsilon);
    }
    public static bool Get(IBasicArc a1, IBasicArc a2, List<BasicPoint> intersections, double tolerance)
    {
        BasicPoint p1, p2;
        if (!CircleCircleIntersection(a1, a2, out p1, out p2))
            return false;
        bool found = false;
        foreach (BasicPoint p in new[] { p1, p2 })
        {
            if (a1.PointInSweep(p) && a2.PointInSweep(p))
            {
                AddIntersection(intersections, p);
                found = true;
            }
        }
        return found;
    }
    /// <summary>
    /// The triangle is passed by ref, so the caller must supply an assignable variable, not a
    /// property or a temporary value.
    /// </summary>
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection)
    {
        return Get(ref t, il, out intersection, GlobalArguments.Epsilon);
    }
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection, double tolerance)
    {
        TParameter u, v;
        return Get(ref t, il, out intersection, out u, out v, tolerance);
    }
    /// <summary>
    /// u and v are out parameters returned together with the intersection point.
    /// </summary>
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection, out TParameter u, out TParameter v)
    {
        return Get(ref t, il, out intersection, out u, out v, GlobalArguments.Epsilon);
    }
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection, out TParameter u, out TParameter v, double tolerance)
    {
        // Where the line meets the triangle's plane, with u and v the barycentric weights of p1
        // and p2; inside when u, v and 1 - u - v are all at least -tolerance.
        intersection = NoPoint;
        u = v = TParameter.NaN;
        BasicVector e1 = t.p1 - t.p0, e2 = t.p2 - t.p0;
        BasicVector h = il.ab.Cross(e2);
        double det = e1.Dot(h);
        if (System.Math.Abs(det) <= GlobalArguments.Epsilon)
            return false;
        BasicVector s = il.source - t.p0;
        BasicVector q = s.Cross(e1);
        u = s.Dot(h) / det;
        v = il.ab.Dot(q) / det;
        intersection = il.source + (e2.Dot(q) / det) * il.ab;
        return u >= -tolerance && v >= -tolerance && u + v <= 1 + tolerance;
    }
    public static bool Get(BasicTriangle t, BasicInfiniteLine il)
    {
        BasicPoint hit;
        return Get(ref t, il, out hit);
    }
    /// <summary>
    /// In this overload the tolerance is typed as TParameter rather than double.
    /// </summary>
    public static bool Get(BasicTriangle t, BasicInfiniteLine il, TParameter tolerance)
    {
        BasicPoint hit;
        return Get(ref t, il, out hit, tolerance);
    }
    /// <summary>
    /// Box hits are appended to tList as parameters along l.
    /// </summary>
    public static bool Get(BoundingBox b, IBasicLine l, List<TParameter> tList)
    {
        // Clips the segment against the box's slabs; the entry and exit inside the segment are
        // added.
        if (b.Empty())
            return false;
        BasicPoint s = l.StartPoint, min = b.Min, max = b.Max;
        BasicVector d = l.EndPoint - s;
        double enter = 0, exit = 1;
        double[] from = { s.x, s.y, s.z }, dir = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
        for (int i = 0; i < 3; i++)
        {
            if (System.Math.Abs(dir[i]) <= GlobalArguments.Epsilon)
            {
                if (from[i] < lo[i] || from[i] > hi[i])
                    return false;
                continue;
            }
            double ta = (lo[i] - from[i]) / dir[i], tb = (hi[i] - from[i]) / dir[i];
            enter = System.Math.Max(enter, System.Math.Min(ta, tb));
            exit = System.Math.Min(exit, System.Math.Max(ta, tb));
        }
        if (enter > exit)
            return false;
        if (enter > 0)
            AddParameter(tList, enter);
        if (exit < 1)
            AddParameter(tList, exit);
        return true;
    }
    /// <summary>
    /// The plane is passed by ref, as with the triangle overloads above.
    /// </summary>
    public static bool Get(ref BasicPlane p, IBasicLine l, out TParameter t)
    {
        return Get(ref p, l, out t, GlobalArguments.Epsilon);
    }
    public static bool Get(ref BasicPlane p, IBasicLine l, out TParameter t, double tolerance)
    {
        BasicVector along = l.EndPoint - l.StartPoint;
        if (!PlaneParameter(p.origin, p.normal, l.StartPoint, along, out t))
            return false;
        double slack = tolerance / System.Math.Max(along.Norm(), GlobalArguments.Epsilon);
        return t >= -slack && t <= 1 + slack;
    }
    public static bool Get(ref BasicPlane p, BasicInfiniteLine il, out TParameter t)
    {
        return PlaneParameter(p.origin, p.normal, il.source, il.ab, out t);
    }
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out BasicPoint intersection)
    {
        return Get(p, l, out intersection, GlobalArguments.Epsilon);
    }
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out BasicPoint intersection, double tolerance)
    {
        TParameter t;
        bool hit = Get(p, l, out t, tolerance);
        intersection = t.IsNaN ? NoPoint : l.ParametricPoint(t);
        return hit;
    }
    public static bool Get(BasicImplicitPlane p, BasicInfiniteLine il, out BasicPoint intersection)
    {
        TParameter t;
        bool hit = Get(p, il, out t);
        intersection = hit ? il.source + (double)t * il.ab : NoPoint;
        return hit;
    }
    /// <summary>
    /// Same inputs as the point-returning overload above, but gives back the line parameter of the
    /// hit instead of the point.
    /// </summary>
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out TParameter intersection)
    {
        return Get(p, l, out intersection, GlobalArguments.Epsilon);
    }
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out TParameter intersection, double tolerance)
    {
        BasicPlane plane = ToPlane(p);
        return Get(ref plane, l, out intersection, tolerance);
    }
    public static bool Get(BasicImplicitPlane p, BasicInfiniteLine il, out TParameter intersection)
    {
        BasicPlane plane = ToPlane(p);
        return Get(ref plane, il, out intersection);
    }
    public static bool GetGeneric(IBasicGeometry left, IBasicGeometry right, List<BasicPoint> intersectList)
    {
        return GetGeneric(left, right, intersectList, GlobalArguments.Epsilon);
    }
    public static bool GetGeneric(IBasicGeometry left, IBasicGeometry right, List<BasicPoint> intersectList, double tolerance)
    {
        // Lines and arcs in any pairing; other geometry gives false.
        if (left is IBasicArc && right is IBasicArc)
            return Get((IBasicArc)left, (IBasicArc)right, intersectList, tolerance);
        if (left is IBasicArc && right is IBasicLine)
            return Get((IBasicArc)left, (IBasicLine)right, intersectList, tolerance);
        if (left is IBasicLine && right is IBasicArc)
            return Get((IBasicArc)right, (IBasicLine)left, intersectList, tolerance);
        if (left is IBasicLine && right is IBasicLine)
            return GetLineLineIntersections((IBasicLine)left, (IBasicLine)right, intersectList, tolerance);
        return false;
    }
    /// <summary>
    /// The value out arguments get when there is no point.
    /// </summary>
    static readonly BasicPoint NoPoint = new BasicPoint(double.NaN, double.NaN, double.NaN);

    static bool Near(List<BasicPoint> pgon, BasicPoint p, double tolerance)
    {
        for (int i = 0, j = pgon.Count - 1; i < pgon.Count; j = i++)
            if (p.distanceToLine(new BasicLine(pgon[j], pgon[i])) <= tolerance)
                return true;
        return false;
    }

    /// <summary>
    /// Parameters of the closest points of the lines p + s*a and q + u*b; false when parallel.
    /// </summary>
    static bool ClosestParameters(BasicPoint p, BasicVector a, BasicPoint q, BasicVector b, out double s, out double u)
    {
        s = u = double.NaN;
        BasicVector w = p - q;
        double aa = a.Dot(a), ab = a.Dot(b), bb = b.Dot(b), aw = a.Dot(w), bw = b.Dot(w);
        double denom = aa * bb - ab * ab;
        if (denom <= GlobalArguments.Epsilon * aa * bb || aa == 0 || bb == 0)
            return false;
        s = (ab * bw - bb * aw) / denom;
        u = (aa * bw - ab * aw) / denom;
        return true;
    }

    /// <summary>
    /// Parameter where p + t*d meets the plane through origin with the normal; false when parallel.
    /// </summary>
    static bool PlaneParameter(BasicPoint origin, BasicVector normal, BasicPoint p, BasicVector d, out TParameter t)
    {
        t = TParameter.NaN;
        double along = normal.Dot(d);
        if (System.Math.Abs(along) <= GlobalArguments.Epsilon)
            return false;
        t = normal.Dot(origin - p) / along;
        return true;
    }

    static BasicPlane ToPlane(BasicImplicitPlane p)
    {
        BasicVector n = new BasicVector(p.a, p.b, p.c);
        return new BasicPlane(new BasicPoint(0, 0, 0) + (-p.d / n.Dot(n)) * n, n);
    }

    /// <summary>
    /// Parameters t where the line p + t*d meets the arc: in the arc's plane it cuts the circle,
    /// across the plane it must pierce it on the circle; hits outside the sweep are dropped.
    /// </summary>
    static List<double> LineArcParameters(BasicPoint p, BasicVector d, IBasicArc arc, double tolerance)
    {
        List<double> result = new List<double>();
        BasicVector n = arc.Normal;
        n.Normalize();
        BasicPoint c = arc.Center;
        double r = arc.Radius;
        double across = n.Dot(d);
        List<double> candidates = new List<double>();
        if (System.Math.Abs(across) > GlobalArguments.Epsilon * System.Math.Max(1, d.Norm()))
            candidates.Add(n.Dot(c - p) / across);
        else if (System.Math.Abs(n.Dot(p - c)) <= tolerance)
        {
            BasicVector f = p - c;
            double a = d.Dot(d), b = 2 * f.Dot(d), cc = f.Dot(f) - r * r;
            double disc = b * b - 4 * a * cc;
            double grace = 4 * a * (2 * r * tolerance + tolerance * tolerance);
            if (disc >= -grace)
            {
                double root = System.Math.Sqrt(System.Math.Max(0, disc));
                candidates.Add((-b - root) / (2 * a));
                if (root > 0)
                    candidates.Add((-b + root) / (2 * a));
            }
        }
        foreach (double t in candidates)
        {
            BasicPoint hit = p + t * d;
            if (System.Math.Abs(hit.Distance(c) - r) <= tolerance && arc.PointInSweep(hit))
                result.Add(t);
        }
        return result;
    }
}
}

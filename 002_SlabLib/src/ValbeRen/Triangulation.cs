using System.Collections.Generic;
using System.Linq;
using PririRen;
using GarviZo;
namespace ValbeRen
{
///<summary>This class is used to triangulate a surface made up of polygon contours</summary>
public class Triangulation
{
    /// <summary>
    /// A private constructor prevents instances; use the static Get.
    /// </summary>
    private Triangulation() {}

    /// <summary>
    /// Each inner list is one contour outline, and all of them together make up one surface.
    /// </summary>
    public static List<BasicTriangle> Get(List<List<BasicPoint>> contours)
    {
        // Works in XY. A contour inside an odd number of others is a hole of the smallest
        // contour around it; each outline with its holes is joined into one polygon by bridges,
        // and that polygon is cut into counterclockwise triangles by removing ears.
        List<List<BasicPoint>> rings = contours.ConvertAll(Open).FindAll(r => r.Count >= 3 && System.Math.Abs(Area(r)) > GlobalArguments.Epsilon);
        List<BasicTriangle> result = new List<BasicTriangle>();
        int[] depth = new int[rings.Count], parent = new int[rings.Count];
        for (int k = 0; k < rings.Count; k++)
        {
            depth[k] = Depth(rings, k);
            parent[k] = Parent(rings, k);
        }
        for (int i = 0; i < rings.Count; i++)
        {
            if (depth[i] % 2 == 1)
                continue;
            List<List<BasicPoint>> holes = new List<List<BasicPoint>>();
            for (int j = 0; j < rings.Count; j++)
                if (depth[j] == depth[i] + 1 && parent[j] == i)
                    holes.Add(Oriented(rings[j], false));
            ClipEars(Bridge(Oriented(rings[i], true), holes), result);
        }
        return result;
    }

    static List<BasicPoint> Open(List<BasicPoint> contour)
    {
        List<BasicPoint> ring = new List<BasicPoint>(contour);
        while (ring.Count > 1 && ring[0].Distance(ring[ring.Count - 1]) <= GlobalArguments.Epsilon)
            ring.RemoveAt(ring.Count - 1);
        return ring;
    }

    static double Area(List<BasicPoint> ring)
    {
        double sum = 0;
        for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            sum += (ring[j].X * ring[i].Y) - (ring[i].X * ring[j].Y);
        return sum / 2;
    }

    static List<BasicPoint> Oriented(List<BasicPoint> ring, bool counterclockwise)
    {
        List<BasicPoint> result = new List<BasicPoint>(ring);
        if ((Area(result) > 0) != counterclockwise)
            result.Reverse();
        return result;
    }

    static bool Inside(List<BasicPoint> ring, BasicPoint p)
    {
        return Intersection.Test(ring, p);
    }

    static int Depth(List<List<BasicPoint>> rings, int index)
    {
        int depth = 0;
        for (int i = 0; i < rings.Count; i++)
            if (i != index && Inside(rings[i], rings[index][0]))
                depth++;
        return depth;
    }

    /// <summary>
    /// The smallest other ring that holds the ring at index.
    /// </summary>
    static int Parent(List<List<BasicPoint>> rings, int index)
    {
        int parent = -1;
        for (int i = 0; i < rings.Count; i++)
            if (i != index && Inside(rings[i], rings[index][0]) && (parent < 0 || System.Math.Abs(Area(rings[i])) < System.Math.Abs(Area(rings[parent]))))
                parent = i;
        return parent;
    }

    /// <summary>
    /// Joins each hole to the outline by a pair of edges from the hole's rightmost point to the
    /// nearest outline point that sees it, rightmost holes first.
    /// </summary>
    static List<BasicPoint> Bridge(List<BasicPoint> outline, List<List<BasicPoint>> holes)
    {
        List<BasicPoint> polygon = new List<BasicPoint>(outline);
        holes.Sort((a, b) => a.Max(p => p.X).CompareTo(b.Max(p => p.X)));
        for (int h = holes.Count - 1; h >= 0; h--)
        {
            List<BasicPoint> hole = holes[h];
            int m = hole.IndexOf(hole.OrderByDescending(p => p.X).First());
            BasicPoint from = hole[m];
            int best = -1;
            for (int i = 0; i < polygon.Count; i++)
            {
                if (best >= 0 && polygon[i].Distance(from) >= polygon[best].Distance(from))
                    continue;
                if (Visible(from, polygon[i], polygon, holes))
                    best = i;
            }
            List<BasicPoint> joined = polygon.GetRange(0, best + 1);
            for (int k = 0; k <= hole.Count; k++)
                joined.Add(hole[(m + k) % hole.Count]);
            joined.AddRange(polygon.GetRange(best, polygon.Count - best));
            polygon = joined;
            holes.RemoveAt(h);
        }
        return polygon;
    }

    static bool Visible(BasicPoint a, BasicPoint b, List<BasicPoint> polygon, List<List<BasicPoint>> holes)
    {
        List<List<BasicPoint>> rings = new List<List<BasicPoint>>(holes) { polygon };
        foreach (List<BasicPoint> ring in rings)
        {
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                BasicPoint c = ring[j], d = ring[i];
                if (c == a || c == b || d == a || d == b)
                    continue;
                if (Cross(a, b, c) * Cross(a, b, d) < 0 && Cross(c, d, a) * Cross(c, d, b) < 0)
                    return false;
            }
        }
        BasicPoint middle = new BasicPoint((a.X + b.X) / 2, (a.Y + b.Y) / 2);
        return Inside(polygon, middle) && !holes.Exists(hole => Inside(hole, middle));
    }

    static double Cross(BasicPoint o, BasicPoint a, BasicPoint b)
    {
        return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
    }

    static void ClipEars(List<BasicPoint> polygon, List<BasicTriangle> result)
    {
        List<BasicPoint> ring = new List<BasicPoint>(polygon);
        int guard = ring.Count * ring.Count;
        for (int i = 0; ring.Count > 3 && guard-- > 0; )
        {
            int prev = (i + ring.Count - 1) % ring.Count, next = (i + 1) % ring.Count;
            if (IsEar(ring, prev, i, next))
            {
                result.Add(new BasicTriangle(ring[prev], ring[i], ring[next]));
                ring.RemoveAt(i);
                i %= ring.Count;
            }
            else
                i = next;
        }
        if (ring.Count == 3 && Cross(ring[0], ring[1], ring[2]) > GlobalArguments.Epsilon)
            result.Add(new BasicTriangle(ring[0], ring[1], ring[2]));
    }

    static bool IsEar(List<BasicPoint> ring, int prev, int i, int next)
    {
        BasicPoint a = ring[prev], b = ring[i], c = ring[next];
        if (Cross(a, b, c) <= GlobalArguments.Epsilon)
            return false;
        for (int k = 0; k < ring.Count; k++)
        {
            BasicPoint p = ring[k];
            if (p == a || p == b || p == c)
                continue;
            if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                return false;
        }
        return true;
    }
}
}

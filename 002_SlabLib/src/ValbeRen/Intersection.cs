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
    public static bool SphereLineIntersection(BasicInfiniteLine il, BasicPoint sphereCenter, double sphereRadius, out int numberInterX, out BasicPoint interX1, out BasicPoint interX2){return true;}
    /// <summary>
    /// Both points are out parameters and are assigned on every return, whether the circles meet at
    /// one point or two.
    /// </summary>
    public static bool CircleCircleIntersection(IBasicArc cir1, IBasicArc cir2, out BasicPoint interX1, out BasicPoint interX2){return true;}    
    public static bool Test(IBasicArc arc, IBasicLine line){return true;}
    public static bool Test(IBasicArc arc, IBasicLine line, double tolerance){return true;}
    public static bool Test(IBasicArc a, BasicInfiniteLine il){return true;}
    public static bool Test(IBasicArc a, BasicInfiniteLine il, double tolerance){return true;}
    public static bool Test(BasicTriangle t, BasicPoint p){return true;}
    public static bool Test(BasicTriangle t, BasicPoint p, double tolerance){return true;}
    /// <summary>
    /// A single polygon is a list of vertices; the overload below takes several polygons as a list
    /// of such lists.
    /// </summary>
    public static bool Test(List<BasicPoint> pgon, BasicPoint point){return true;}
    public static bool Test(List<List<BasicPoint>> polygons, BasicPoint p){return true;}
    public static bool Test(List<BasicTriangle> triangles, BasicInfiniteLine il){return true;}
    public static bool Test(List<BasicTriangle> triangles, BasicInfiniteLine il, double tolerance){return true;}
    public static bool Test(List<BasicPoint> polygon, BasicInfiniteLine il){return true;}
    public static bool Test(List<BasicPoint> polygon, BasicInfiniteLine il, double tolerance){return true;}
    public static bool Test(List<List<BasicPoint>> polygons, BasicInfiniteLine il){return true;}
    public static bool Test(List<List<BasicPoint>> polygons, BasicInfiniteLine il, double tolerance){return true;}
    /// <summary>
    /// Takes the interface types so that either argument can be any geometry, which lets callers
    /// skip checking the concrete type.
    /// </summary>
    public static bool TestGeneric(IBasicGeometry left, IBasicGeometry right, double tolerance){return true;}
    /// <summary>
    /// Finds the parameter on the infinite line where its X coordinate equals x; GetY does the same
    /// for Y.
    /// </summary>
    public static bool GetX(BasicInfiniteLine il, double x, out TParameter t){return true;} 
    public static bool GetY(BasicInfiniteLine il, double y, out TParameter t){return true;}
    public static bool Get(BasicInfiniteLine il1, BasicInfiniteLine il2, out TParameter t1, out TParameter t2, double tolerance){return true;}
    /// <summary>
    /// Private helper shared by the overloads that collect line parameters into a caller-supplied
    /// list.
    /// </summary>
    private static void AddParameter(List<TParameter> t, TParameter parameter){}
    public static bool Get(BasicInfiniteLine il, IBasicLine l, out TParameter t, double tolerance){return true;}
    /// <summary>
    /// Results are appended to tList, which the caller creates and owns, so an arc can give several
    /// parameters.
    /// </summary>
    public static bool Get(BasicInfiniteLine il, IBasicArc a, List<TParameter> tList, double tolerance){return true;}
    public static bool GetGeneric(BasicInfiniteLine il, IBasicGeometry g, List<TParameter> ilTList){return true;}
    public static bool GetGeneric(BasicInfiniteLine il, IBasicGeometry g, List<TParameter> ilTList, double tolerance){return true;}
    public static bool Get(IBasicLine l1, IBasicLine l2, out TParameter t1, out TParameter t2){return true;}
    public static bool Get(IBasicLine l1, IBasicLine l2, out TParameter t1, out TParameter t2, double tolerance){return true;}
    private static bool GetLineLineIntersections(IBasicLine line1, IBasicLine line2, List<BasicPoint> intersectList, double tolerance){return true;}
    public static bool Get(IBasicArc a, BasicInfiniteLine il, out TParameter at1, out TParameter at2, double tolerance){return true;}
    /// <summary>
    /// Private helper shared by the overloads that collect intersection points into a
    /// caller-supplied list.
    /// </summary>
    private static void AddIntersection(List<BasicPoint> intersections, BasicPoint point){}
    public static bool Get(IBasicArc arc, IBasicLine line, List<BasicPoint> intersections, double tolerance){return true;}
    public static bool Get(IBasicArc a1, IBasicArc a2, List<BasicPoint> intersections){return true;}
    public static bool Get(IBasicArc a1, IBasicArc a2, List<BasicPoint> intersections, double tolerance){return true;}
    /// <summary>
    /// The triangle is passed by ref, so the caller must supply an assignable variable, not a
    /// property or a temporary value.
    /// </summary>
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection){return true;}
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection, double tolerance){return true;}
    /// <summary>
    /// u and v are out parameters returned together with the intersection point.
    /// </summary>
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection, out TParameter u, out TParameter v){return true;}
    public static bool Get(ref BasicTriangle t, BasicInfiniteLine il, out BasicPoint intersection, out TParameter u, out TParameter v, double tolerance){return true;}
    public static bool Get(BasicTriangle t, BasicInfiniteLine il){return true;}
    /// <summary>
    /// In this overload the tolerance is typed as TParameter rather than double.
    /// </summary>
    public static bool Get(BasicTriangle t, BasicInfiniteLine il, TParameter tolerance){return true;}
    /// <summary>
    /// Box hits are appended to tList as parameters along l.
    /// </summary>
    public static bool Get(BoundingBox b, IBasicLine l, List<TParameter> tList){return true;}
    /// <summary>
    /// The plane is passed by ref, as with the triangle overloads above.
    /// </summary>
    public static bool Get(ref BasicPlane p, IBasicLine l, out TParameter t){return true;}
    public static bool Get(ref BasicPlane p, IBasicLine l, out TParameter t, double tolerance){return true;}
    public static bool Get(ref BasicPlane p, BasicInfiniteLine il, out TParameter t){return true;}
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out BasicPoint intersection){return true;}
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out BasicPoint intersection, double tolerance){return true;}
    public static bool Get(BasicImplicitPlane p, BasicInfiniteLine il, out BasicPoint intersection){return true;}
    /// <summary>
    /// Same inputs as the point-returning overload above, but gives back the line parameter of the
    /// hit instead of the point.
    /// </summary>
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out TParameter intersection){return true;}
    public static bool Get(BasicImplicitPlane p, IBasicLine l, out TParameter intersection, double tolerance){return true;}
    public static bool Get(BasicImplicitPlane p, BasicInfiniteLine il, out TParameter intersection){return true;}
    public static bool GetGeneric(IBasicGeometry left, IBasicGeometry right, List<BasicPoint> intersectList){return true;}
    public static bool GetGeneric(IBasicGeometry left, IBasicGeometry right, List<BasicPoint> intersectList, double tolerance){return true;}
}
}

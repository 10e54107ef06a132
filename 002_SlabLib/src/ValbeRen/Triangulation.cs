using System.Collections.Generic;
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
        return null;
    }
}
}

/*
 * Holds a box's center point, its major and minor axis vectors and an extent vector in private
 * fields, readable only through four getters.
 */
using GarviZo;

namespace NWD
{
    public class MinimumAreaBox
    {
        BasicPoint center; 
        BasicVector majorAxis;
        BasicVector minorAxis;
        BasicVector extent;

        public BasicPoint GetCenter()
        {
            return center;
        }

        public BasicVector GetMajorAxis()
        {
            return majorAxis;
        }

        public BasicVector GetMinorAxis()
        {
            return minorAxis;
        }

        public BasicVector GetExtent()
        {
            return extent;
        }
    }
}

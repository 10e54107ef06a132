using System.Collections.Generic;
using GarviZo;
using PririRen;
using Unit = GarviZo.Unit;

namespace TelriVel
{
    /// <summary>
    /// Keeps the relaxed and filtered point lists of one contour. Both start as null, so callers
    /// reading them must allow for null.
    /// </summary>
    public class LineFilter
    {
        private List<BasicPoint> relaxed = null;

        private List<BasicPoint> filtered = null;

        private double tolerance = 0d;

        private Unit.TParameter relax;

        public List<BasicPoint> Filtered
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// fitTolerance and relaxSteps are passed as plain numbers, while relaxAmount is a
        /// Unit.TParameter, a curve parameter.
        /// </summary>
        public LineFilter(List<BasicPoint> contour, double fitTolerance, int relaxSteps, Unit.TParameter relaxAmount)
        {
        }

        private  List<BasicPoint> fitPath(List<BasicPoint> relaxedStart)
        {
            return null;
        }

        private void swap(ref int a, int b)
        {
        }

        private bool Bcut(ref BasicLine a, int i, int e)
        {
            return true;
        }
    }
}

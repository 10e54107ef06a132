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
                return filtered;
            }
        }

        /// <summary>
        /// fitTolerance and relaxSteps are passed as plain numbers, while relaxAmount is a
        /// Unit.TParameter, a curve parameter.
        /// </summary>
        public LineFilter(List<BasicPoint> contour, double fitTolerance, int relaxSteps, Unit.TParameter relaxAmount)
        {
            if (contour == null)
                return;
            tolerance = fitTolerance;
            relax = relaxAmount;
            // Relaxing moves each point the relax fraction of the way to the midpoint of its
            // neighbours; the ends stay, and a closed contour (last point on the first) wraps.
            relaxed = new List<BasicPoint>(contour);
            bool closed = relaxed.Count > 3 && relaxed[0] == relaxed[relaxed.Count - 1];
            int count = closed ? relaxed.Count - 1 : relaxed.Count;
            for (int step = 0; step < relaxSteps && count > 2; step++)
            {
                List<BasicPoint> previous = new List<BasicPoint>(relaxed);
                for (int i = closed ? 0 : 1; i < (closed ? count : count - 1); i++)
                {
                    BasicPoint before = previous[(i + count - 1) % count], after = previous[(i + 1) % count];
                    BasicPoint middle = (before + after) / 2.0;
                    relaxed[i] = previous[i] + (double)relax * (middle - previous[i]);
                }
                if (closed)
                    relaxed[count] = relaxed[0];
            }
            filtered = fitPath(relaxed);
        }

        private  List<BasicPoint> fitPath(List<BasicPoint> relaxedStart)
        {
            // Each kept point is the farthest along the path that the line from the previous kept
            // point reaches with every point between within the tolerance.
            List<BasicPoint> result = new List<BasicPoint>();
            if (relaxedStart.Count == 0)
                return result;
            result.Add(relaxedStart[0]);
            int start = 0;
            while (start < relaxedStart.Count - 1)
            {
                int end = start + 1;
                while (end + 1 < relaxedStart.Count)
                {
                    BasicLine next = new BasicLine(relaxedStart[start], relaxedStart[end + 1]);
                    if (MustCut(ref next, start, end + 1))
                        break;
                    end++;
                }
                result.Add(relaxedStart[end]);
                MoveTo(ref start, end);
            }
            return result;
        }

        /// <summary>
        /// Moves position on to target.
        /// </summary>
        private void MoveTo(ref int position, int target)
        {
            position = target;
        }

        /// <summary>
        /// True if a point of the relaxed path strictly between from and to is farther than the
        /// tolerance from the segment, so the path must be cut there.
        /// </summary>
        private bool MustCut(ref BasicLine segment, int from, int to)
        {
            for (int k = from + 1; k < to; k++)
            {
                if (relaxed[k].distanceToLine(segment) > tolerance)
                    return true;
            }
            return false;
        }
    }
}

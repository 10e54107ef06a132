using System;
using System.Collections.Generic;
using System.Linq;
using GarviZo;
using PririRen;
using PririRen.Internal;
using PelleVio;

namespace PririRen
{
    public class BasicTesselation
    {
        /// <summary>
        /// the tolerance for the tesselation
        /// </summary>
        public double tolerance;
        /// <summary>
        /// available points
        /// </summary>
        public List<BasicPoint> points;
        /// <summary>
        /// points to be rendered (refrences points list)
        /// </summary>
        public List<BasicPoint> lineStrip;
        /// <summary>
        /// list of lines in the tesselation (if not using strip)
        /// </summary>
        public List<BasicLine> lines;
        /// <summary>
        /// indicates if the strip list should be aopied.  This can be used to "toggle" 
        /// betweene lines and line strips
        /// </summary>
        private bool useStrip;


         
        /// <summary>
        /// returns the points to render, from the strip or from the lines
        /// </summary>
        public List<BasicPoint> GetCompletePointList()
        {
            // In strip mode the live list is returned, so callers that change it change the store.
            if (useStrip) return lineStrip;
            List<BasicPoint> ret = new List<BasicPoint>();
            foreach (BasicLine l in lines)
            {
                ret.Add(l.StartPoint);
                ret.Add(l.EndPoint);
            }
            return ret;
        }

        public BasicTesselation(double tolerance)
        {
            this.tolerance = tolerance;
            points = new List<BasicPoint>();
            lines = new List<BasicLine>();
            lineStrip = new List<BasicPoint>();
        }
        /// <summary>
        /// Returns true if the point is within tolerance of the last added point
        /// </summary>
        private bool Match(ref BasicPoint point, double tolerance)
        {
            // Throws if no points have been added yet.
            return point.Distance(points[points.Count - 1]) < tolerance;
        }
        /* Postconditions: The point has been added to the line strip,
            and the points list if a similar point does not exist in the list, within
            tolerance.*/
        public bool AddToStrip(ref BasicPoint p, double tolerance)
        {
            bool alreadyAdded = false;
            //check for duplicates
            foreach (BasicPoint bp in points)
            {
                // The first stored point within tolerance is reused, so nearby points snap to one
                // shared value. This is a linear scan over all points.
                if (bp.Distance(p) < tolerance)
                {
                    alreadyAdded = true;
                    lineStrip.Add(bp);
                    break;
                }
            }
            if (!alreadyAdded)
            {
                lineStrip.Add(p);
                points.Add(p);
            }
            // Always returns true, so the second call in AddLine always runs.
            return true;
        }
        /*Postconditions: the line strip has been closed around the starting index*/
        public void CloseStrip()
        {
            // Closing appends the first point again. It runs each time UseStrip turns on, so
            // toggling repeatedly adds duplicates.
            if (lineStrip.Count > 1)
                lineStrip.Add(lineStrip[0]);
        }

        public bool AddLine(ref BasicLine l)
        {
            lines.Add(l);
            return AddToStrip(ref l.start, tolerance) && AddToStrip(ref l.end, tolerance);
        }

        public void Clear()
        {
            points.Clear();
            lineStrip.Clear();
            lines.Clear();
        }
        public bool UseStrip
        {
            get { return useStrip; }
            set
            {
                if (value != useStrip)
                {
                    if (value)
                        CloseStrip();
                    useStrip = value;
                }
            }
        }

    }

    /// <summary>
    /// A simple triangle of three points
    /// </summary>
    public struct BasicTriangle
    {
        public BasicPoint p0;
        public BasicPoint p1;
        public BasicPoint p2;

        public BasicTriangle(BasicPoint bp0, BasicPoint bp1, BasicPoint bp2)
        {
            p0 = bp0;
            p1 = bp1;
            p2 = bp2;
        }

        public BasicTriangle(BasicTriangle t)
        {
            p0 = t.p0;
            p1 = t.p1;
            p2 = t.p2;
        }

        public BasicLine l01()
        {
            return new BasicLine(p0, p1);
        }

        public BasicLine l02()
        {
            return new BasicLine(p0, p2);
        }

        public BasicLine l12()
        {
            return new BasicLine(p1, p2);
        }

        public BasicPoint Centroid()
        {
            return new BasicPoint((p0.X + p1.X + p2.X) / 3.0,
                (p0.Y + p1.Y + p2.Y) / 3.0,
                (p0.Z + p1.Z + p2.Z) / 3.0);
        }

        public bool IsDegenerate()
        {
            // Compares area, not edge length, against Epsilon.
            return Area() <= GlobalArguments.Epsilon;
        }

        public double Area()
        {
            BasicVector cross = (p1 - p0).Cross(p2 - p0);
            return 0.5 * cross.Norm();
        }

        /// <summary>
        /// Swapping p1 and p2 flips the winding, so Normal points the other way.
        /// </summary>
        public void Reverse()
        {
            BasicPoint tmp = p1;
            p1 = p2;
            p2 = tmp;
        }

        public BasicVector Normal()
        {
            BasicVector normal = (p1 - p0).Cross(p2 - p0);
            // A degenerate triangle gives a zero cross product before normalising.
            normal.Normalize();
            return normal;
        }

        public void Transform(ref BasicMatrix m)
        {
            p0.Transform(ref m);
            p1.Transform(ref m);
            p2.Transform(ref m);
        }

        public bool Valid
        {
            get
            {
                return (p0.Valid && p1.Valid && p2.Valid);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", p0, p1, p2);
        }
    }
}

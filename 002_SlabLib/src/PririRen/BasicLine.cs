/*
 * Represents a 3D segment by two public end points and derives the rest from the parametric form
 * start + t·(end − start). Projection, distance, length changes and splitting all go through
 * GetParameter and ParametricPoint. Splitting turns a list of points into parameters on the
 * remaining piece and cuts one parameter at a time through Break. Binary capture writes the end
 * point first, with only X and Y, and reading undoes that order with Reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviZo;
using GarviZo.Unit;
using PelleVio;
using System.IO;
using System.Xml.Serialization;

namespace PririRen
{
	/// <summary>
	/// A simple 3D Line
	/// </summary>
	public struct BasicLine : IBasicLine, IBasicGeometry, ITestCaptureSupport
	{
		#region Variables
  		public BasicPoint start;                                //Coords for start of line
		public BasicPoint end;                                  // Cartesian coordinates for end of line
		#endregion

        /// <summary>
        /// which point(s) of the line are moved when its length changes
        /// </summary>
        public enum PtToMove
        {
            StartPt,
            EndPt,
            Both
        }

		#region Constructors
        public BasicLine(IBasicLine l)
		{
            start = l.StartPoint;
            end = l.EndPoint;
		}

        public BasicLine(ref BasicLine l)
        {
            start = l.start;
            end = l.end;
        }

		public BasicLine(ref BasicPoint startval, ref BasicPoint endval)
		{
			start = startval;
			end = endval;
		}

        public BasicLine(BasicPoint startval, BasicPoint endval)
        {
            start = startval;
            end = endval;
        }

        public BasicLine(double startX, double startY, double startZ,
            double endX, double endY, double endZ)
        {
            start = new BasicPoint(startX, startY, startZ);
            end = new BasicPoint(endX, endY, endZ);
        }
        #endregion

        #region Line props
        public bool Valid
        {
            get
            {
                return (start.Valid && end.Valid);
            }
        }

        /// <summary>
        /// extents first holds the whole start-to-end vector, so center can be start plus half of
        /// it; extents is then halved. Example: start (0,0,0) and end (4,2,0) give center (2,1,0)
        /// and extents (2,1,0).
        /// </summary>
        public void GetMidpointExtents(out BasicPoint center, out BasicVector extents)
        {
            extents = new BasicVector(end - start);
            center = start + 0.5 * extents;
            extents = 0.5 * extents;
        }

		public BasicVector ParametricVector(TParameter t)
		{
			return start + t * (end - start);
		}

		public BasicPoint ParametricPoint(TParameter t)
		{
			return new BasicPoint(start + t * (end - start));
		}

		/// <summary>
		/// t = (p − start)·(end − start) / |end − start|², which is the fraction of the way from
		/// start to the foot of the perpendicular from p. Example: start (0,0,0), end (10,0,0) and
		/// p (4,3,0) give 40 / 100 = 0.4.
		/// </summary>
		public TParameter GetParameter(ref BasicPoint p, bool clamped)
		{
			TParameter result;
			BasicVector ps = new BasicVector( p - start);
            BasicVector se = new BasicVector( end - start);
			result = ps.Dot(se) / se.Dot(se);
			// Without clamping, a p beyond either end gives a t outside the segment, and Project
			// then returns a point on the extended line.
			if (clamped)
			{
				result.Clamp();
			}
			return result;
		}

        #region start end head with vectors
        [XmlIgnore]
        public BasicPoint StartPoint
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }
        [XmlIgnore]
        public BasicPoint EndPoint
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }
        /// <summary>
        /// StartPoint represented as a Vector for computational uses
        /// </summary>
        public BasicVector StartVector
        {
            get { return new BasicVector(StartPoint); }
        }
        /// <summary>
        /// EndPoint represented as a Vector for computational uses
        /// </summary>
        public BasicVector EndVector
        {
            get { return new BasicVector(EndPoint); }
        }
        #endregion

        #region Projection
        public BasicPoint Project(ref BasicPoint p)
		{
			return Project(ref p, false);
		}

        public BasicPoint Project(ref BasicPoint p, bool restrictToSegment)
        {
            //computes the projection from a point to line, kept on the segment if requested
            TParameter t = GetParameter(ref p, restrictToSegment);
            return ParametricPoint(t);
        }

        /// <summary>
        /// Uses the unclamped projection, so this is the perpendicular distance to the infinite
        /// line, not to the segment. Example: against (0,0,0)–(10,0,0), the point (15,3,0) gives 3
        /// rather than its distance to end.
        /// </summary>
        public double Distance(ref BasicPoint p)
        {
            return System.Math.Sqrt(Project(ref p).distanceSquared(ref p));
        }
        #endregion

        #region Offset
        public IBasicGeometry GetOffset(double dist, ref BasicVector zView)
        {
            return Offset(dist, ref zView);
        }

        public BasicLine Offset(double dist)
        {
            BasicVector zView = GlobalArguments.ReferenceAxis;
            return Offset(dist, ref zView);
        }

        /// <summary>
        /// Moves both ends by one vector of length dist that is perpendicular to the line and to
        /// zView. With a right-handed cross product, a line along +X with zView along +Z gives
        /// direction −Y, so a positive dist shifts the copy to the right as seen from +Z.
        /// </summary>
        public BasicLine Offset(double dist, ref BasicVector zView)
        {
            BasicVector delta = (end - start).Cross(zView);
            delta.Normalize();
            delta *= (dist);
            BasicPoint p1 = start + delta;
            BasicPoint p2 = end + delta;
            return new BasicLine(ref p1, ref p2);
        }

        /// <summary>
        /// Compares the unit directions with an exact dot-product test, so only lines pointing the
        /// same way count; opposite directions give −1 and return false.
        /// </summary>
        public bool IsParallel(ref BasicLine l)
        {
            BasicVector delta = (end - start);
            BasicVector deltal = l.end - l.start;
            delta.Normalize();
            deltal.Normalize();
            return (delta.Dot(deltal) == 1);
        }
        #endregion

        #region length and size
        [XmlIgnore]
        public double Length
        {
            get
            {
                return start.Distance(end);
            }
            set
            {
            }
        }

        /// <summary>
        /// Changes the length by delta but never below zero: a length of 5 with a delta of −8
        /// becomes 0. Calls the PtToMove overload, not SetLength(double).
        /// </summary>
        public void DeltaLength(double delta, PtToMove ptToChange)
        {
            double newlength = Length + delta;
            if (newlength < 0)
                newlength = 0;
            SetLength(newlength, ptToChange);
        }

        /// <summary>
        /// Keeps the other end fixed and places the moving end finalLength along the current
        /// direction.
        /// </summary>
        public void SetLength(double finalLength, PtToMove ptToChange)
        {
            BasicVector dir;
            if (ptToChange == PtToMove.EndPt)
            {
                dir = end - start;
                dir.Normalize();
                end = start + finalLength * dir;
                // The moved end then takes start's Z, so a sloped line ends up level at the height
                // of the fixed end.
                end.Z = start.Z;
            }
            else if (ptToChange == PtToMove.StartPt)
            {
                dir = start - end;
                dir.Normalize();
                start = end + finalLength * dir;
                start.Z = end.Z;
            }
            else if (ptToChange == PtToMove.Both) // we move the line on both sides of the half length = fl (finalLength)
            {
                // Moves each end outward (or inward) by half of the change to finalLength.
                finalLength -= Length;
                // From here finalLength holds the change, not the target. Example: a length of 10
                // with a target of 14 gives 4, so start moves 2 away from end, end moves 2 away
                // from start, and the midpoint stays where it was.
                dir = -1 * (end - start);
                dir.Normalize();
                start = start + 0.5 * (finalLength * dir);
                dir = -1 * dir; // switch direction for the end
                end = end + 0.5 * (finalLength * dir);
            }
	}

        public void SetLength(TParameter t)
        {
            end = ParametricPoint(t);
        }

        /// <summary>
        /// Converts d into a parameter by dividing it by the current length. Example: a length of
        /// 10 with d = 4 gives t = 0.4, so end lands 4 from start. A zero-length line gives a zero
        /// divisor.
        /// </summary>
        public void SetLength(double d)
        {
            TParameter normaliseLength = new TParameter( d / end.Distance(start));
            SetLength(normaliseLength);
        }

        /// <summary>
        /// Swapping the ends is what BinarySerializeIn relies on to undo the end-first write order.
        /// </summary>
        public void Reverse()
        {
            BasicPoint tmp = end;
            end = start;
            start = tmp;
        }

    #endregion
        /// <summary>
        /// Passes itself by ref to the tessellation, which records the line and adds both ends to
        /// its strip. Each end is merged with an earlier point that lies within the tessellation
        /// tolerance.
        /// </summary>
        public void Tessellate(BasicTesselation target)
        {
            target.AddLine(ref this);
        }

        public void AddToBounds(BoundingBox b)
        {
            b.Add(start);
            b.Add(end);
        }

        public void Transform(ref BasicMatrix m)
        {
            start.Transform(ref m);
            end.Transform(ref m);
        }

        public IBasicGeometry Clone()
        {
            return new BasicLine(start, end);
        }
        #endregion

        #region Compare
        /// <summary>
        /// indicates of the other line is the same as this one
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BasicLine)
            {
                BasicLine l = (BasicLine)obj;
                return (l.start == start && l.end == end);
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
     
        #region String
        public override string ToString()
        {
            return string.Format("{0}, {1}", start, end);
        }
        #endregion



        #region serialisation
        /// <summary>
        /// Reads the version header, then two X, Y pairs that were written end first. The first
        /// pair lands in start, so Reverse swaps the points back into place. Points are built from
        /// X and Y only.
        /// </summary>
        public void BinarySerializeIn(BinaryReader reader)
        {
            string version = TestCaptureHelpers.ReadVersion(reader);
            start = new BasicPoint(reader.ReadDouble(), reader.ReadDouble());
            end = new BasicPoint(reader.ReadDouble(), reader.ReadDouble());
            Reverse();
        }

        /// <summary>
        /// Serialize the line to a binary stream
        /// </summary>
        public void BinarySerializeOut(BinaryWriter writer)
        {
            // Writes the type name as the version header, then end before start, with X and Y
            // only.
            TestCaptureHelpers.WriteVersion(writer, this.GetType().Name);
            writer.Write(end.X);
            writer.Write(end.Y);
            writer.Write(start.X);
            writer.Write(start.Y);
        }

        public string BinarySerializeOut()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            BinarySerializeOut(writer);
            writer.Flush();
            ms.Flush();
            writer.Close();
            ms.Close();
            return ms.ToArray().ComputeCRC().ToString("x08");
        }

        public static BasicLine BinarySerializeFrom(string sourceFilename)
        {
            BasicLine ret = new BasicLine();
            using (FileStream stream = new FileStream(sourceFilename, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(stream);
                ret.BinarySerializeIn(reader);
                reader.Close();
            }
            return ret;
        }
		#endregion

		#region REGION: Generic algorithm

		/// <summary>
		/// Fills the info dictionary with the start and end point
		/// </summary>
		public void GetInfo(ref Dictionary<string, object> info)
		{
            info["Start"] = start;
            info["End"] = end;
		}
		#endregion

		/// <summary>
		/// Cuts at the points in order of their distance from start; the caller's list is sorted in
		/// place. An empty list gives an empty result, and if no point falls strictly inside, the
		/// whole line comes back as one piece.
		/// </summary>
		private List<IBasicGeometry> BreakAtPoints(List<BasicPoint> endpoints)
		{
			List<IBasicGeometry> result = new List<IBasicGeometry>();
			if (endpoints.Count > 0)
			{
				// Copied into a local because an anonymous method inside a struct cannot capture
				// this.
				BasicPoint origin = start;
				endpoints.Sort(delegate(BasicPoint p1, BasicPoint p2)
				{
					return p1.Distance(origin).CompareTo(p2.Distance(origin));
				});

				// next is the piece still to be cut; each accepted point splits it, keeping the
				// first part and cutting on in the second.
				IBasicGeometry next = this;
				foreach (BasicPoint p in endpoints)
				{
					if (p.Distance(StartPoint) > GlobalArguments.Epsilon && p.Distance(EndPoint) > GlobalArguments.Epsilon) // avoid creating lines whose length == 0
					{
                        BasicPoint breakPoint = p;
                        // The parameter is measured on the remaining piece, so sorting by distance
                        // from start makes each cut land after the previous one.
                        TParameter t = ((BasicLine)next).GetParameter(ref breakPoint, false);
                        Log.DebugLogger.InfoFormat("new max t :{0}", t);
                        // Only strictly interior parameters cut; a point projecting onto or beyond
                        // the ends of the piece is skipped.
                        if (t > TParameter.Minimum && t < TParameter.Maximum)
                        {
                            List<IBasicGeometry> tempresult = next.Break(new List<TParameter>() { t });
                            result.Add(tempresult[0]);
                            next = tempresult[1];
                        }
					}
				}
				result.Add(next);
			}
			return result;
		}

		/// <summary>
		/// Breaks the line at the given parameters
		/// </summary>
        public List<IBasicGeometry> Break(List<TParameter> t)
        {
            // Each parameter must be strictly greater than the previous one, starting from
            // TParameter.Minimum, or an exception is thrown. Example: two parameters below Maximum
            // give three pieces: start to the first, first to the second, and second to end. An
            // empty list gives an empty result.
            List<IBasicGeometry> result = new List<IBasicGeometry>();
            TParameter low = TParameter.Minimum;
            foreach (TParameter next in t)
            {
                if (next <= low)    //indicates a failure occured in the algorithm, so we throw an exception
                    throw new Exception();
                else
                    result.Add(new BasicLine(start.SampleBetween(end, low),start.SampleBetween(end, next)));
                low = next;
                if (low >= TParameter.Maximum) //this maneuver gets rid of some pretty weird precision issues.  
                {
                    break;
                }
            }
            if (t.Count > 0 && t[t.Count - 1] < TParameter.Maximum)
                result.Add(new BasicLine(start.SampleBetween(end, t[t.Count - 1]), end));
            Log.DebugLogger.InfoFormat("Break t values are {0} results point=> {1} segments => {2}", t, result.Count + 1, result.Count);
            return result;
        }

		/// <summary>
		/// Breaks the line at the given points
		/// </summary>
		public List<IBasicGeometry> Break(List<BasicPoint> p)
		{
			return BreakAtPoints(p);
		}
	}

}

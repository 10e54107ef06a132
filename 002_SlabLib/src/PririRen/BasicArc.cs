/*
 * Represents a circular arc by its two end points, centre and normal, and derives radius, angles
 * and sweep on demand from a frame built in the arc's plane. Angles come from Atan2 in that frame,
 * wrapped to [0, 2π). Positions come back from the start angle plus an offset, so tessellation,
 * parameters, breaking and length all go through AngleOf and PointAt. Binary capture writes the
 * twelve doubles after a type-name header.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using PelleVio;

namespace PririRen
{
	/// <summary>
	/// A circular arc from start to end around center, turning counterclockwise about normal
	/// (right-hand rule). Angles are measured in the arc's plane from an in-plane X axis (the
	/// world X axis projected on the plane, or Y when X is along the normal). Start equal to end
	/// is a full circle. Holds values only, so it can overlay a BasicLine in BasicLineOrArc.
	/// </summary>
	public struct BasicArc : IBasicArc, ITestCaptureSupport
	{
		/// <summary>
		/// Radius is taken from start alone; end only fixes the sweep through its angle.
		/// </summary>
		public BasicPoint start;
		public BasicPoint end;
		public BasicPoint center;
		public BasicVector normal;

		const double FullCircle = 2 * System.Math.PI;

		public BasicArc(BasicPoint startval, BasicPoint endval, BasicPoint centerval, BasicVector normalval)
		{
			start = startval;
			end = endval;
			center = centerval;
			normal = normalval;
		}

		#region Plane
		BasicVector AxisZ
		{
			get
			{
				BasicVector z = normal;
				z.Normalize();
				return z;
			}
		}

		void Axes(out BasicVector ex, out BasicVector ey)
		{
			BasicVector ez = AxisZ;
			// Projecting X is ill-conditioned when the normal lies near X, so Y is used once
			// |ez.x| exceeds 0.9. For example, normal (0,0,5) gives ez (0,0,1) and ex (1,0,0).
			BasicVector reference = System.Math.Abs(ez.x) > 0.9 ? BasicMath.UnitVectorY : BasicMath.UnitVectorX;
			ex = reference - reference.Dot(ez) * ez;
			ex.Normalize();
			ey = ez.Cross(ex);
		}

		/// <summary>
		/// Angle of a point around the centre, in radians in [0, 2 pi).
		/// </summary>
		double AngleOf(BasicPoint p)
		{
			BasicVector ex, ey;
			Axes(out ex, out ey);
			BasicVector d = p - center;
			double a = System.Math.Atan2(d.Dot(ey), d.Dot(ex));
			return a < 0 ? a + FullCircle : a;
		}

		/// <summary>
		/// Angle of a point counterclockwise from start, in radians in [0, 2 pi).
		/// </summary>
		double AngleFromStart(BasicPoint p)
		{
			// Wrapping keeps the angle counterclockwise: start at 350° and p at 10° give -340°,
			// and adding 360° makes 20°.
			double a = AngleOf(p) - AngleOf(start);
			return a < 0 ? a + FullCircle : a;
		}

		double SweepRadians
		{
			get
			{
				double sweep = AngleFromStart(end);
				// An end within Epsilon of the start angle means a full turn rather than no sweep,
				// so coincident ends describe a whole circle.
				return sweep <= GlobalArguments.Epsilon ? FullCircle : sweep;
			}
		}

		BasicPoint PointAt(double radiansFromStart)
		{
			BasicVector ex, ey;
			Axes(out ex, out ey);
			double a = AngleOf(start) + radiansFromStart;
			return center + Radius * (System.Math.Cos(a) * ex + System.Math.Sin(a) * ey);
		}
		#endregion

		#region IBasicArc
		public BasicPoint Center
		{
			get { return center; }
		}

		public BasicVector Normal
		{
			get { return normal; }
		}

		public double Radius
		{
			get { return center.Distance(start); }
		}

		public Degree Sweep()
		{
			return new Degree(SweepRadians);
		}

		public bool PointInSweep(BasicPoint p)
		{
			return AngleFromStart(p) <= SweepRadians + GlobalArguments.Epsilon;
		}

		public BasicPoint GetPoint(Degree angle, bool restrict)
		{
			double a = angle;
			if (restrict)
				a = System.Math.Max(0, System.Math.Min(SweepRadians, a));
			return PointAt(a);
		}

		public Degree GetAngle(ref BasicPoint target)
		{
			return new Degree(AngleOf(target));
		}

		public Degree StartAngle()
		{
			return new Degree(AngleOf(start));
		}

		public Degree EndAngle()
		{
			return new Degree(AngleOf(end));
		}
		#endregion

		#region IBasicGeometry
		public void Tessellate(BasicTesselation target)
		{
			double radius = Radius, sweep = SweepRadians;
			// The step is the angle whose chord strays from the circle by exactly the tolerance
			// (sagitta r(1-cos(step/2))). Radius 10 and tolerance 0.1 give about 0.283 rad, so a
			// full circle takes 23 segments. A radius within the tolerance takes the sweep in one
			// segment.
			double step = radius > target.tolerance ? 2 * System.Math.Acos(1 - target.tolerance / radius) : sweep;
			int segments = System.Math.Max(1, (int)System.Math.Ceiling(sweep / step));
			for (int i = 0; i <= segments; i++)
			{
				// The last point is end itself, not a computed one, so rounding cannot open a gap
				// to the next piece.
				BasicPoint p = i == segments ? end : PointAt(sweep * i / segments);
				target.AddToStrip(ref p, target.tolerance);
			}
		}

		/// <summary>
		/// The concentric arc dist to the right of the direction of travel, as a line offset is.
		/// </summary>
		public IBasicGeometry GetOffset(double dist, ref BasicVector zView)
		{
			double radius = Radius;
			// The sign follows whether the normal faces the view, so the offset keeps to the same
			// side of travel whichever way the arc turns. Radius 10, dist 2 and a facing normal
			// give scale 1.2, which makes radius 12.
			double grow = normal.Dot(zView) >= 0 ? dist : -dist;
			double scale = (radius + grow) / radius;
			return new BasicArc(center + scale * (start - center), center + scale * (end - center), center, normal);
		}

		public void AddToBounds(BoundingBox b)
		{
			b.Add(start);
			b.Add(end);
			BasicVector ez = AxisZ;
			double radius = Radius;
			BasicVector[] axes = { BasicMath.UnitVectorX, BasicMath.UnitVectorY, new BasicVector(0, 0, 1) };
			foreach (BasicVector axis in axes)
			{
				// Each world axis projected into the plane gives the two points where the circle
				// is extreme along it. An axis along the normal projects to nothing and is
				// skipped. Extremes outside the sweep are left out, since start and end already
				// bound that part.
				BasicVector inPlane = axis - axis.Dot(ez) * ez;
				if (inPlane.Norm() <= GlobalArguments.Epsilon)
					continue;
				inPlane.Normalize();
				foreach (double sign in new[] { 1.0, -1.0 })
				{
					BasicPoint extreme = center + (sign * radius) * inPlane;
					if (PointInSweep(extreme))
						b.Add(extreme);
				}
			}
		}

		public void Transform(ref BasicMatrix m)
		{
			// The normal is carried as a point offset from the centre, taken before the centre
			// moves, so translation cancels when it is subtracted back.
			BasicPoint tip = center + normal;
			start.Transform(ref m);
			end.Transform(ref m);
			center.Transform(ref m);
			tip.Transform(ref m);
			normal = tip - center;
		}

		public void Reverse()
		{
			BasicPoint tmp = start;
			start = end;
			end = tmp;
			// Flipping the normal keeps the same points, now traversed from the old end back to
			// the old start.
			normal = -1 * normal;
		}

		public IBasicGeometry Clone()
		{
			return new BasicArc(start, end, center, normal);
		}

		public BasicPoint ParametricPoint(TParameter t)
		{
			return PointAt(SweepRadians * t);
		}

		public BasicVector ParametricVector(TParameter t)
		{
			return ParametricPoint(t);
		}

		public TParameter GetParameter(ref BasicPoint p, bool clamped)
		{
			// This is the fraction of the sweep reached: a point a quarter turn along a half
			// circle gives 0.5. Points past the end exceed 1 unless clamped.
			TParameter result = AngleFromStart(p) / SweepRadians;
			if (clamped)
				result.Clamp();
			return result;
		}

		public BasicPoint StartPoint
		{
			get { return start; }
		}

		public BasicPoint EndPoint
		{
			get { return end; }
		}

		public BasicVector StartVector
		{
			get { return new BasicVector(start); }
		}

		public BasicVector EndVector
		{
			get { return new BasicVector(end); }
		}

		/// <summary>
		/// Arc length; setting it moves the end along the circle.
		/// </summary>
		[XmlIgnore]
		public double Length
		{
			get { return Radius * SweepRadians; }
			// Length over radius is the sweep in radians, so radius 2 and length π put end half
			// way round.
			set { end = PointAt(value / Radius); }
		}

		public bool Valid
		{
			get { return start.Valid && end.Valid && center.Valid && normal.Norm() > 0 && Radius > GlobalArguments.Epsilon; }
		}

		/// <summary>
		/// Breaks the arc at increasing parameters in (0, 1).
		/// </summary>
		public List<IBasicGeometry> Break(List<TParameter> t)
		{
			List<IBasicGeometry> result = new List<IBasicGeometry>();
			BasicPoint from = start;
			foreach (TParameter next in t)
			{
				BasicPoint to = ParametricPoint(next);
				result.Add(new BasicArc(from, to, center, normal));
				from = to;
			}
			result.Add(new BasicArc(from, end, center, normal));
			return result;
		}

		public List<IBasicGeometry> Break(List<BasicPoint> p)
		{
			// Lambdas in a struct cannot capture this, so the arc is copied to a local for
			// ConvertAll.
			BasicArc arc = this;
			List<TParameter> t = p.ConvertAll(point => arc.GetParameter(ref point, true));
			t.Sort((a, b) => a.value.CompareTo(b.value));
			// Parameters at TParameter.Minimum or Maximum are dropped, since a piece whose start
			// and end coincide would read as a full circle.
			return Break(t.FindAll(v => v > TParameter.Minimum && v < TParameter.Maximum));
		}

		public void GetInfo(ref Dictionary<string, object> info)
		{
			info["Start"] = start;
			info["End"] = end;
			info["Center"] = center;
			info["Radius"] = Radius;
		}
		#endregion

		#region Compare
		public override bool Equals(object obj)
		{
			if (obj is BasicArc)
			{
				BasicArc a = (BasicArc)obj;
				return a.start == start && a.end == end && a.center == center && a.normal == normal;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return start.GetHashCode() ^ end.GetHashCode() ^ center.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}", start, end, center, normal);
		}
		#endregion

		#region serialisation
		public void BinarySerializeIn(BinaryReader reader)
		{
			// The header is read only to move past it; the fields follow in the order
			// BinarySerializeOut writes them.
			string version = TestCaptureHelpers.ReadVersion(reader);
			start = new BasicPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
			end = new BasicPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
			center = new BasicPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
			normal = new BasicVector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
		}

		public void BinarySerializeOut(BinaryWriter writer)
		{
			TestCaptureHelpers.WriteVersion(writer, GetType().Name);
			foreach (BasicVector v in new BasicVector[] { start, end, center, normal })
			{
				writer.Write(v.x);
				writer.Write(v.y);
				writer.Write(v.z);
			}
		}

		public string BinarySerializeOut()
		{
			return TestCaptureHelpers.CaptureCRC(this);
		}
		#endregion
	}
}

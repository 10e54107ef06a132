using System.Collections.Generic;
using System.Xml.Serialization;
using GarviZo.Unit;
using PririRen;

namespace GarviZo
{
	/// <summary>
	/// A point in 3D space: three doubles (24 bytes, which the BasicLineOrArc layout relies on).
	/// As an IBasicGeometry it is a curve of zero length that starts and ends at itself.
	/// XML carries the x, y and z fields.
	/// </summary>
	public struct BasicPoint : IBasicGeometry
	{
		public double x;
		public double y;
		public double z;

		#region Constructors
		public BasicPoint(double xval, double yval)
		{
			x = xval;
			y = yval;
			z = 0;
		}

		public BasicPoint(double xval, double yval, double zval)
		{
			x = xval;
			y = yval;
			z = zval;
		}

		public BasicPoint(BasicPoint p)
		{
			x = p.x;
			y = p.y;
			z = p.z;
		}

		public static BasicPoint Create(System.Drawing.Point p)
		{
			return new BasicPoint(p.X, p.Y);
		}
		#endregion

		#region Properties
		[XmlIgnore]
		public double X { get { return x; } set { x = value; } }

		[XmlIgnore]
		public double Y { get { return y; } set { y = value; } }

		[XmlIgnore]
		public double Z { get { return z; } set { z = value; } }

		/// <summary>
		/// False if any coordinate is not a number.
		/// </summary>
		public bool Valid
		{
			get { return !(double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z)); }
		}
		#endregion

		#region Distances
		public double Distance(BasicPoint p)
		{
			return System.Math.Sqrt(distanceSquared(ref p));
		}

		public double distanceSquared(ref BasicPoint p)
		{
			double dx = p.x - x, dy = p.y - y, dz = p.z - z;
			return dx * dx + dy * dy + dz * dz;
		}

		/// <summary>
		/// Distance in the XY plane to (px, py).
		/// </summary>
		public double DistanceToPoint(double px, double py)
		{
			double dx = px - x, dy = py - y;
			return System.Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Vertical distance to the horizontal line at py.
		/// </summary>
		public double DistanceToY(double py)
		{
			return System.Math.Abs(y - py);
		}

		/// <summary>
		/// Distance to the nearest point of the line segment.
		/// </summary>
		public double distanceToLine(BasicLine line)
		{
			BasicPoint p = this;
			return Distance(line.Project(ref p, true));
		}

		public bool IsCloseTo(BasicPoint p, double tolerance)
		{
			return Distance(p) <= tolerance;
		}

		/// <summary>
		/// True if the point lies inside or on the convex quadrilateral a-b-c-d (either winding), in XY.
		/// </summary>
		public bool IsWithinRectangle(BasicPoint a, BasicPoint b, BasicPoint c, BasicPoint d)
		{
			BasicPoint[] corners = { a, b, c, d };
			bool anyPositive = false, anyNegative = false;
			for (int i = 0; i < 4; i++)
			{
				BasicPoint s = corners[i], e = corners[(i + 1) % 4];
				double side = (e.x - s.x) * (y - s.y) - (e.y - s.y) * (x - s.x);
				anyPositive |= side > 0;
				anyNegative |= side < 0;
			}
			return !(anyPositive && anyNegative);
		}
		#endregion

		#region Construction from other points
		/// <summary>
		/// The point at parameter t on the way to p: t 0 is this point, t 1 is p.
		/// </summary>
		public BasicPoint SampleBetween(BasicPoint p, TParameter t)
		{
			return this + (double)t * (p - this);
		}

		/// <summary>
		/// The vector from this point to p.
		/// </summary>
		public BasicVector Via(BasicPoint p)
		{
			return p - this;
		}
		#endregion

		#region Transformation
		public void Transform(ref BasicMatrix m)
		{
			this = m.Apply(this);
		}

		public BasicPoint TransformMe(BasicMatrix m)
		{
			return m.Apply(this);
		}

		public void NtransformBy(BasicMatrix m)
		{
			this = m.Apply(this);
		}
		#endregion

		#region Operators
		public static BasicVector operator -(BasicPoint l, BasicPoint r)
		{
			return new BasicVector(l.x - r.x, l.y - r.y, l.z - r.z);
		}

		public static BasicPoint operator +(BasicPoint l, BasicVector r)
		{
			return new BasicPoint(l.x + r.x, l.y + r.y, l.z + r.z);
		}

		public static BasicPoint operator -(BasicPoint l, BasicVector r)
		{
			return new BasicPoint(l.x - r.x, l.y - r.y, l.z - r.z);
		}

		public static BasicPoint operator +(BasicPoint l, BasicPoint r)
		{
			return new BasicPoint(l.x + r.x, l.y + r.y, l.z + r.z);
		}

		public static BasicPoint operator /(BasicPoint l, double d)
		{
			return new BasicPoint(l.x / d, l.y / d, l.z / d);
		}

		public static implicit operator BasicVector(BasicPoint p)
		{
			return new BasicVector(p.x, p.y, p.z);
		}

		public static bool operator ==(BasicPoint l, BasicPoint r)
		{
			return l.x == r.x && l.y == r.y && l.z == r.z;
		}

		public static bool operator !=(BasicPoint l, BasicPoint r)
		{
			return !(l == r);
		}

		public override bool Equals(object obj)
		{
			return obj is BasicPoint && this == (BasicPoint)obj;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
		}

		public override string ToString()
		{
			return string.Format("({0}, {1}, {2})", x, y, z);
		}
		#endregion

		#region IBasicGeometry: a point is a curve of zero length
		void IBasicGeometry.Tessellate(BasicTesselation target)
		{
			BasicPoint p = this;
			target.AddToStrip(ref p, target.tolerance);
		}

		IBasicGeometry IBasicGeometry.GetOffset(double dist, ref BasicVector zView)
		{
			return this;
		}

		void IBasicGeometry.AddToBounds(BoundingBox b)
		{
			b.Add(this);
		}

		void IBasicGeometry.Reverse()
		{
		}

		IBasicGeometry IBasicGeometry.Clone()
		{
			return this;
		}

		BasicPoint IBasicGeometry.ParametricPoint(TParameter t)
		{
			return this;
		}

		BasicVector IBasicGeometry.ParametricVector(TParameter t)
		{
			return this;
		}

		TParameter IBasicGeometry.GetParameter(ref BasicPoint p, bool clamped)
		{
			return TParameter.Start;
		}

		BasicPoint IBasicGeometry.StartPoint { get { return this; } }

		BasicPoint IBasicGeometry.EndPoint { get { return this; } }

		BasicVector IBasicGeometry.StartVector { get { return this; } }

		BasicVector IBasicGeometry.EndVector { get { return this; } }

		double IBasicGeometry.Length { get { return 0; } set { } }

		List<IBasicGeometry> IBasicGeometry.Break(List<TParameter> t)
		{
			return new List<IBasicGeometry> { this };
		}

		List<IBasicGeometry> IBasicGeometry.Break(List<BasicPoint> p)
		{
			return new List<IBasicGeometry> { this };
		}

		void IBasicGeometry.GetInfo(ref Dictionary<string, object> info)
		{
			info["Point"] = this;
		}
		#endregion
	}
}

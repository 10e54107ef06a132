using System.Xml.Serialization;
using GarviZo.Unit;

namespace GarviZo
{
	/// <summary>
	/// A direction or displacement in 3D space.
	/// </summary>
	public struct BasicVector
	{
		public double x;
		public double y;
		public double z;

		public BasicVector(double xval, double yval, double zval)
		{
			x = xval;
			y = yval;
			z = zval;
		}

		public BasicVector(BasicVector v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
		}

		public BasicVector(BasicPoint p)
		{
			x = p.x;
			y = p.y;
			z = p.z;
		}

		/// <summary>
		/// The vector that leads from one point to another.
		/// </summary>
		public BasicVector(BasicPoint from, BasicPoint to)
		{
			x = to.x - from.x;
			y = to.y - from.y;
			z = to.z - from.z;
		}

		/// <summary>
		/// Length of the vector.
		/// </summary>
		[XmlIgnore]
		public double n
		{
			get { return Norm(); }
		}

		public double Norm()
		{
			return System.Math.Sqrt(x * x + y * y + z * z);
		}

		public double Dot(BasicVector v)
		{
			return x * v.x + y * v.y + z * v.z;
		}

		public BasicVector Cross(BasicVector v)
		{
			return new BasicVector(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
		}

		public BasicVector CrossProduct(BasicVector v)
		{
			return Cross(v);
		}

		/// <summary>
		/// Scales the vector to length 1; a zero vector stays zero.
		/// </summary>
		public void Normalize()
		{
			double length = Norm();
			if (length > 0)
			{
				x /= length;
				y /= length;
				z /= length;
			}
		}

		public void NormaliseMe()
		{
			Normalize();
		}

		/// <summary>
		/// Direction of the vector in the XY plane, counterclockwise from the X axis.
		/// </summary>
		[XmlIgnore]
		public Degree angle
		{
			get { return new Degree(System.Math.Atan2(y, x)); }
		}

		public static BasicVector operator *(double d, BasicVector v)
		{
			return new BasicVector(d * v.x, d * v.y, d * v.z);
		}

		public static BasicVector operator *(BasicVector v, double d)
		{
			return d * v;
		}

		public static BasicVector operator +(BasicVector l, BasicVector r)
		{
			return new BasicVector(l.x + r.x, l.y + r.y, l.z + r.z);
		}

		public static BasicVector operator -(BasicVector l, BasicVector r)
		{
			return new BasicVector(l.x - r.x, l.y - r.y, l.z - r.z);
		}

		public static implicit operator BasicPoint(BasicVector v)
		{
			return new BasicPoint(v.x, v.y, v.z);
		}

		public static bool operator ==(BasicVector l, BasicVector r)
		{
			return l.x == r.x && l.y == r.y && l.z == r.z;
		}

		public static bool operator !=(BasicVector l, BasicVector r)
		{
			return !(l == r);
		}

		public override bool Equals(object obj)
		{
			return obj is BasicVector && this == (BasicVector)obj;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
		}

		public override string ToString()
		{
			return string.Format("<{0}, {1}, {2}>", x, y, z);
		}
	}
}

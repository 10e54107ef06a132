namespace GarviZo.Unit
{
	/// <summary>
	/// An angle. The field angle is in degrees, and so are the comparisons and the sums with a
	/// double; the constructor takes radians and the conversion to double gives radians, so the
	/// value goes straight into System.Math.Sin and Cos and back.
	/// </summary>
	public struct Degree
	{
		public double angle;

		/// <summary>
		/// An angle of the given radians.
		/// </summary>
		public Degree(double radians)
		{
			angle = radians * 180.0 / System.Math.PI;
		}

		/// <summary>
		/// The angle in radians.
		/// </summary>
		public static implicit operator double(Degree d)
		{
			return d.angle * System.Math.PI / 180.0;
		}

		public static bool operator <(Degree l, double degrees) { return l.angle < degrees; }
		public static bool operator >(Degree l, double degrees) { return l.angle > degrees; }
		public static bool operator <=(Degree l, double degrees) { return l.angle <= degrees; }
		public static bool operator >=(Degree l, double degrees) { return l.angle >= degrees; }

		public static Degree operator +(Degree l, double degrees)
		{
			l.angle += degrees;
			return l;
		}

		public static Degree operator -(Degree l, double degrees)
		{
			l.angle -= degrees;
			return l;
		}

		public static Degree operator +(Degree l, Degree r)
		{
			return l + r.angle;
		}

		public static Degree operator -(Degree l, Degree r)
		{
			return l - r.angle;
		}

		public override string ToString()
		{
			return angle.ToString();
		}
	}
}

namespace PririRen
{
	/// <summary>
	/// An L-shaped area in the plane.
	/// </summary>
	public class BasicL2D
	{
		/// <summary>
		/// The part of the shape that a pointer is over.
		/// </summary>
		public enum L2DHit
		{
			NONE,
			INTERNAL,
			A_END,
			C_END,
			INNER_CORNER
		}

		public BasicL2D()
		{
		}

		/// <summary>
		/// An L around its centre: legs A and C long, B and D wide, turned by rotation degrees.
		/// </summary>
		public BasicL2D(GarviZo.BasicPoint center, double a, double b, double c, double d, double rotation)
		{
			Center = center;
			A = a;
			B = b;
			C = c;
			D = d;
			Rotation = rotation;
		}

		public GarviZo.BasicPoint Center { get; set; }

		public double A { get; set; }

		public double B { get; set; }

		public double C { get; set; }

		public double D { get; set; }

		/// <summary>
		/// Degrees.
		/// </summary>
		public double Rotation { get; set; }
	}
}

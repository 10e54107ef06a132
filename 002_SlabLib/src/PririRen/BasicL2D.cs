namespace PririRen
{
	using GarviZo;

	/// <summary>
	/// An L-shaped area in the plane: A and B are its outer sides along x and y, C and D the
	/// widths of its two legs, placed at Center and turned by Rotation (degrees). A rectangle is
	/// an L whose legs are as wide as its sides (C = B, D = A).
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
			B_END,
			INNER_CORNER
		}

		public BasicPoint Center;
		public double Rotation;
		public double A;
		public double B;
		public double C;
		public double D;

		public BasicL2D()
		{
		}

		public BasicL2D(BasicPoint center, double a, double b, double c, double d, double rotation)
		{
			Center = center;
			A = a;
			B = b;
			C = c;
			D = d;
			Rotation = rotation;
		}
	}
}

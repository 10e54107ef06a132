using GarviZo.Unit;

namespace GarviZo
{
	/// <summary>
	/// Common vectors, matrices and comparisons.
	/// </summary>
	public static class BasicMath
	{
		public static readonly BasicVector UnitVectorX = new BasicVector(1, 0, 0);
		public static readonly BasicVector UnitVectorY = new BasicVector(0, 1, 0);
		public static readonly BasicVector UnitVectorXY = new BasicVector(System.Math.Sqrt(0.5), System.Math.Sqrt(0.5), 0);

		/// <summary>
		/// Rotation about the Z axis, counterclockwise by the angle.
		/// </summary>
		public static BasicMatrix RotationTransform2D(Degree angle)
		{
			double radians = angle;
			double c = System.Math.Cos(radians), s = System.Math.Sin(radians);
			BasicMatrix result = new BasicMatrix();
			result.m[0, 0] = c;
			result.m[0, 1] = -s;
			result.m[1, 0] = s;
			result.m[1, 1] = c;
			return result;
		}

		/// <summary>
		/// True if the two values differ by no more than GlobalArguments.Epsilon.
		/// </summary>
		public static bool DoubleEquals(double a, double b)
		{
			return System.Math.Abs(a - b) <= GlobalArguments.Epsilon;
		}
	}
}

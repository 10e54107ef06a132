namespace GarviZo
{
	/// <summary>
	/// A 4x4 affine transformation of points, row-major: a point (x, y, z, 1) is multiplied on the
	/// right, so m[0,3], m[1,3] and m[2,3] hold the translation. A new matrix is the identity.
	/// </summary>
	public class BasicMatrix
	{
		public readonly double[,] m = new double[4, 4] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

		/// <summary>
		/// The transformed point.
		/// </summary>
		public BasicPoint Apply(BasicPoint p)
		{
			return new BasicPoint(
				m[0, 0] * p.x + m[0, 1] * p.y + m[0, 2] * p.z + m[0, 3],
				m[1, 0] * p.x + m[1, 1] * p.y + m[1, 2] * p.z + m[1, 3],
				m[2, 0] * p.x + m[2, 1] * p.y + m[2, 2] * p.z + m[2, 3]);
		}
	}
}

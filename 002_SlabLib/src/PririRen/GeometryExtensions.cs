using GarviZo;

namespace PririRen
{
	/// <summary>
	/// Null-safe questions and the tangent of any geometry.
	/// </summary>
	public static class GeometryExtensions
	{
		/// <summary>
		/// True for a geometry that is there and valid.
		/// </summary>
		public static bool Exists(this IBasicGeometry geometry)
		{
			return geometry != null && geometry.Valid;
		}

		public static bool Exists(this BasicInfiniteLine line)
		{
			return line != null;
		}

		/// <summary>
		/// The unit tangent at parameter t (0 at the start, 1 at the end), in the direction of the
		/// geometry, from points just before and after t.
		/// </summary>
		public static BasicVector MakeTangent(this IBasicGeometry geometry, double t)
		{
			const double step = 1e-4;
			double from = System.Math.Max(0, t - step), to = System.Math.Min(1, t + step);
			BasicVector tangent = geometry.ParametricPoint(to) - geometry.ParametricPoint(from);
			tangent.Normalize();
			return tangent;
		}
	}
}

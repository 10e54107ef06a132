namespace GarviZo
{
	/// <summary>
	/// Numeric helpers. Inside namespace GarviZo, and in files that use it beside System, the
	/// name Math means this class, so System.Math has to be written out there.
	/// </summary>
	public static class Math
	{
		public static double Minimum(double a, double b)
		{
			return a < b ? a : b;
		}
	}
}

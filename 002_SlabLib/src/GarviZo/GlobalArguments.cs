namespace GarviZo
{
	/// <summary>
	/// Settings shared by the geometry code.
	/// </summary>
	public static class GlobalArguments
	{
		/// <summary>
		/// The view axis that offsets are taken against (Z).
		/// </summary>
		public static BasicVector ReferenceAxis = new BasicVector(0, 0, 1);

		/// <summary>
		/// Lengths and areas at or below this are treated as zero.
		/// </summary>
		public static double Epsilon = 1e-9;

		public static double Pi = System.Math.PI;
	}
}

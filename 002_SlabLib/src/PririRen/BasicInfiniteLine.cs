using GarviZo;

namespace PririRen
{
	/// <summary>
	/// A line without ends, such as a pick ray: it passes through source in the direction ab.
	/// x and y are the screen position the line was picked at; both at double.MinValue mark a
	/// line that clears a pick.
	/// </summary>
	public class BasicInfiniteLine
	{
		public double x;
		public double y;
		public BasicPoint source;
		public BasicVector ab;

		public BasicInfiniteLine(BasicPoint source, BasicVector ab)
		{
			this.source = source;
			this.ab = ab;
		}

		/// <summary>
		/// The line through the origin along the Z (view) axis.
		/// </summary>
		public static BasicInfiniteLine Unity
		{
			get { return new BasicInfiniteLine(new BasicPoint(0, 0, 0), new BasicVector(0, 0, 1)); }
		}
	}
}

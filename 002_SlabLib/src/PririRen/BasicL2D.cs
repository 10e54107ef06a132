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
			NONE
		}

		public BasicL2D()
		{
		}
	}
}

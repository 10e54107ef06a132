using GarviZo;

namespace PririRen
{
	/// <summary>
	/// The plane through origin that is perpendicular to normal.
	/// </summary>
	public struct BasicPlane
	{
		public BasicPoint origin;
		public BasicVector normal;

		public BasicPlane(BasicPoint origin, BasicVector normal)
		{
			this.origin = origin;
			this.normal = normal;
		}
	}
}

using GarviZo;

namespace PririRen
{
	/// <summary>
	/// The XML form of a BasicPoint: its x, y and z.
	/// </summary>
	public struct BasicPointSerialized
	{
		public double x;
		public double y;
		public double z;

		public BasicPointSerialized(BasicPoint p)
		{
			x = p.x;
			y = p.y;
			z = p.z;
		}

		public static implicit operator BasicPoint(BasicPointSerialized p)
		{
			return new BasicPoint(p.x, p.y, p.z);
		}
	}
}

using GarviZo;

namespace PririRen
{
	/// <summary>
	/// The XML form of a BasicVector: its x, y and z.
	/// </summary>
	public struct BasicVectorSerialized
	{
		public double x;
		public double y;
		public double z;

		public BasicVectorSerialized(BasicVector v)
		{
			x = v.x;
			y = v.y;
			z = v.z;
		}

		public static implicit operator BasicVector(BasicVectorSerialized v)
		{
			return new BasicVector(v.x, v.y, v.z);
		}
	}
}

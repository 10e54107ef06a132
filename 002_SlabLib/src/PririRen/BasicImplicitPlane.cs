namespace PririRen
{
	/// <summary>
	/// The plane a*x + b*y + c*z + d = 0.
	/// </summary>
	public class BasicImplicitPlane
	{
		public double a;
		public double b;
		public double c;
		public double d;

		public BasicImplicitPlane(double a, double b, double c, double d)
		{
			this.a = a;
			this.b = b;
			this.c = c;
			this.d = d;
		}
	}
}

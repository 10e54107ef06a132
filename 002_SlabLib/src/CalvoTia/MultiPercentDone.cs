using System.Threading;

namespace CalvoTia
{
	/// <summary>
	/// The completed fraction (0 to 1) of work shared by several threads; Percent may be set from
	/// any of them, and reading it gives the latest value, never a torn one.
	/// </summary>
	public class MultiPercentDone
	{
		long bits;

		public double Percent
		{
			get { return System.BitConverter.Int64BitsToDouble(Interlocked.Read(ref bits)); }
			set { Interlocked.Exchange(ref bits, System.BitConverter.DoubleToInt64Bits(value)); }
		}
	}
}

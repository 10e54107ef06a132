namespace GarviZo.Unit
{
	/// <summary>
	/// A curve parameter: 0 at a curve's start, 1 at its end. Comparisons keep double precision.
	/// </summary>
	public struct TParameter
	{
		public double value;

		public TParameter(double t)
		{
			value = t;
		}

		public static readonly TParameter NaN = new TParameter(double.NaN);
		public static readonly TParameter Start = new TParameter(0);
		public static readonly TParameter Minimum = new TParameter(0);
		public static readonly TParameter Maximum = new TParameter(1);

		public bool IsNaN
		{
			get { return double.IsNaN(value); }
		}

		/// <summary>
		/// The parameter as a fraction of the curve's length.
		/// </summary>
		public double AsLinear
		{
			get { return value; }
		}

		/// <summary>
		/// The parameter as a unitless value.
		/// </summary>
		public UnitlessMeasurement Top
		{
			get { return new UnitlessMeasurement(value); }
		}

		/// <summary>
		/// Limits the parameter to [0, 1].
		/// </summary>
		public void Clamp()
		{
			value = System.Math.Max(0.0, System.Math.Min(1.0, value));
		}

		public static implicit operator TParameter(double t)
		{
			return new TParameter(t);
		}

		public static implicit operator double(TParameter t)
		{
			return t.value;
		}

		public static implicit operator float(TParameter t)
		{
			return (float)t.value;
		}

		public static bool operator ==(TParameter l, TParameter r) { return l.value == r.value; }
		public static bool operator !=(TParameter l, TParameter r) { return l.value != r.value; }
		public static bool operator <(TParameter l, TParameter r) { return l.value < r.value; }
		public static bool operator >(TParameter l, TParameter r) { return l.value > r.value; }
		public static bool operator <=(TParameter l, TParameter r) { return l.value <= r.value; }
		public static bool operator >=(TParameter l, TParameter r) { return l.value >= r.value; }

		public override bool Equals(object obj)
		{
			return obj is TParameter && ((TParameter)obj).value.Equals(value);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}

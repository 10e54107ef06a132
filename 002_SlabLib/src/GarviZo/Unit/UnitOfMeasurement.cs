/*
 * Base of each measured value: subclasses set the protected _value and supply Clone, UnitsText
 * and, where a conversion exists, ToSystemUnits. The ordering and equality operators convert both
 * sides to system units through Both and compare the numbers, so 1 in and 25.4 mm are equal.
 * Negation, Abs, Ceiling and Floor copy the value with Clone through WithValue, keeping its unit.
 */
namespace GarviZo.Unit
{
	/// <summary>
	/// A value in some unit. Values of different units compare through their system units
	/// (millimetres for lengths); a null compares equal only to null and orders before nothing.
	/// </summary>
	public abstract class UnitOfMeasurement
	{
		protected double _value;

		protected UnitOfMeasurement()
		{
		}

		public double value
		{
			get { return _value; }
		}

		public abstract UnitOfMeasurement Clone();

		public abstract string UnitsText { get; }

		/// <summary>
		/// The same quantity in the system units; a unit without a conversion returns a copy.
		/// </summary>
		public virtual UnitOfMeasurement ToSystemUnits()
		{
			return Clone();
		}

		/// <summary>
		/// Gives false when either side is null, so the four ordering operators are false with any
		/// null, even null &lt;= null.
		/// </summary>
		static bool Both(UnitOfMeasurement l, UnitOfMeasurement r, out double lv, out double rv)
		{
			lv = rv = 0;
			if (ReferenceEquals(l, null) || ReferenceEquals(r, null))
				return false;
			lv = l.ToSystemUnits()._value;
			rv = r.ToSystemUnits()._value;
			return true;
		}

		public static bool operator <(UnitOfMeasurement l, UnitOfMeasurement r) { double a, b; return Both(l, r, out a, out b) && a < b; }
		public static bool operator >(UnitOfMeasurement l, UnitOfMeasurement r) { double a, b; return Both(l, r, out a, out b) && a > b; }
		public static bool operator <=(UnitOfMeasurement l, UnitOfMeasurement r) { double a, b; return Both(l, r, out a, out b) && a <= b; }
		public static bool operator >=(UnitOfMeasurement l, UnitOfMeasurement r) { double a, b; return Both(l, r, out a, out b) && a >= b; }

		public static bool operator ==(UnitOfMeasurement l, UnitOfMeasurement r)
		{
			double a, b;
			// Two nulls are equal and a single null equals nothing, decided before Both, which
			// would report false for both cases.
			if (ReferenceEquals(l, null) || ReferenceEquals(r, null))
				return ReferenceEquals(l, r);
			return Both(l, r, out a, out b) && a == b;
		}

		public static bool operator !=(UnitOfMeasurement l, UnitOfMeasurement r)
		{
			return !(l == r);
		}

		public static UnitOfMeasurement operator -(UnitOfMeasurement d)
		{
			return ReferenceEquals(d, null) ? null : d.WithValue(-d._value);
		}

		public static UnitOfMeasurement Abs(UnitOfMeasurement d)
		{
			return ReferenceEquals(d, null) ? null : d.WithValue(System.Math.Abs(d._value));
		}

		public static UnitOfMeasurement Ceiling(UnitOfMeasurement d)
		{
			return ReferenceEquals(d, null) ? null : d.WithValue(System.Math.Ceiling(d._value));
		}

		public static UnitOfMeasurement Floor(UnitOfMeasurement d)
		{
			return ReferenceEquals(d, null) ? null : d.WithValue(System.Math.Floor(d._value));
		}

		UnitOfMeasurement WithValue(double v)
		{
			// The shown Clone overrides keep the subclass, so Floor of 2.7 in gives 2 in.
			UnitOfMeasurement result = Clone();
			result._value = v;
			return result;
		}

		public static explicit operator double(UnitOfMeasurement d)
		{
			return d._value;
		}

		public override bool Equals(object obj)
		{
			return this == obj as UnitOfMeasurement;
		}

		public override int GetHashCode()
		{
			// Hashes the system-unit value, so 1 in and 25.4 mm, which compare equal, hash alike.
			return ToSystemUnits()._value.GetHashCode();
		}

		public override string ToString()
		{
			return _value + UnitsText;
		}
	}
}

/*
 * Holds a length in millimetres, the system unit, and lets doubles, nullable doubles and decimals
 * become one implicitly and it become a double.
 */
namespace GarviZo.Unit
{
	/// <summary>
	/// A length in millimetres, the system unit of length.
	/// </summary>
	public class Millimeter : UnitOfMeasurement, IMetricMeasurement, IImperialMeasurement
	{
		public Millimeter()
		{
		}

		public Millimeter(double mm)
		{
			_value = mm;
		}

		public static Millimeter Zero
		{
			get { return new Millimeter(0); }
		}

		public double Value
		{
			get { return _value; }
		}

		/// <summary>
		/// ToSystemUnits is not overridden here, so comparisons read the value from this copy.
		/// </summary>
		public override UnitOfMeasurement Clone()
		{
			return new Millimeter(_value);
		}

		public override string UnitsText
		{
			get { return "mm"; }
		}

		public Millimeter InMillimeters()
		{
			return new Millimeter(_value);
		}

		public Inch InInches()
		{
			// Divides by 25.4, so 50.8 mm gives 2 in.
			return new Inch(_value / Inch.Millimeters);
		}

		public static implicit operator Millimeter(double mm)
		{
			return new Millimeter(mm);
		}

		public static implicit operator Millimeter(double? mm)
		{
			// A null nullable gives a null Millimeter, not zero, and ordering against it then
			// gives false.
			return mm.HasValue ? new Millimeter(mm.Value) : null;
		}

		public static implicit operator Millimeter(decimal mm)
		{
			return new Millimeter((double)mm);
		}

		public static implicit operator double(Millimeter mm)
		{
			return mm._value;
		}

		public static Millimeter operator /(Millimeter mm, double d)
		{
			return new Millimeter(mm._value / d);
		}

		public static Millimeter operator -(Millimeter mm)
		{
			return new Millimeter(-mm._value);
		}
	}
}

/*
 * Holds a length in inches and converts it to millimetres, the unit that UnitOfMeasurement
 * compares in, by multiplying by 25.4.
 */
namespace GarviZo.Unit
{
	/// <summary>
	/// A length in inches.
	/// </summary>
	public class Inch : UnitOfMeasurement, IImperialMeasurement, IMetricMeasurement
	{
		/// <summary>
		/// Millimetres in one inch.
		/// </summary>
		public const double Millimeters = 25.4;

		public Inch()
		{
		}

		public Inch(double inches)
		{
			_value = inches;
		}

		public override UnitOfMeasurement Clone()
		{
			return new Inch(_value);
		}

		public override string UnitsText
		{
			get { return "in"; }
		}

		public override UnitOfMeasurement ToSystemUnits()
		{
			// Comparisons and hash codes go through this, so 2 in compares equal to 50.8 mm.
			return InMillimeters();
		}

		public Inch InInches()
		{
			return new Inch(_value);
		}

		public Millimeter InMillimeters()
		{
			return new Millimeter(_value * Millimeters);
		}
	}
}

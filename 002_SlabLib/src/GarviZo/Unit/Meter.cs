/*
 * Holds a length in metres and converts it to millimetres by multiplying by 1000, so comparisons
 * with other lengths work in millimetres.
 */
namespace GarviZo.Unit
{
	/// <summary>
	/// A length in metres.
	/// </summary>
	public class Meter : UnitOfMeasurement, IMetricMeasurement
	{
		public Meter()
		{
		}

		public Meter(double meters)
		{
			_value = meters;
		}

		public override UnitOfMeasurement Clone()
		{
			return new Meter(_value);
		}

		public override string UnitsText
		{
			get { return "m"; }
		}

		public override UnitOfMeasurement ToSystemUnits()
		{
			// 1.5 m gives 1500 mm here.
			return InMillimeters();
		}

		public Millimeter InMillimeters()
		{
			return new Millimeter(_value * 1000.0);
		}
	}
}

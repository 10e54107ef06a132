namespace GarviZo.Unit
{
	/// <summary>
	/// A plain number, such as the ratio of two lengths.
	/// </summary>
	public class UnitlessMeasurement : UnitOfMeasurement
	{
		public UnitlessMeasurement(double d)
		{
			_value = d;
		}

		public override UnitOfMeasurement Clone()
		{
			return new UnitlessMeasurement(_value);
		}

		public override string UnitsText
		{
			get { return ""; }
		}
	}
}

namespace GarviZo.Unit
{
	/// <summary>
	/// An area in square units of T.
	/// </summary>
	public class UnitArea<T> : UnitOfMeasurement where T : UnitOfMeasurement, new()
	{
		public UnitArea(double area)
		{
			_value = area;
		}

		public override UnitOfMeasurement Clone()
		{
			return new UnitArea<T>(_value);
		}

		public override string UnitsText
		{
			get { return new T().UnitsText + "²"; }
		}
	}
}

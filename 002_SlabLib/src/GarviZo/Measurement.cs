namespace GarviZo
{
	/// <summary>
	/// A value with the units it is shown in and the kind of quantity it is.
	/// </summary>
	public class Measurement
	{
		public enum UnitSelection
		{
			EnglishArchitectural,
			FeetDecimal,
			InchesDecimal,
			Millimeters,
			Meters
		}

		public enum MeasurementType
		{
			Length,
			Area
		}

		public Measurement(UnitSelection units, MeasurementType type)
			: this(0, units, type)
		{
		}

		public Measurement(double value, UnitSelection units, MeasurementType type)
		{
			Value = value;
			Units = units;
			Type = type;
		}

		public double Value { get; }

		public UnitSelection Units { get; }

		public MeasurementType Type { get; }
	}
}

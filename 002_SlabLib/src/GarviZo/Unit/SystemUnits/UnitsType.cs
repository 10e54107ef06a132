namespace GarviZo.Unit.SystemUnits
{
	/// <summary>
	/// The unit system that measurements are shown in.
	/// </summary>
	public enum UnitsType
	{
		Metric,
		Imperial
	}
}

namespace GarviZo.Unit
{
	#region Interfaces

	/// <summary>
	/// Describes the required behavior for a units-aware object. There are plenty of assumtions made about timing of
	/// updates (i.e. the controls themselves update the local settings), and a cascade is made through heirarchial panels for simplicity
	/// sake.
	/// </summary>
	public interface IUnitsAware
	{
		/// <summary>
		/// Notification that the current units have changed
		/// </summary>
		void UnitsChanged();
	}

	/// <summary>
	/// For measurements that work with imperial units
	/// </summary>
	public interface IImperialMeasurement
	{
		/// <summary>
		/// Return the value in inches
		/// </summary>
		Inch InInches();	
	}

	/// <summary>
	/// For measurements that also work with metric units
	/// </summary>
	public interface IMetricMeasurement
	{
		/// <summary>
		/// Return the value in millimeters
		/// </summary>
		Millimeter InMillimeters();
	}

	#endregion

}

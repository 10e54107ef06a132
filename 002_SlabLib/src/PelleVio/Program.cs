namespace PelleVio
{
	/// <summary>
	/// Facts about the program the library serves.
	/// </summary>
	public static class Program
	{
		public const string ApplicationName = "SlabSmith";

		/// <summary>
		/// The database schema version this program builds.
		/// </summary>
		public const int SchemaVersion = ServiceContracts.Versions.DB_CURRENT_VERSION;
	}

	/// <summary>
	/// What to do when a file operation fails: by default, record it in the trace.
	/// </summary>
	public class FaultHandler
	{
		public static readonly FaultHandler DefaultFaultHandler = new FaultHandler();

		public virtual void Fault(string operation, System.Exception exception)
		{
			Logger.LogException(exception);
		}
	}
}

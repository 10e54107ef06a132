using System.Diagnostics;

namespace PelleVio
{
	/// <summary>
	/// The library's debug log: messages go to the trace listeners.
	/// </summary>
	public static class Log
	{
		public static readonly Logger DebugLogger = new Logger();

		public class Logger
		{
			public void InfoFormat(string format, params object[] args)
			{
				Trace.WriteLine(string.Format(format, args));
			}
		}
	}

	/// <summary>
	/// Records exceptions that were handled, in the trace output.
	/// </summary>
	public static class Logger
	{
		public static void LogException(System.Exception e)
		{
			Trace.WriteLine(e.ToString());
		}
	}
}

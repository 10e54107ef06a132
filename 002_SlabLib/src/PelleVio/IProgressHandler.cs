namespace PelleVio
{
	/// <summary>
	/// Receives progress notifications
	/// </summary>
	public interface IProgressHandler
	{
		/// <summary>
		/// Report the current progress
		/// </summary>
		/// <param name="percent">Percent complete</param>
		void SetProgress(uint percent);
	}
}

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

		/// <summary>
		/// True while the amount of work left is unknown.
		/// </summary>
		bool Indeterminate { get; set; }

		/// <summary>
		/// What is being done.
		/// </summary>
		string Description { get; set; }

		/// <summary>
		/// Percent complete of the whole work and of the current step.
		/// </summary>
		int Progress { get; set; }

		int StepProgress { get; set; }
	}
}

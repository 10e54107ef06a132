namespace CalvoTia
{
	/// <summary>
	/// Defines an object which can generate undoable state changes
	/// </summary>
	public interface IAbstractStateChangeOriginator
	{
		/// <summary>
		/// Start an undoable transaction with the support of the caller's composite change object
		/// </summary>
		/// <param name="changeList">external support for undoable group</param>
		void StartTransaction(CompositeStateChange changeList);
		
		/// <summary>
		/// End a transaction
		/// </summary>
		void EndTransaction();

		/// <summary>
		/// Cancel the transaction if it did not actually cause state changes
		/// </summary>
		void CancelNullTransactions();

		/// <summary>
		/// Perform a redo
		/// </summary>
		/// <param name="change">the change</param>
		bool Update(AbstractStateChange change);
		
		/// <summary>
		/// Perform an undo
		/// </summary>
		/// <param name="change">the change</param>
		bool Revert(AbstractStateChange change);

		/// <summary>
		/// Repeat the last change, possibly modified
		/// </summary>
		/// <param name="change">the change</param>
		bool Repeat(ref AbstractStateChange change);
	}

}

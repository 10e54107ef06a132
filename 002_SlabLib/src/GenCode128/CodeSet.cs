namespace GenCode128 {
	#region Enums
	/// <summary>
	/// The different CodeSets for the Code128 barcode standard
	/// </summary>
	public enum CodeSet {
		/// <summary>
		/// Table A
		/// </summary>
		CodeA,
		/// <summary>
		/// Table B
		/// </summary>
		CodeB,
	}
	#endregion Enums
}

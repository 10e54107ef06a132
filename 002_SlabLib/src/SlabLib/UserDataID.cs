namespace SlabLib
{
	/// <summary>
	/// Keys for the user data settings that store the data directory and its credentials.
	/// </summary>
	public class UserDataID
	{
		public const string DataDirectoryLocation = "Data Directory";
		public const string DataDirectoryUsername = "Data Directory Username";
		public const string DataDirectoryPassword = "Data Directory Password";
		/// <summary>
		/// The label the label form chooses for a slab that has none.
		/// </summary>
		public const string DefaultLabel = "Default Label";
	}
}

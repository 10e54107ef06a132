using System.IO;

namespace PelleVio
{
	/// <summary>
	/// Support for capturing and restoring object state in binary form for testing
	/// </summary>
	public interface ITestCaptureSupport
	{
		/// <summary>
		/// Read state from a binary reader
		/// </summary>
		/// <param name="reader">Source reader</param>
		void BinarySerializeIn(BinaryReader reader);

		/// <summary>
		/// Write state to a binary writer
		/// </summary>
		/// <param name="writer">Target writer</param>
		void BinarySerializeOut(BinaryWriter writer);

		/// <summary>
		/// Write state to a string
		/// </summary>
		/// <returns>Serialized state</returns>
		string BinarySerializeOut();
	}
}

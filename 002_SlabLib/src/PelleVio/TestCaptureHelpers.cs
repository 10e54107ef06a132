using System.IO;

namespace PelleVio
{
	/// <summary>
	/// The header that each ITestCaptureSupport record starts with: the name of the type that
	/// wrote it.
	/// </summary>
	public static class TestCaptureHelpers
	{
		public static void WriteVersion(BinaryWriter writer, string typeName)
		{
			writer.Write(typeName);
		}

		public static string ReadVersion(BinaryReader reader)
		{
			return reader.ReadString();
		}

		/// <summary>
		/// The CRC of an object's binary capture, as eight hex digits.
		/// </summary>
		public static string CaptureCRC(ITestCaptureSupport source)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			source.BinarySerializeOut(writer);
			writer.Close();
			return ms.ToArray().ComputeCRC().ToString("x08");
		}
	}
}

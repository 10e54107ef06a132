using System.IO;

namespace PelleVio
{
	/// <summary>
	/// File system questions for the program's data files.
	/// </summary>
	public class FileHelper
	{
		public FileHelper()
		{
		}

		/// <summary>
		/// True when nothing is at the path yet and its folder exists.
		/// </summary>
		public bool FileProbablyCanBeCreatedAtLocation(string path)
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			return !File.Exists(path) && !Directory.Exists(path) && Directory.Exists(folder);
		}
	}
}

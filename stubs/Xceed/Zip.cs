// Stand-in for the Xceed Zip library: a zip archive held in any abstract file, and the files in
// it, handing on to System.IO.Compression (real zip files).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xceed.FileSystem;

namespace Xceed.Zip
{
	/// <summary>
	/// The files of the zip archive kept in zipFile.
	/// </summary>
	public class ZipArchive
	{
		readonly AbstractFile zipFile;

		public ZipArchive(AbstractFile zipFile)
		{
			this.zipFile = zipFile;
		}

		/// <summary>
		/// The files whose path in the archive matches the filter (* and ? as wildcards).
		/// </summary>
		public AbstractFile[] GetFiles(string filter)
		{
			Regex match = new Regex("^" + Regex.Escape(filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
			return Read(zip => zip.Entries.Where(e => e.Name.Length > 0 && match.IsMatch(e.FullName)).Select(e => (AbstractFile)new ZippedFile(this, e.FullName)).ToArray());
		}

		internal T Read<T>(Func<System.IO.Compression.ZipArchive, T> read)
		{
			using (Stream stream = zipFile.OpenRead())
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(stream, ZipArchiveMode.Read))
				return read(zip);
		}
	}

	/// <summary>
	/// A file in a zip archive.
	/// </summary>
	public class ZippedFile : AbstractFile
	{
		readonly ZipArchive archive;
		readonly string path;

		internal ZippedFile(ZipArchive archive, string path)
		{
			this.archive = archive;
			this.path = path;
		}

		public override string FullName
		{
			get { return path; }
		}

		public override bool Exists
		{
			get { return archive.Read(zip => zip.GetEntry(path) != null); }
		}

		public override Stream OpenRead()
		{
			return archive.Read(zip =>
			{
				ZipArchiveEntry entry = zip.GetEntry(path);
				if (entry == null)
					throw new FileNotFoundException("Not in the archive", path);
				MemoryStream copy = new MemoryStream();
				using (Stream stream = entry.Open())
					stream.CopyTo(copy);
				copy.Position = 0;
				return copy;
			});
		}

		/// <summary>
		/// Nothing of the project writes into an archive.
		/// </summary>
		public override Stream OpenWrite(bool overwrite)
		{
			throw new NotSupportedException("Writing into a zip archive");
		}

		public override void Delete()
		{
			throw new NotSupportedException("Deleting from a zip archive");
		}
	}
}

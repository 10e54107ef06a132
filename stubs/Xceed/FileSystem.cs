// Stand-in for the Xceed FileSystem library: files on disk and in zip archives as one abstract
// file, handing on to System.IO.
using System.IO;

namespace Xceed.FileSystem
{
	/// <summary>
	/// A file wherever it is kept.
	/// </summary>
	public abstract class AbstractFile
	{
		public abstract string FullName { get; }

		public abstract bool Exists { get; }

		public abstract Stream OpenRead();

		/// <summary>
		/// A stream that replaces the file's content; the file must not exist unless overwrite.
		/// </summary>
		public abstract Stream OpenWrite(bool overwrite);

		public abstract void Delete();

		/// <summary>
		/// Copies the content into destination; the copy.
		/// </summary>
		public AbstractFile CopyTo(AbstractFile destination, bool replaceExistingFiles)
		{
			using (Stream from = OpenRead())
			using (Stream to = destination.OpenWrite(replaceExistingFiles))
				from.CopyTo(to);
			return destination;
		}
	}

	/// <summary>
	/// A file on disk.
	/// </summary>
	public class DiskFile : AbstractFile
	{
		readonly string path;

		public DiskFile(string fullName)
		{
			path = fullName;
		}

		public override string FullName
		{
			get { return path; }
		}

		public override bool Exists
		{
			get { return File.Exists(path); }
		}

		public override Stream OpenRead()
		{
			return File.OpenRead(path);
		}

		public override Stream OpenWrite(bool overwrite)
		{
			return new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
		}

		public override void Delete()
		{
			File.Delete(path);
		}
	}
}

using System;
using System.IO;

namespace PelleVio
{
	/// <summary>
	/// Interface to a cache that contains disk files
	/// </summary>
	public interface IFileCache
	{
		/// <summary>
		/// Return a file located in the cache
		/// </summary>
		/// <param name="remoteName">File</param>
		/// <returns>Memory stream containing the file</returns>
		MemoryStream GetFile( string remoteName );

        /// <summary>
        /// Invalidate a cache entry based upon its path and possibly write time
        /// </summary>
        /// <param name="target">File target</param>
        /// <param name="writeTime">Time of last write, unused</param>
        void InvalidateFile(string target, DateTime writeTime);

        /// <summary>
        /// Clear the cache
        /// </summary>
        void ClearCache();
	}
}

/*
 * Delegate types for a slab directory's events. Each passes the directory first; removal passes
 * only the slab's ID, and renaming also passes the old name.
 */
using System;

namespace SlabLib
{
	/// <summary>
	/// The events of a slab directory.
	/// </summary>
	public class SlabDirectoryHandlers
	{
		public delegate void DirectoryInitializeHandler(ISlabDirectory directory);

		public delegate void ChangedHandler(ISlabDirectory directory, Slab slab);

		public delegate void AddedHandler(ISlabDirectory directory, Slab slab);

		public delegate void RemovedHandler(ISlabDirectory directory, Guid id);

		public delegate void RenamedHandler(ISlabDirectory directory, Slab slab, string oldName);

		public delegate void OnSlabtributesUpdated(ISlabDirectory directory, Slab slab);
	}
}

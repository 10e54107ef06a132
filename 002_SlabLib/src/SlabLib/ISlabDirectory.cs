/*
 * Declares a store of Slab objects keyed by Guid, with loading and unloading, saving and deleting,
 * filtered and sorted queries, per-slabtribute totals, averages and distinct counts, and events
 * for changes.
 */
using System;
using System.Collections.Generic;

namespace SlabLib
{
	/// <summary>
	/// A store of slabs that can be loaded, queried and modified
	/// </summary>
	public interface ISlabDirectory
	{
		/// <summary>
		/// Loaded slabs
		/// </summary>
		List<Slab> Slabs { get; }

		/// <summary>
		/// Location of the directory
		/// </summary>
		string Location { get; set; }

		void LoadSlabs();

		int GetSlabCount();

		Slab FindSlab(Guid guid);

		bool SaveSlab(Slab slab, bool forceDigitalSlabAuthorization);

		bool DeleteSlab(Guid guid);

		/// <summary>
		/// order and ascending set the sort of the returned list.
		/// </summary>
		List<Slab> GetFilteredSlabs(List<SlabtributeQuery> filters, string order, bool ascending);

		void UnloadSlabs();

		void UpdateSlabSlabtributes(Slab activeStock);

		void ClearSlabList();

		bool GetSlabInLayout(Guid id);

		/// <summary>
		/// filterData is optional and defaults to null here and in the next two members.
		/// </summary>
		double GetTotal(string slabtribute, List<SlabtributeQuery> filterData = null);

		double GetAverage(string slabtribute, List<SlabtributeQuery> filterData = null);

		Dictionary<string, int> GetDistinctCounts(string slabtribute, List<SlabtributeQuery> filterData = null);

		bool ReadOnly();

		event SlabDirectoryHandlers.DirectoryInitializeHandler DirectoryInitialize;

		event SlabDirectoryHandlers.ChangedHandler Changed;

		event SlabDirectoryHandlers.AddedHandler Added;

		event SlabDirectoryHandlers.RemovedHandler Removed;

		event SlabDirectoryHandlers.RenamedHandler Renamed;

		event SlabDirectoryHandlers.OnSlabtributesUpdated SlabtributesUpdated;
	}
}

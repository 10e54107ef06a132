/*
 * Keeps an in-memory list of a database's slabs, opened through the named view, and updates that
 * list as slabs are saved or deleted, raising the matching event after each change. LoadSlabs
 * fills the list from every slab ID in the database and skips slabs whose slabtributes fail to
 * read. FindSlab reads the list, and GetFilteredSlabs reads it after loading it first if it is
 * empty. The totals, averages and counts all run over GetFilteredSlabs, so they can trigger that
 * load too.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ServiceContracts;

namespace SlabLib
{
	/// <summary>
	/// The slabs of a database, seen through one of its views.
	/// </summary>
	public class DBSlabDirectory : ISlabDirectory
	{
		/// <summary>
		/// Not readonly: setting Location replaces it and empties the list, so slabs cached from
		/// the old database are dropped.
		/// </summary>
		private SlabsmithDBDataContext database;
		private readonly SlabtributeDefinitionSet definitions;
		private readonly string dataView;
		/// <summary>
		/// The cache every method shares: LoadSlabs fills it, SaveSlab and DeleteSlab update it,
		/// and ClearSlabList and Location empty it.
		/// </summary>
		private readonly List<Slab> slabs = new List<Slab>();

		public DBSlabDirectory(SlabsmithDBDataContext database, SlabtributeDefinitionSet definitions, string dataView = "SlabView")
		{
			this.database = database;
			this.definitions = definitions;
			this.dataView = dataView;
		}

		/// <summary>
		/// Returns the live list, not a copy, so callers who change it change the cache.
		/// </summary>
		public List<Slab> Slabs
		{
			get { return slabs; }
		}

		/// <summary>
		/// The connection string of the database; setting it opens another database.
		/// </summary>
		public string Location
		{
			get { return database.Connection.ConnectionString; }
			set
			{
				database = new SlabsmithDBDataContext(value);
				slabs.Clear();
			}
		}

		public event SlabDirectoryHandlers.DirectoryInitializeHandler DirectoryInitialize;
		public event SlabDirectoryHandlers.ChangedHandler Changed;
		public event SlabDirectoryHandlers.AddedHandler Added;
		public event SlabDirectoryHandlers.RemovedHandler Removed;
		public event SlabDirectoryHandlers.RenamedHandler Renamed;
		public event SlabDirectoryHandlers.OnSlabtributesUpdated SlabtributesUpdated;

		private DatabaseSlab Open(Guid id)
		{
			DatabaseSlab slab = new DatabaseSlab(database, dataView, id, definitions, true);
			// A slab whose acknowledgement has the SlabtributesReadError flag counts as not found,
			// so LoadSlabs skips it and FindSlab returns null.
			return (slab.Acknowledgement & AcknowledgementStatus.SlabtributesReadError) != 0 ? null : slab;
		}

		public void LoadSlabs()
		{
			slabs.Clear();
			// ToList runs the ID query to completion before the first slab is opened.
			foreach (Guid id in database.Slabs.Select(s => s.SlabID).ToList())
			{
				DatabaseSlab slab = Open(id);
				if (slab != null)
					slabs.Add(slab);
			}
			if (DirectoryInitialize != null)
				DirectoryInitialize(this);
		}

		public int GetSlabCount()
		{
			// Counts rows in the database, not the cached list, so it can differ from Slabs.Count,
			// for example before LoadSlabs or when slabs were skipped for read errors.
			return database.Slabs.Count();
		}

		public Slab FindSlab(Guid guid)
		{
			// A slab opened here because it was not cached is not added to the list, so the next
			// call opens it again.
			return slabs.FirstOrDefault(s => s.UniqueID == guid) ?? Open(guid);
		}

		/// <summary>
		/// Stores the slab: a slab of this database as it is, any other as a new slab of it with
		/// the same ID, slabtributes, pictures, outline and usable areas.
		/// </summary>
		public bool SaveSlab(Slab slab, bool forceDigitalSlabAuthorization)
		{
			DatabaseSlab stored = slab as DatabaseSlab;
			if (stored == null)
			{
				// A slab from another store is copied into a new DatabaseSlab under the same
				// UniqueID, and the copy, not the caller's object, is what gets cached.
				stored = new DatabaseSlab(database, dataView, slab.UniqueID, definitions, slab.SlabtributesDictionary, true);
				stored.TrimmedBitmap = slab.TrimmedBitmap;
				stored.PartialRes = slab.PartialRes;
				stored.MarkupBitmap = slab.MarkupBitmap;
				stored.Thumbnail = slab.Thumbnail;
				stored.Trace = slab.Trace;
				stored.TraceUnusableAreas = slab.TraceUnusableAreas;
				stored.UsableArea = slab.UsableArea;
				stored.Calibration = slab.Calibration;
			}
			// Decided before saving: the event is Added only when no cached slab has this ID and
			// the DatabaseSlab reports Created. Otherwise it is Changed.
			bool added = !slabs.Any(s => s.UniqueID == slab.UniqueID) && (stored.Acknowledgement & AcknowledgementStatus.Created) != 0;
			stored.ForceAuthenticationOnSave(forceDigitalSlabAuthorization);
			// A slab with no storage path yet gets the view name as its storage path slabtribute.
			if (stored.StoragePathExtraData == null)
				stored.SetSlabtributeAsText(Slab.SlabtributeStoragePath, dataView, false);
			// With no trimmed bitmap only the slabtributes are saved. If the save fails, the cache
			// and the events are left as they were.
			if (!stored.Save(stored.TrimmedBitmap == null, null))
				return false;
			// Removing and then adding keeps one cached entry per ID, and the saved slab moves to
			// the end of the list.
			slabs.RemoveAll(s => s.UniqueID == stored.UniqueID);
			slabs.Add(stored);
			if (added && Added != null)
				Added(this, stored);
			else if (!added && Changed != null)
				Changed(this, stored);
			return true;
		}

		public bool DeleteSlab(Guid guid)
		{
			// Going through FindSlab lets an uncached slab be deleted too; RemoveAll then finds
			// nothing, but Removed is still raised.
			Slab slab = FindSlab(guid);
			if (slab == null || !slab.SelfDestruct(false))
				return false;
			slabs.RemoveAll(s => s.UniqueID == guid);
			if (Removed != null)
				Removed(this, guid);
			return true;
		}

		/// <summary>
		/// The slabs that pass every filter, ordered by a slabtribute: by number when each value
		/// is one, else by text.
		/// </summary>
		public List<Slab> GetFilteredSlabs(List<SlabtributeQuery> filters, string order, bool ascending)
		{
			if (slabs.Count == 0)
				LoadSlabs();
			// A null filter list lets every slab pass.
			List<Slab> found = slabs.Where(s => filters == null || s.Match(filters)).ToList();
			if (order == null)
				return found;
			double number;
			// Numeric only when every found slab's text parses as an invariant-culture double; one
			// blank or null value switches the whole order to current-culture text. Example: 9, 10
			// and 100 sort as numbers, but with "n/a" among them they sort as text, as 10, 100, 9,
			// n/a.
			bool numeric = found.All(s => double.TryParse(s.GetSlabtributeAsText(order), NumberStyles.Float, CultureInfo.InvariantCulture, out number));
			IComparer<Slab> comparer = Comparer<Slab>.Create((a, b) => numeric ? a.GetSlabtributeAsDouble(order).CompareTo(b.GetSlabtributeAsDouble(order)) : string.Compare(a.GetSlabtributeAsText(order), b.GetSlabtributeAsText(order), StringComparison.CurrentCulture));
			// OrderBy is stable, so slabs with equal keys keep their list order.
			return (ascending ? found.OrderBy(s => s, comparer) : found.OrderByDescending(s => s, comparer)).ToList();
		}

		public void UnloadSlabs()
		{
			slabs.ForEach(s => s.UnloadDeferredData());
		}

		public void UpdateSlabSlabtributes(Slab activeStock)
		{
			// Saves just the slabtributes, and SlabtributesUpdated is raised whatever Save
			// returns.
			activeStock.Save(true, null);
			if (SlabtributesUpdated != null)
				SlabtributesUpdated(this, activeStock);
		}

		public void ClearSlabList()
		{
			slabs.Clear();
		}

		/// <summary>
		/// True when a job uses the slab.
		/// </summary>
		public bool GetSlabInLayout(Guid id)
		{
			return database.JobSlabs.Any(j => j.SlabUID == id);
		}

		public double GetTotal(string slabtribute, List<SlabtributeQuery> filterData = null)
		{
			return GetFilteredSlabs(filterData, null, true).Sum(s => s.GetSlabtributeAsDouble(slabtribute));
		}

		public double GetAverage(string slabtribute, List<SlabtributeQuery> filterData = null)
		{
			List<Slab> found = GetFilteredSlabs(filterData, null, true);
			// An empty result gives 0 instead of the exception Average throws on an empty
			// sequence.
			return found.Count == 0 ? 0 : found.Average(s => s.GetSlabtributeAsDouble(slabtribute));
		}

		public Dictionary<string, int> GetDistinctCounts(string slabtribute, List<SlabtributeQuery> filterData = null)
		{
			// Slabs with no text value are counted under the empty-string key.
			return GetFilteredSlabs(filterData, null, true).GroupBy(s => s.GetSlabtributeAsText(slabtribute) ?? "").ToDictionary(g => g.Key, g => g.Count());
		}

		/// <summary>
		/// Views whose names begin with '_' belong to other owners; slabs are only read there.
		/// </summary>
		public bool ReadOnly()
		{
			return dataView.StartsWith("_");
		}
	}
}

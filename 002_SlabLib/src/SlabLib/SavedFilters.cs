using System.Collections.Generic;
using PelleVio;
using ServiceContracts;
using System.Xml.Serialization;

namespace SlabLib
{
	public class SavedFilters
	{
		/// <summary>
		/// Fixed name for the filter set that holds the last filter used; other callers compare
		/// against this exact text.
		/// </summary>
		public const string strLastFilter = "Last filter";

		private FileHelper fileHelper;
		private UserDataStorage userDataStorage;
		private List<SavedFilters.SavedFilterSet> filterList;

		public List<SavedFilters.SavedFilterSet> FilterList
		{
			get
			{
				return filterList;
			}
			set
			{
				filterList = value;
			}
		}

		public IEnumerator<SavedFilters.SavedFilterSet> GetEnumerator()
		{
			return filterList.GetEnumerator();
		}

		/// <summary>
		/// The user data property that holds the filter sets.
		/// </summary>
		private static string GetFilterFileName()
		{
			return "Saved Filters";
		}

		private UserData GetUserData()
		{
			return null;
		}

		/// <summary>
		/// The helper is optional; callers may pass nothing and rely on the default of null.
		/// </summary>
		public SavedFilters(ServiceContracts.SlabsmithDBDataContext database, FileHelper helper = null)
		{
			fileHelper = helper;
			userDataStorage = new UserDataStorage(database, helper);
			if (!userDataStorage.GetUserDataValue(GetFilterFileName(), out filterList))
				filterList = new List<SavedFilterSet>();
		}

		/// <summary>
		/// Stores the filter sets as the user's data.
		/// </summary>
		public void Save()
		{
			userDataStorage.SetUserDataValue(GetFilterFileName(), filterList, false, true);
		}

		/// <summary>
		/// Adds a set under a new name (false when the name is taken); the "Last filter" set
		/// replaces the one before it and stands first.
		/// </summary>
		public bool AddFilterSet(SavedFilters.SavedFilterSet filter)
		{
			int taken = filterList.FindIndex(f => f.Name == filter.Name);
			if (filter.Name != strLastFilter)
			{
				if (taken >= 0)
					return false;
				filterList.Add(filter);
				return true;
			}
			if (taken >= 0)
				filterList.RemoveAt(taken);
			filterList.Insert(0, filter);
			return true;
		}

		/// <summary>
		/// A named group of attribute queries, kept as a unit in the filter list.
		/// </summary>
		public class SavedFilterSet
		{
			public string Name;

			public List<SlabtributeQuery> Queries;

			public override string ToString()
			{
				return Name;
			}
		}
	}
}

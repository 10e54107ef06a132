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
				return null;
			}
			set
			{
			}
		}

		public IEnumerator<SavedFilters.SavedFilterSet> GetEnumerator()
		{
			return null;
		}

		private static string GetFilterFileName()
		{
			return null;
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
		}

		public void Save()
		{
		}

		public bool AddFilterSet(SavedFilters.SavedFilterSet filter)
		{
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
				return null;
			}
		}
	}
}

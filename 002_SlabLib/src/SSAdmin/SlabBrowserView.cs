using System;
using System.Linq;
using ServiceContracts;
using SlabLib;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using SlabLib.Slabtributes;
using System.Collections.Generic;

namespace SSAdmin
{
    public class SlabBrowserView : IDisposable
    {
        ServiceContracts.SQLConnectionOpener opener;
        List<SlabtributeDef> originalEnabled;
        List<SlabtributeDef> viewEnabled;
        bool disposed;
        string description;
        List<SlabtributeDef> listItems;
        string name;
        List<SlabtributeQuery> queries;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public List<SlabtributeDef> EnabledSlabtributes
        {
            get { return viewEnabled; }
            set { viewEnabled = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public List<SlabtributeQuery> Queries
        {
            get { return queries; }
            set { queries = value; }
        }
        public SlabBrowserView(ServiceContracts.SlabsmithDBDataContext database, string name, SqlConnection sqlConnection, SlabtributeDefinitionSet sds)
        {
            
            opener = new ServiceContracts.SQLConnectionOpener(sqlConnection);
            this.name = name;
            // First throws if no view has this name, so every name passed in must exist in
            // SlabBrowserViews.
            var view = (from sbv in database.SlabBrowserViews where sbv.Name == name select sbv).First();
            string viewTarget = view.ViewTarget;
            this.description = view.Description;

            // idx order keeps the enabled fields in the order they were saved.
            var origBrowserDefCollection = from s in view.SlabBrowserViewEnabledSlabtributes
                                           orderby s.idx ascending
                                           select s.Definition;

            var allDefinitions = (from f in database.SlabtributeDefinitions where f.Applies == viewTarget select f).ToList();

            // Each enabled name must match a definition for the same ViewTarget, otherwise First
            // throws.
            this.originalEnabled = (from s in origBrowserDefCollection
                                    select sds[allDefinitions.First((SlabtributeDefinition def) => { return def.Name == s; }).Name]).ToList();
            // A separate copy, so changes to viewEnabled leave originalEnabled as it was loaded.
            this.viewEnabled = originalEnabled.ToList();

            
            // The remaining definitions for this target, sorted by name, with the enabled ones
            // excluded so no field is in both lists.
            var dbItems = from d in allDefinitions
                          where !originalEnabled.Contains(sds[d.Name])
                          orderby d.Name ascending
                          select d.Name;
            this.listItems = dbItems.Select((string s) => { return sds[s]; }).ToList();

            // Queries keep their id order from the database.
            this.queries = (from q in database.SlabBrowserViewQueries
                           where q.BrowserView == name
                           orderby q.id ascending
                           select new SlabtributeQuery(q.QueryName, q.DisplayName, q.SlabQuery)).ToList();
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// After a save the saved fields are the original ones, and the other fields of the view
        /// are the ones it can still show.
        /// </summary>
        void UpdateLists()
        {
            listItems = listItems.Concat(originalEnabled).Except(viewEnabled).Distinct().OrderBy(d => d.Name).ToList();
            originalEnabled = viewEnabled.ToList();
        }

        void FillListBoxes(List<SlabtributeDef> allDefinitions, IQueryable<string> dbItems, List<SlabtributeDef> list)
        {
        }

        /// <summary>
        /// Removes the view with its fields and queries; false when the database refused.
        /// </summary>
        public bool Delete()
        {
            try
            {
                Execute("DELETE FROM dbo.SlabBrowserViewEnabledSlabtributes WHERE BrowserView = @view", null);
                Execute("DELETE FROM dbo.SlabBrowserViewQueries WHERE BrowserView = @view", null);
                Execute("DELETE FROM dbo.SlabBrowserViews WHERE Name = @view", null);
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the description, the enabled fields in their order and the queries in one
        /// transaction; false when the database refused.
        /// </summary>
        bool Inner_Save()
        {
            using (SqlTransaction transaction = opener.SqlCon.BeginTransaction())
            {
                try
                {
                    Execute("UPDATE dbo.SlabBrowserViews SET Description = @value WHERE Name = @view", transaction, description);
                    Execute("DELETE FROM dbo.SlabBrowserViewEnabledSlabtributes WHERE BrowserView = @view", transaction);
                    for (int i = 0; i < viewEnabled.Count; i++)
                        Execute("INSERT INTO dbo.SlabBrowserViewEnabledSlabtributes (BrowserView, idx, Definition) VALUES (@view, @idx, @value)", transaction, viewEnabled[i].Name, i);
                    Execute("DELETE FROM dbo.SlabBrowserViewQueries WHERE BrowserView = @view", transaction);
                    for (int i = 0; i < queries.Count; i++)
                        Execute("INSERT INTO dbo.SlabBrowserViewQueries (id, BrowserView, QueryName, DisplayName, SlabQuery) VALUES (@idx, @view, @value, @custom, @query)", transaction, queries[i].Name, i, queries[i].IsCustom, queries[i].Texts.FirstOrDefault());
                    transaction.Commit();
                    return true;
                }
                catch (SqlException)
                {
                    transaction.Rollback();
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs a statement about this view (@view) with its values.
        /// </summary>
        void Execute(string sql, SqlTransaction transaction, object value = null, int idx = 0, bool custom = false, string query = null)
        {
            using (SqlCommand command = new SqlCommand(sql, opener.SqlCon, transaction))
            {
                command.Parameters.AddWithValue("@view", name);
                command.Parameters.AddWithValue("@value", value ?? DBNull.Value);
                command.Parameters.AddWithValue("@idx", idx);
                command.Parameters.AddWithValue("@custom", custom);
                command.Parameters.AddWithValue("@query", (object)query ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        void Inner_Update()
        {
        }

        public void Save()
        {
            if (Inner_Save())
                UpdateLists();
        }

        void I_KNOW_WHAT_IM_DOING_Inner_Update()
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public bool Disposed
        {
            get { return disposed; }
        }
        protected void Dispose(bool disposing)
        {
            if (disposed)
                return;
            disposed = true;
            opener.Dispose();
        }
    }
}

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
            get { return null; }
            set { }
        }
        public List<SlabtributeDef> EnabledSlabtributes
        {
            get { return null; }
            set { }
        }
        public string Name
        {
            get { return null; }
            set { }
        }
        public List<SlabtributeQuery> Queries
        {
            get { return null; }
            set { }
        }
        public SlabBrowserView(ServiceContracts.SlabsmithDBDataContext database, string name, SqlConnection sqlConnection, SlabtributeDefinitionSet sds)
        {
            
            opener = new ServiceContracts.SQLConnectionOpener(sqlConnection);
            // First throws if no view has this name, so every name passed in must exist in
            // SlabBrowserViews.
            var viewCollection = (from sbv in database.SlabBrowserViews where sbv.Name == name select sbv).First();
            string viewTarget = viewCollection.ViewTarget;

            // idx order keeps the enabled fields in the order they were saved.
            var origBrowserDefCollection = from s in viewCollection.SlabBrowserViewEnabledSlabtributes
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
            List<SlabtributeDef> list = dbItems.Select((string s) => { return sds[s]; }).ToList();
                
            
            this.listItems = list;

            // Queries keep their id order from the database.
            this.queries = (from q in database.SlabBrowserViewQueries
                           where q.BrowserView == name
                           orderby q.id ascending
                           select new SlabtributeQuery(q.QueryName, q.DisplayName, q.SlabQuery)).ToList();
        }

        public override string ToString()
        {
            return null;
        }

        void UpdateLists()
        {
        }

        void FillListBoxes(List<SlabtributeDef> allDefinitions, IQueryable<string> dbItems, List<SlabtributeDef> list)
        {
        }

        public bool Delete()
        {
            return true;
        }


        bool Inner_Save()
        {
            return true;
        }

        void Inner_Update()
        {
        }

        public void Save()
        {
        }

        /// <summary>
        /// Takes no arguments and returns nothing; its body is empty, like the other update
        /// methods.
        /// </summary>
        void I_KNOW_WHAT_IM_DOING_Inner_Update()
        {
        }

        public void Dispose()
        {
        }

        public bool Disposed
        {
            get { return true; }
        }
        protected void Dispose(bool disposing) { }
    }
}

/*
 * Keeps the working list of slabtribute definitions for one database. The constructor fills the
 * list with a fixed set of built-in definitions, then merges the definitions read from the given
 * database over them, matching by name after legacy names are renamed. Callers then filter that
 * list by visibility, field type, custom or read-only flags, or turn each definition into a fresh
 * data instance through its initializer. Static helpers copy custom definitions between two
 * databases and rebuild a data list from the current print database, each by building a new set of
 * its own. The list field is the only shared state, and lookups by name assume each name appears
 * at most once in it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SlabLib.Slabtributes;
using ServiceContracts;
using Slabtribute = SlabLib.Slabtributes.Slabtribute;

namespace SlabLib
{
    public partial class SlabtributeDefinitionSet
    {
        /// <summary>
        /// Working list that every instance method reads and writes. The property hands out this
        /// same list, not a copy, so a caller's edits change the set itself.
        /// </summary>
        List<SlabtributeDef> SlabtributeDefinitionsWithChoices;

        public SlabtributeDefinitionSet(GallevanDBDataContext database)
        {
            // Defaults must be loaded before the merge. A database definition whose upgraded name
            // matches a default updates that default in place, and only names with no default are
            // appended.
            InitializeDefaultSlabDefs();

            // merge database overrides
            MergeSlabtributeDefList(BuildSlabtributeDefObjects(database));
        }

        public static List<SlabtributeDef> BuildDefaultSlabtributes()
        {
            // Each call builds new collections. The HashSet drops any entry that equals one
            // already added under SlabtributeDef's own equality, and the returned list follows the
            // set's enumeration order, which HashSet does not promise to match insertion order.
            HashSet<SlabtributeDef> defaultSlabtributes = new HashSet<SlabtributeDef>();
            defaultSlabtributes.Add(SlabtributeNames.TemplatePart);
            defaultSlabtributes.Add(SlabtributeNames.Color);
            defaultSlabtributes.Add(SlabtributeNames.CoatThickness);
            defaultSlabtributes.Add(SlabtributeNames.BorderText);
            defaultSlabtributes.Add(SlabtributeNames.CoatBaking);
            defaultSlabtributes.Add(SlabtributeNames.InspectionDate);
            defaultSlabtributes.Add(SlabtributeNames.InspectorName);
            defaultSlabtributes.Add(SlabtributeNames.Notes);
            defaultSlabtributes.Add(SlabtributeNames.ProcessingDate);
            defaultSlabtributes.Add(SlabtributeNames.QualityCode);
            defaultSlabtributes.Add(SlabtributeNames.SurfaceProfile);
            defaultSlabtributes.Add(SlabtributeNames.SurfaceType);
            defaultSlabtributes.Add(SlabtributeNames.MaterialCoating);
            defaultSlabtributes.Add(SlabtributeNames.CustomerAlias);
            defaultSlabtributes.Add(SlabtributeNames.CustomerOrder);
            defaultSlabtributes.Add(SlabtributeNames.CustomerPart);
            defaultSlabtributes.Add(SlabtributeNames.CustomerLotNum);
            defaultSlabtributes.Add(SlabtributeNames.MaterialThickness);
            defaultSlabtributes.Add(SlabtributeNames.MaterialGrade);
            defaultSlabtributes.Add(SlabtributeNames.MaterialType);
            defaultSlabtributes.Add(SlabtributeNames.MaterialFinish);
            defaultSlabtributes.Add(SlabtributeNames.MaterialSheetNum);
            defaultSlabtributes.Add(SlabtributeNames.MaterialHeatNum);
            defaultSlabtributes.Add(SlabtributeNames.MaterialMillNum);
            defaultSlabtributes.Add(SlabtributeNames.MaterialFlute);
            defaultSlabtributes.Add(SlabtributeNames.MaterialVendor);
            defaultSlabtributes.Add(SlabtributeNames.MaterialLotNum);
            defaultSlabtributes.Add(SlabtributeNames.OperatorInitials);
            defaultSlabtributes.Add(SlabtributeNames.OimName);
            defaultSlabtributes.Add(SlabtributeNames.OimOperatorID);
            defaultSlabtributes.Add(SlabtributeNames.OimPassword);
            defaultSlabtributes.Add(SlabtributeNames.OimStation);
            defaultSlabtributes.Add(SlabtributeNames.OimIPAddress);
            defaultSlabtributes.Add(SlabtributeNames.OimMacAddress);
            defaultSlabtributes.Add(SlabtributeNames.OimTimestamp);
            defaultSlabtributes.Add(SlabtributeNames.PrintID);
            defaultSlabtributes.Add(SlabtributeNames.Length);
            defaultSlabtributes.Add(SlabtributeNames.Width);
            defaultSlabtributes.Add(SlabtributeNames.LaserName);
            defaultSlabtributes.Add(SlabtributeNames.LaserManufacturer);
            defaultSlabtributes.Add(SlabtributeNames.LaserGasLevel);
            defaultSlabtributes.Add(SlabtributeNames.LaserVelocity);
            defaultSlabtributes.Add(SlabtributeNames.LaserVelocityUnits);
            defaultSlabtributes.Add(SlabtributeNames.LaserAirASD);
            defaultSlabtributes.Add(SlabtributeNames.LaserAssistGas);
            defaultSlabtributes.Add(SlabtributeNames.MarkingInnerFinish);
            defaultSlabtributes.Add(SlabtributeNames.MarkingOuterFinish);

            return defaultSlabtributes.ToList();
        }

        public void InitializeDefaultSlabDefs()
        {
            // Replaces the whole list, so any definitions merged or appended earlier are
            // discarded.
            SlabtributeDefinitionsWithChoices = BuildDefaultSlabtributes();
        }

        public List<SlabtributeDef> SlabtributeDefinitions
        {
            get { return SlabtributeDefinitionsWithChoices; }
            // Assigning null stores an empty list, so later loops and lookups meet an empty list
            // rather than null.
            set { SlabtributeDefinitionsWithChoices = value ?? new List<SlabtributeDef>(); }
        }

        /// <summary>
        /// Attemps to copy the custom slabtribute configuration to the order entry database
        /// if the order entry database has no custom tributes configured.
        /// </summary>
        public static bool CopyCustomSlabtributeDefs(string connectionstringFrom, string connectionStringTo)
        {
            // Both arguments are checked before any connection opens, so a null fails without
            // touching either database.
            if (connectionStringTo == null) throw new ArgumentNullException("connectionStringTo");
            if (connectionstringFrom == null) throw new ArgumentNullException("connectionstringFrom");

            using (GallevanDBDataContext dataContextTo = new GallevanDBDataContext(connectionStringTo))
            {
                dataContextTo.Connection.Open();
                // A single custom definition in the target counts as already configured, and the
                // method returns false without reading the source.
                int existingSlabtributeDefinitionCount = dataContextTo.SlabtributeDefinitions.Count(def => def.Custom);
                if (existingSlabtributeDefinitionCount > 0) return false;
            }
            
            GallevanDBDataContext printDataContext = new GallevanDBDataContext(connectionstringFrom);
            // The source set holds the defaults plus the source database's overrides, and only its
            // custom definitions of every field type are taken below.
            SlabtributeDefinitionSet slabtributeDefinitionSet = new SlabtributeDefinitionSet(printDataContext);
            List<SlabtributeDef> customDefinitions = slabtributeDefinitionSet.GetCustomSlabtributeList(Slabtributes.Slabtribute.FieldTypes.All);
            List<SlabtributeData> initializedTributes = new List<SlabtributeData>();

            // Each definition becomes a data object through its own initializer with a new
            // SlabData, because the insert call takes data objects, not definitions.
            foreach (SlabtributeDef defToAdd in customDefinitions) initializedTributes.Add(defToAdd.Intializer(new SlabData()));

            GallevanDB insertDB = new GallevanDB(connectionStringTo);
            insertDB.InsertUpdateSlabtributeDefinitions(initializedTributes);
            insertDB.Dispose();
            printDataContext.Dispose();

            // Also true when the source had no custom definitions and nothing was inserted.
            return true;
        }

        /// <summary>
        /// In version 4.3.6 and prior, the slabtributes RearDot, IDFlag, and MarkingInner/OuterFinish were mislabled as custom.
        /// This will upgrade the name of the slabtribute with the correct slabtribute.
        /// In version 4.3.6 and prior, the mapping file for the CustomerName slabtribute was incorrect.
        /// This will also upgrade the specific CustomerName mapping.
        /// </summary>
        public static string UpgradeSlabtributeName(string slabtributeName)
        {
            if (slabtributeName == null) throw new ArgumentNullException("slabtributeName");

            // The checks run in sequence on the updated value, but no replacement name is the
            // input of a later check. So each name is renamed at most once, and a second call
            // returns it unchanged: "CUST_NAME" becomes "CUSTOMER_NAME" and stays so. Matching is
            // exact and case-sensitive, and any other name comes back as given.
            if (slabtributeName == "IMARK_OUTER_INDUCTIVITY") slabtributeName = "MARKING_OUTER_FINISH";
            if (slabtributeName == "IMARK_INNER_INDUCTIVITY") slabtributeName = "MARKING_INNER_FINISH";
            if (slabtributeName == "REAR") slabtributeName = "REAR_DOT";
            if (slabtributeName == "ID") slabtributeName = "ID_FLAG";

            if (slabtributeName == "ALIAS_ID") slabtributeName = "CUSTOMER_ALIAS";
            if (slabtributeName == "CUST_NAME") slabtributeName = "CUSTOMER_NAME";
            if (slabtributeName == "CUSTUMER_NAME") slabtributeName = "CUSTOMER_NAME";
            if (slabtributeName == "CUST_NUMBER") slabtributeName = "CUSTOMER_NUMBER";
            if (slabtributeName == "CUST_PART") slabtributeName = "CUSTOMER_PART";
            if (slabtributeName == "CUST_PURCHASE_ORDER") slabtributeName = "CUSTOMER_PURCHASE_ORDER";
            if (slabtributeName == "ORDER_LINE") slabtributeName = "CUSTOMER_PENDING_ORDER_LINE";
            if (slabtributeName == "PENDING_ORDER_LINE") slabtributeName = "CUSTOMER_PENDING_ORDER_LINE";
            // Two old spellings map to the same current name.
            if (slabtributeName == "LOT_NUMBER" || slabtributeName == "CUSTOMER_LOT_NUMBER") slabtributeName = "CUSTOMER_LOT_NUM";
            if (slabtributeName == "NOTES") slabtributeName = "CUSTOMER_NOTES";
            if (slabtributeName == "PURCHASE_ORDER") slabtributeName = "CUSTOMER_PURCHASE_ORDER";
            if (slabtributeName == "CUSTOMER_ORDER") slabtributeName = "CUSTOMER_PURCHASE_ORDER";
            if (slabtributeName == "CUSTOMER_ENGRAVING") slabtributeName = "MISC_MARKER_ENGRAVING";
            if (slabtributeName == "CUSTOMER_PART_DESC" || slabtributeName == "CUSTOM_PART_DESCRIPTION") slabtributeName = "CUSTOMER_PART_DESCRIPTION";
            if (slabtributeName == "CUSTOMER_ID") slabtributeName = "BATCH_ID";
            if (slabtributeName == "CUSTOMER_VENDOR") slabtributeName = "MATERIAL_VENDOR";
            if (slabtributeName == "LENGTH") slabtributeName = "PRODUCT_LENGTH";
            if (slabtributeName == "WIDTH") slabtributeName = "PRODUCT_WIDTH";
            if (slabtributeName == "INSTALLED_PART_IDENTIFICATION") slabtributeName = "INSTALLED_PART_NUMBER";
            return slabtributeName;
        }

        public SlabtributeDef GetSlabtributeDef(string id)
        {
            // Exact, case-sensitive match that returns null when nothing matches. SingleOrDefault
            // throws InvalidOperationException if two definitions share a name; the merge avoids
            // this by updating a name already present instead of adding it again.
            return SlabtributeDefinitionsWithChoices.Where(def => def.Name == id).SingleOrDefault();
        }

        public List<SlabtributeDef> GetSlabtributeList(bool isOIMInternal, Slabtribute.FieldTypes fType)
        {
            // Builds a new list in the set's order that holds the same definition objects. For
            // example, isOIMInternal false with fType Date keeps only non-internal Date
            // definitions, and true with All returns every definition.
            List<SlabtributeDef> inType = new List<SlabtributeDef>();
            foreach (SlabtributeDef def in SlabtributeDefinitionsWithChoices)
            {
                // Internal-only definitions are hidden unless the caller is internal.
                // FieldTypes.All disables the type filter.
                if (!isOIMInternal && def.OimInternal) continue;
                if (fType != Slabtribute.FieldTypes.All && def.FieldType != fType) continue;

                inType.Add(def);
            }

            return inType;
        }

        public List<SlabtributeDef> GetCustomSlabtributeList(Slabtribute.FieldTypes fType)
        {
            // Unlike the other filters there is no OimInternal check, so internal custom
            // definitions are included.
            return SlabtributeDefinitionsWithChoices.Where(def => def.Custom && (fType == Slabtribute.FieldTypes.All || def.FieldType == fType)).ToList();
        }

        public List<SlabtributeDef> GetSlabtributeListNoReadOnly(bool isOIMInternal, Slabtribute.FieldTypes fType)
        {
            // Same filters as GetSlabtributeList, with read-only definitions also dropped.
            List<SlabtributeDef> inType = new List<SlabtributeDef>();
            foreach (SlabtributeDef def in SlabtributeDefinitionsWithChoices)
            {
                if (!isOIMInternal && def.OimInternal) continue;
                if (fType != Slabtribute.FieldTypes.All && def.FieldType != fType) continue;
                if (def.ReadOnly) continue;

                inType.Add(def);
            }

            return inType;
        }

        /// <summary>
        /// A mechanism to convert from a slabtribute definition to a slabtribute instance.
        /// There are rules concerning this behavior, but we believe this is where it should live.
        /// </summary>
        public static SlabtributeData ConvertToData(SlabtributeDef def)
        {
            // Each call passes a new empty SlabData, so data objects built from the same
            // definition share no SlabData.
            return def.Intializer(new SlabData());
        }

        public List<SlabtributeData> BuildSlabtributeList()
        {
            List<SlabtributeData> prepareNewFromDefinitions = new List<SlabtributeData>();
            // One data object per definition, in list order, including internal and read-only
            // definitions.
            foreach (SlabtributeDef def in SlabtributeDefinitionsWithChoices) prepareNewFromDefinitions.Add(ConvertToData(def));

            return prepareNewFromDefinitions;
        }

        public static void UpdateDefs(ref List<SlabtributeData> target)
        {
            // Each call builds a fresh set against the current print database, holding the
            // defaults plus that database's overrides.
            GallevanDBDataContext datacontext = new GallevanDBDataContext(GetCurrentPrintConnectionString());
            SlabtributeDefinitionSet dataCache = new SlabtributeDefinitionSet(datacontext);
            // Assigns a new list to the caller's variable through ref, so the list it held before
            // is left unmodified.
            target = dataCache.BuildSlabtributeList();
        }

        /// <summary>
        /// Merges slabtribute definitions outside the slabtribute library into
        /// the current slabtribute definition set for this class.
        /// </summary>
        public void MergeSlabtributeDefList(List<SlabtributeDef> merge)
        {
            // A null merge list throws before any change is made.
            if (merge == null) throw new ArgumentNullException("merge");
            // A null working list is replaced by an empty one so that items can be appended.
            if (SlabtributeDefinitionsWithChoices == null) SlabtributeDefinitionsWithChoices = new List<SlabtributeDef>();

            foreach (var mergeTo in merge)
            {
                // The name is rewritten on the caller's own object before the lookup, so a legacy
                // name stored in the database merges with its current definition.
                mergeTo.Name = UpgradeSlabtributeName(mergeTo.Name);

                var definitionToUpdate = GetSlabtributeDef(mergeTo.Name);
                if (definitionToUpdate == null)
                {
                    // The incoming object itself is stored, not a copy. A later item in the same
                    // merge with this name then updates it instead of adding a second entry.
                    SlabtributeDefinitionsWithChoices.Add(mergeTo);
                    continue;
                }

                // The existing object is kept and every setting except Name is overwritten, so
                // references already held to it see the database values.
                definitionToUpdate.UpdateIntializer(mergeTo.Intializer);
                definitionToUpdate.IsCopy = false;
                definitionToUpdate.DisplayName = mergeTo.DisplayName;
                definitionToUpdate.OimInternal = mergeTo.OimInternal;
                definitionToUpdate.ReadOnly = mergeTo.ReadOnly;
                definitionToUpdate.CodeType = mergeTo.CodeType;
                definitionToUpdate.StatusItem = mergeTo.StatusItem;
                definitionToUpdate.SpecMarker = mergeTo.SpecMarker;
                definitionToUpdate.MapDataItem = mergeTo.MapDataItem;
                definitionToUpdate.FieldType = mergeTo.FieldType;
                definitionToUpdate.DefaultValue = mergeTo.DefaultValue;
                definitionToUpdate.Special = mergeTo.Special;
                definitionToUpdate.Custom = mergeTo.Custom;
                // Choices are rebuilt as new SlabtributeChoice objects, so the merged definition
                // shares no choice objects with the merge list. An empty incoming choice list
                // leaves the definition with no choices.
                definitionToUpdate.Choices.Clear();
                foreach (SlabtributeChoice c in mergeTo.Choices) definitionToUpdate.Choices.Add(new SlabtributeChoice(c.Choice, c.ToolTip, c.SelectorDisplay));
            }
        }

        public void ClearSlabtributeDefList()
        {
            // After clearing, lookups return null and a following merge appends every item.
            SlabtributeDefinitionsWithChoices.Clear();
        }

        /// <summary>
        /// Insert or update the stored choices of the given slabtribute.
        /// </summary>
        /// <param name="target">The slabtribute whose choices are stored.</param>
        /// <returns>True when done.</returns>
        public bool UpdateSlabtributeChoices(SlabtributeDef target)
        {
            GallevanDBDataContext database = new GallevanDBDataContext(GetCurrentPrintConnectionString());
            // This query is deferred and runs again each time First() is called below. It needs at
            // least one stored definition named target.Name, because First() throws
            // InvalidOperationException when there is none.
            IQueryable<SlabtributeDefinition> existingDefinitions = database.SlabtributeDefinitions.Where(d => d.Name.Equals(target.Name));

            foreach (SlabtributeChoice c in target.Choices)
            {
                // Only the choice rows of the definition that hold the text of c are picked.
                IQueryable<ServiceContracts.SlabtributeChoice> existingChoices = database.SlabtributeChoices.Where(choice => choice.SlabtributeDefinition.DefinitionID.Equals(existingDefinitions.First().DefinitionID) && choice.Choice.Equals(c.Choice));
                if (existingChoices.Count() > 0)
                {
                    foreach (ServiceContracts.SlabtributeChoice existingChoice in existingChoices)
                    {
                        // A stored row of the choice takes its tooltip; SelectorDisplay is set
                        // only on new rows.
                        existingChoice.Choice = c.Choice;
                        existingChoice.ToolTip = c.ToolTip;
                        // Each change is submitted immediately, one round trip per updated row.
                        database.SubmitChanges();
                    }
                }
                else
                {
                    ServiceContracts.SlabtributeChoice newChoice = new ServiceContracts.SlabtributeChoice { Choice = c.Choice, SelectorDisplay = c.SelectorDisplay, ToolTip = c.ToolTip };
                    existingDefinitions.First().SlabtributeChoices.Add(newChoice);
                    database.SubmitChanges();
                }
            }

            database.Dispose();
            // True whenever the loop completes; failures surface as exceptions.
            return true;
        }

        /// <summary>
        /// A user may have edited the database string bypassing the SDK or Gallevan Order Entry.
        /// This will ensure the grouping and definition within 
        /// </summary>
        private void MigrateDatabaseGroupings(GallevanDBDataContext database, IQueryable<SlabtributeDefinition> existingDefinitions)
        {
            // Only definitions in the working list are considered, so stored rows with no matching
            // definition are left untouched.
            foreach (SlabtributeDef def in SlabtributeDefinitionsWithChoices)
            {
                IQueryable<SlabtributeDefinition> checkExistance = existingDefinitions.Where(e => e.Name.Equals(def.Name));
                if (checkExistance.Count() > 0)
                {
                    // The checker result picks the direction. When the connection string is
                    // reported not valid, the in-memory Internal and ReadOnly flags are written to
                    // the first stored row. When it is valid, the stored flags are read back into
                    // the definition.
                    DatabaseConnectionChecker validityCheck = new DatabaseConnectionChecker(database.Connection.ConnectionString);
                    bool isDataBaseManaged = validityCheck.ValidConnectionString;
                    validityCheck.Dispose();

                    if (!isDataBaseManaged)
                    {
                        checkExistance.First().Internal = def.OimInternal;
                        checkExistance.First().ReadOnly = def.ReadOnly;
                        database.SubmitChanges();
                    }

                    DatabaseConnectionChecker managedCheck = new DatabaseConnectionChecker(database.Connection.ConnectionString);
                    isDataBaseManaged = managedCheck.ValidConnectionString;
                    managedCheck.Dispose();

                    if (isDataBaseManaged)
                    {
                        def.OimInternal = checkExistance.First().Internal;
                        def.ReadOnly = checkExistance.First().ReadOnly;
                        database.SubmitChanges();
                    }
                }
                else
                {
                    // Settings are loaded again for each missing definition. When
                    // DoNotKeepTributeFieldsinOETributesTable is set, the new row is stored with
                    // Internal false, and the in-memory definition changes to match.
                    ApplicationSettings settings = new ApplicationSettings();
                    settings.Load();
                    if (settings.DoNotKeepTributeFieldsinOETributesTable) def.OimInternal = false;
                    // InsertOnSubmit only queues the row; it is sent by the next SubmitChanges on
                    // this context.
                    database.SlabtributeDefinitions.InsertOnSubmit(SlabtributeDef.Create(def.Name, def.OimInternal, def.ReadOnly, def.Custom));
                }
            }
        }

        #region Slabtribute Output Database (Gallevan Admin)
        List<SlabtributeQuery> QueryPageSetupMachineDatabaseData(GallevanDBDataContext database, string view)
        {
            List<SlabtributeQuery> result = null;
            // "VIEW" is matched case-insensitively through ToUpper. Anything other than exactly
            // one such definition leaves the result null.
            IOrderedQueryable<ServiceContracts.SlabtributeDefinition> viewObject = database.SlabtributeDefinitions.Where(def => def.Name.ToUpper().Equals("VIEW")).OrderBy(def => def.Ordinal);
            if (viewObject.Count() == 1)
            {
                // The view name is matched ignoring case, and the matching choice's tooltip holds
                // a semicolon-separated list of schema names.
                IEnumerable<string> forView = viewObject.Single().SlabtributeChoices.Where(item => item.Choice.Equals(view, StringComparison.OrdinalIgnoreCase)).Select(item => item.ToolTip);
                if (forView.Count() == 1)
                {
                    // For example, tooltip "A;B" loads the queries for "A" and then "B", appended
                    // in that order. A trailing semicolon passes an empty segment to the loader.
                    string[] segments = forView.Single().Split(';');
                    result = new List<SlabtributeQuery>();
                    foreach (string s in segments) result.AddRange(SlabLib.DataBaseTableLoader.LoadQueryFromAdministrationSchema(s));
                }
            }
            // Returns null, not an empty list, when the view definition or the view choice is
            // missing or ambiguous, so callers must check for null.
            return result;
        }
        #endregion
        
        #region Slab Data Maintenance and Boilerplate Methods

        /// <summary>
        /// Some definitions for slab tributes define alternative string mappings
        /// for integer slab tributes.
        /// </summary>
        static Slabtribute.FieldTypes ConvertIntegerToFieldType(string input)
        {
            // Unknown codes, null included, map to All, which later acts as "no type filter" and
            // not as an error.
            switch (input)
            {
                // Exact string match: "6" gives Choice, while " 6" or "06" falls to the default.
                case "1": return Slabtribute.FieldTypes.Boolean;
                case "2": return Slabtribute.FieldTypes.Text32;
                case "3": return Slabtribute.FieldTypes.Numeric;
                // Codes "3" and "4" both map to Numeric, so the resulting type cannot tell them
                // apart.
                case "4": return Slabtribute.FieldTypes.Numeric;
                case "5": return Slabtribute.FieldTypes.Date;
                case "6": return Slabtribute.FieldTypes.Choice;
                default: break;
            }

            return Slabtribute.FieldTypes.All;
        }
        #endregion
    }
}

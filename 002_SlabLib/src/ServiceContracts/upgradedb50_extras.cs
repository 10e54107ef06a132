/*
 * Finds values stored in slab attribute columns that are missing from a definition's choices and
 * adds them as choices. It also wraps SQL Server connections and commands so they are opened and
 * closed around a using block, and runs catalog queries, backups, restores, bulk copies, batch
 * scripts and view rewrites. Most SQLUtils and ViewPermissions methods pass a null command by ref
 * to a SQLConnectionOpener, which creates an owned command and closes only a connection it opened
 * itself. Commands get their text and name/value parameter pairs through SQLUtils.Command, which
 * also feeds an optional static log. Failures go through Failed, which logs the message and
 * returns false. ViewDefinition pairs a view's text with the grants read by ViewPermissions so the
 * view can be recreated elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace ServiceContracts
{
    /// <summary>
    /// Works through one data context, which it does not dispose. The column list of
    /// dbo.Slabtributes is read on first need and then kept for the lifetime of the instance.
    /// </summary>
    public class SlabtributeChoiceManagement
    {
        /// <summary>
        /// Pairs a definition name with a list of values. ScanForUnknownSlabtributeChoices fills it
        /// with values that are not yet choices, and AddChoices takes the same shape back to add
        /// them.
        /// </summary>
        public class ChoiceListItem
        {
            public String name;
            
            /// <summary>
            /// The values in the order AddChoices numbers them. AddChoices skips the item when this
            /// is null.
            /// </summary>
            public List<String> choices;
        }
        
        /// <summary>
        /// The type code of a definition whose values are chosen from its choices.
        /// </summary>
        const String ChoiceType = "6";

        /// <summary>
        /// Every query and the SubmitChanges call go through this context. It is only stored here,
        /// never disposed.
        /// </summary>
        private SlabsmithDBDataContext _dataContext;

        /// <summary>
        /// Null until the first GetSkuantitySelectedItems call, which fills it with the table's
        /// column names.
        /// </summary>
        private List<String> _slabtributeColumns;

        /// <summary>
        /// Only stores the context; no query runs until a method is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SlabtributeChoiceManagement(SlabsmithDBDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        /// <summary>
        /// The values the slabs hold for the definition: the distinct values of its column in
        /// dbo.Slabtributes (none while no slab has the column).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<String> GetSkuantitySelectedItems(SlabtributeDefinition slabtributeDefinition)
        {
            if (_slabtributeColumns == null)
            {
                _slabtributeColumns = new List<String>();
                // The context's connection may already be open. It is closed in the finally block
                // only when this code opened it, so the context's connection state is left as it
                // was found.
                System.Data.Common.DbConnection sqlCon = _dataContext.Connection;
                bool wasOpen = sqlCon.State == System.Data.ConnectionState.Open;
                if (!wasOpen)
                    sqlCon.Open();
                try
                {
                    using (System.Data.Common.DbCommand sqlCmd = sqlCon.CreateCommand())
                    {
                        // TOP 0 returns no rows, but the reader still reports every column of the
                        // table, so this reads the column names without reading any data.
                        sqlCmd.CommandText = "SELECT TOP 0 * FROM dbo.Slabtributes";
                        using (System.Data.Common.DbDataReader reader = sqlCmd.ExecuteReader())
                            for (int i = 0; i < reader.FieldCount; i++)
                                _slabtributeColumns.Add(reader.GetName(i));
                    }
                }
                finally
                {
                    if (!wasOpen)
                        sqlCon.Close();
                }
            }
            // Definition names match columns without regard to case; for example, a definition
            // "Color" finds a column "COLOR". A definition that has no column yields an empty
            // list.
            String column = _slabtributeColumns.FirstOrDefault(c => String.Equals(c, slabtributeDefinition.Name, StringComparison.OrdinalIgnoreCase));
            if (column == null)
                return new List<String>();
            // The column name goes into the SQL text rather than a parameter, so it is taken from
            // the table's own column list and passed through QuoteIdentifier.
            String quoted = SlabsmithDBDataContext.QuoteIdentifier(column);
            // NULLs are excluded here. Empty strings still come back, and
            // ScanForUnknownSlabtributeChoices drops them.
            return _dataContext.ExecuteQuery<String>("SELECT DISTINCT " + quoted + " FROM dbo.Slabtributes WHERE " + quoted + " IS NOT NULL").ToList();
        }

        /// <summary>
        /// For each choice definition, the values slabs hold that are none of its choices; only
        /// definitions with such values are listed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ChoiceListItem> ScanForUnknownSlabtributeChoices()
        {
            List<ChoiceListItem> unknown = new List<ChoiceListItem>();
            // Only definitions of ChoiceType, in Ordinal order, so the result follows definition
            // order. ToList fetches all definitions before the per-definition column queries
            // begin.
            foreach (SlabtributeDefinition definition in _dataContext.SlabtributeDefinitions.Where(d => d.Type == ChoiceType).OrderBy(d => d.Ordinal).ToList())
            {
                // Case-insensitive, so a stored "red" counts as known when a choice "Red" exists.
                HashSet<String> known = new HashSet<String>(definition.SlabtributeChoices.Select(c => c.Choice), StringComparer.OrdinalIgnoreCase);
                // For example, stored values {"Red", "", "Teal"} with choices {"RED"} give
                // ["Teal"]. The empty value is dropped and "Red" is known.
                List<String> values = GetSkuantitySelectedItems(definition).Where(v => v.Length > 0 && !known.Contains(v)).ToList();
                // Definitions with nothing unknown are left out of the result entirely.
                if (values.Count > 0)
                    unknown.Add(new ChoiceListItem { name = definition.Name, choices = values });
            }
            return unknown;
        }

        /// <summary>
        /// Adds the listed values as choices of the named definitions, after their last choice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddChoices(List<ChoiceListItem> choices)
        {
            foreach (ChoiceListItem item in choices)
            {
                // An item that names no definition, or whose choices are null, is skipped without
                // error.
                SlabtributeDefinition definition = _dataContext.SlabtributeDefinitions.FirstOrDefault(d => d.Name == item.name);
                if (definition == null || item.choices == null)
                    continue;
                // Takes the highest existing ordinal, with a null ordinal counted as 0, or -1 when
                // there are no choices, so new choices continue after it. For example, ordinals 2,
                // 5 and null give 5, and two new choices get 6 and 7. With no choices, the first
                // new one gets 0.
                int ordinal = definition.SlabtributeChoices.Select(c => c.Ordinal ?? 0).DefaultIfEmpty(-1).Max();
                foreach (String choice in item.choices)
                    definition.SlabtributeChoices.Add(new SlabtributeChoice { Choice = choice, Ordinal = ++ordinal });
            }
            // A single SubmitChanges call, made after every item is handled, sends all the new
            // choices together.
            _dataContext.SubmitChanges();
        }
    }
    
    
    /// <summary>
    /// Makes sure a connection is open, and optionally that a command exists, for the span of a
    /// using block. On Dispose it undoes only what it did: it disposes a command it created, closes
    /// a connection it opened or built, and disposes a connection it built. Nested helpers can
    /// therefore share one open connection, because an inner opener finds it open and leaves it
    /// open.
    /// </summary>
    public class SQLConnectionOpener : IDisposable
    {
        /// <summary>
        /// Set on the first Dispose, so later calls do nothing.
        /// </summary>
        private bool _disposed;
        private SqlConnection _sqlCon;
        /// <summary>
        /// True when a constructor built the connection itself. Close and Dispose then always act
        /// on it.
        /// </summary>
        private bool _ownsConnection;
        /// <summary>
        /// True only when the constructor found the connection not open and opened it.
        /// </summary>
        private bool _openedConnection;
        /// <summary>
        /// True when this opener created _sqlCmd. The SqlCmd setter clears it, so an assigned
        /// command is not disposed here.
        /// </summary>
        private bool _ownsCommand;
        private SqlCommand _sqlCmd;
        
        /// <summary>
        /// The chained constructor opens the new connection and creates a command before this body
        /// runs. Both are handed back through the out parameters, and disposing the opener closes
        /// and disposes them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SQLConnectionOpener(String connectionString, out SqlConnection sqlCon, out SqlCommand sqlCmd)
            : this(new SqlConnection(connectionString), true)
        {
            _ownsConnection = true;
            sqlCon = _sqlCon;
            sqlCmd = _sqlCmd;
        }

        /// <summary>
        /// Opens the database of the connection parameters, with a data context over it.
        /// </summary>
        public SQLConnectionOpener(SlabsmithDBDataContext.ConnectionParameters connection)
            : this(new SqlConnection(connection.Connection.ConnectionString))
        {
            // This constructor creates no command, so SqlCmd stays null until it is set.
            _ownsConnection = true;
        }

        /// <summary>
        /// Built over _sqlCon on the first use of db, so it shares this opener's connection.
        /// Dispose leaves it alone.
        /// </summary>
        GallevanDBDataContext _db;

        /// <summary>
        /// The data context over this connection, made when first asked for.
        /// </summary>
        public GallevanDBDataContext db
        {
            get { return _db ?? (_db = new GallevanDBDataContext(_sqlCon)); }
        }

        /// <summary>
        /// Goes through db, so the first use creates the context.
        /// </summary>
        public IQueryable<SlabBrowserView> SlabBrowserViews
        {
            get { return db.SlabBrowserViews; }
        }

        /// <summary>
        /// Lets an opener be passed where a GallevanDBDataContext is expected. The context is
        /// created on the first such use.
        /// </summary>
        public static implicit operator GallevanDBDataContext(SQLConnectionOpener opener)
        {
            return opener.db;
        }
        
        /// <summary>
        /// The entry point most helpers use. With a null sqlCmd, the chained constructor creates an
        /// owned command and hands it back through the ref. A command that is passed in is adopted
        /// without ownership and survives Dispose. For example, SQLUtils.Scalar passes null and
        /// gets a new command that is disposed when its using block ends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SQLConnectionOpener(SqlConnection sqlCon, ref SqlCommand sqlCmd)
            : this(sqlCon, sqlCmd == null)
        {
            if (sqlCmd == null)
                sqlCmd = _sqlCmd;
            else
                _sqlCmd = sqlCmd;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SQLConnectionOpener(SqlConnection sqlCon, bool createCommand = false)
        {
            _sqlCon = sqlCon;
            // Opens only when the connection is not already Open. A connection that was already
            // open stays open after Dispose unless this opener built it.
            if (sqlCon.State != System.Data.ConnectionState.Open)
            {
                sqlCon.Open();
                _openedConnection = true;
            }
            // Without createCommand, no command exists until SqlCmd is set or the ref constructor
            // hands one over.
            if (createCommand)
            {
                _sqlCmd = sqlCon.CreateCommand();
                _ownsCommand = true;
            }
        }
        
        public SqlConnection SqlCon {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _sqlCon;
            }
        }

        public SqlCommand SqlCmd {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _sqlCmd;
            }

            // An assigned command is treated as the caller's, so Dispose will not dispose it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                _sqlCmd = value;
                _ownsCommand = false;
            }
        }

        /// <summary>
        /// Closes the connection if this opener opened it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            // Leaves a connection that came in already open alone. Dispose calls this again, and
            // closing an already closed SqlConnection does nothing.
            if (_openedConnection || _ownsConnection)
                _sqlCon.Close();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The disposing flag is not looked at by Dispose(bool).
            Dispose(true);
        }
        
        public bool Disposed {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _disposed;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;
            // The command is disposed before the connection is closed and, when this opener built
            // it, disposed.
            if (_ownsCommand && _sqlCmd != null)
                _sqlCmd.Dispose();
            Close();
            // A connection passed in is closed at most, never disposed, so the caller can open it
            // again.
            if (_ownsConnection)
                _sqlCon.Dispose();
        }
    }
    
    
    public partial class SQLUtils
    {
        /// <summary>
        /// The kinds of object an extended property can belong to. BuildExtendedPropertyArguments
        /// puts View and Table at schema level, Role at USER level, and Database at no level.
        /// </summary>
        public enum DBObjectType
        {
            Database,
            View,
            Table,
            Role
        }
        
        /// <summary>
        /// Four flags that GetPermissionsForCurrentUser fills from the INSERT, SELECT, UPDATE and
        /// DELETE checks.
        /// </summary>
        public class Permissions
        {
            private bool _create;
            
            private bool _read;
            
            private bool _update;
            
            private bool _delete;
            
            public bool Create {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return _create;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                    _create = value;
                }
            }

            public bool Read {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return _read;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                    _read = value;
                }
            }

            public bool Update {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return _update;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                    _update = value;
                }
            }

            public bool Delete {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return _delete;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                    _delete = value;
                }
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Reset()
            {
                // Clears all four flags at once.
                _create = _read = _update = _delete = false;
            }
        }
        
        /// <summary>
        /// Static text of logged commands and errors for every caller. It grows only while _logging
        /// is true, is read through Log, and is emptied by ClearLog.
        /// </summary>
        static private StringBuilder _log = new StringBuilder();
        
        /// <summary>
        /// False until ClearLog(true) or the Logging setter turns it on.
        /// </summary>
        static private bool _logging;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool BackupDatabase(String connectionNoCatalog, String databaseName, String targetFile)
        {
            // BACKUP accepts variables for both the database and the file, so both are passed as
            // parameters. WITH INIT overwrites the backup sets already in the file. The statement
            // runs on a connection of its own through Execute.
            return Execute(connectionNoCatalog, "BACKUP DATABASE @database TO DISK = @file WITH INIT", "@database", databaseName, "@file", targetFile);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool RemoveDatabase(String connectionNoCatalog, String database, bool forceConnectionsClosed)
        {
            // Forcing ends the other connections, the pooled ones of this program included.
            String quoted = SlabsmithDBDataContext.QuoteIdentifier(database);
            // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and ends the other sessions. If that
            // fails, the drop is never tried.
            if (forceConnectionsClosed && !Execute(connectionNoCatalog, "ALTER DATABASE " + quoted + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE"))
                return false;
            if (forceConnectionsClosed)
                SqlConnection.ClearAllPools();
            // DROP DATABASE takes no variable, so the quoted name is put into the text.
            return Execute(connectionNoCatalog, "DROP DATABASE " + quoted);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool DatabaseExists(String connectionDatabase)
        {
            // The database named in Initial Catalog is looked up from master instead, so the check
            // works even when that database does not exist. For example, Initial Catalog=Shop
            // queries master's sys.databases for the name Shop.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionDatabase);
            String database = builder.InitialCatalog;
            builder.InitialCatalog = "master";
            using (SqlConnection sqlCon = new SqlConnection(builder.ConnectionString))
                return Convert.ToInt32(Scalar(sqlCon, "SELECT COUNT(*) FROM sys.databases WHERE name = @database", "@database", database)) > 0;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetImmediateChildrenViews(SqlConnection sqlCon, SqlCommand existingCommand, String parent, bool withSchemaName = false)
        {
            String name = parent;
            String schema = SplitSchema(ref name);
            using (new SQLConnectionOpener(sqlCon, ref existingCommand))
                return ReadNames(Command(existingCommand, "SELECT DISTINCT VIEW_SCHEMA, VIEW_NAME FROM INFORMATION_SCHEMA.VIEW_TABLE_USAGE WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @name",
                    "@schema", schema, "@name", name), withSchemaName);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetDependentViews(SqlConnection sqlCon, String masterView, bool withSchemaName = false, SqlCommand existingCommand = null)
        {
            // Every view that depends on the master view, directly or through others; each once,
            // nearer ones first.
            List<String> dependents = new List<String>();
            // A breadth-first walk: i = -1 expands masterView itself, then each view found, while
            // the list grows. The Contains check keeps repeats out and ends the walk. For example,
            // if A is used by B and C, and B is used by C, step -1 adds B and C, and step 0 finds
            // C already present, giving [B, C]. Names carry their schemas during the walk so
            // same-named views in different schemas stay apart.
            for (int i = -1; i < dependents.Count; i++)
                foreach (String child in GetImmediateChildrenViews(sqlCon, existingCommand, i < 0 ? masterView : dependents[i], true))
                    if (!dependents.Contains(child, StringComparer.OrdinalIgnoreCase))
                        dependents.Add(child);
            // Schemas are stripped only after the walk, which needs them for its lookups.
            if (!withSchemaName)
                for (int i = 0; i < dependents.Count; i++)
                {
                    String name = dependents[i];
                    SplitSchema(ref name);
                    dependents[i] = name;
                }
            return dependents;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String SplitSchema(ref String view)
        {
            // "schema.view" or "[schema].[view]" leaves the bare view name and returns the
            // schema; a name without one is in dbo.
            view = DitchBrackets(view);
            // For example, "[sales].[v1]" becomes "sales.v1", so "sales" is returned and "v1" is
            // left in view.
            int dot = view.IndexOf('.');
            if (dot < 0)
                return "dbo";
            String schema = view.Substring(0, dot);
            view = view.Substring(dot + 1);
            return schema;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool StoredProcedureExists(SqlConnection sqlConnection, String storedProcedureName)
        {
            String name = storedProcedureName;
            String schema = SplitSchema(ref name);
            // Counts matching ROUTINES rows. INFORMATION_SCHEMA only lists objects the current
            // user has some permission on, so an unviewable procedure counts as missing.
            return Convert.ToInt32(Scalar(sqlConnection, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_SCHEMA = @schema AND ROUTINE_NAME = @name",
                "@schema", schema, "@name", name)) > 0;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ViewExists(SqlConnection sqlConnection, String view)
        {
            String name = view;
            String schema = SplitSchema(ref name);
            // The same check against INFORMATION_SCHEMA.VIEWS.
            return Convert.ToInt32(Scalar(sqlConnection, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @name",
                "@schema", schema, "@name", name)) > 0;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetViewableViews(SqlConnection sqlConnection, String schema = null)
        {
            // The views the user may read; without a schema, every schema's, named with it.
            SqlCommand command = null;
            // Command turns a null schema into DBNull, so "@schema IS NULL" matches every schema.
            // HAS_PERMS_BY_NAME checks SELECT on each view's quoted name. Names include the schema
            // only when no schema was asked for.
            using (new SQLConnectionOpener(sqlConnection, ref command))
                return ReadNames(Command(command, "SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS WHERE (@schema IS NULL OR TABLE_SCHEMA = @schema)"
                    + " AND HAS_PERMS_BY_NAME(CONCAT(QUOTENAME(TABLE_SCHEMA), '.', QUOTENAME(TABLE_NAME)), 'OBJECT', 'SELECT') = 1 ORDER BY TABLE_SCHEMA, TABLE_NAME",
                    "@schema", schema), schema == null);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private bool ViewUsesColumns(SqlConnection sqlCon, String view, String parent, List<String> deletedColumns)
        {
            String name = view, parentName = parent;
            String schema = SplitSchema(ref name), parentSchema = SplitSchema(ref parentName);
            SqlCommand command = null;
            using (new SQLConnectionOpener(sqlCon, ref command))
                return ReadNames(Command(command, "SELECT VIEW_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.VIEW_COLUMN_USAGE WHERE VIEW_SCHEMA = @schema AND VIEW_NAME = @name AND TABLE_SCHEMA = @parentSchema AND TABLE_NAME = @parent",
                    "@schema", schema, "@name", name, "@parentSchema", parentSchema, "@parent", parentName), false).Intersect(deletedColumns.Select(DitchBrackets), StringComparer.OrdinalIgnoreCase).Any();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool RemoveColumns(SqlConnection sqlCon, SqlCommand sqlCommand, String view, String parent, List<String> deletedColumns, Dictionary<String, String> queries, String columnDef = null)
        {
            // The view loses each select item that names a deleted column of its parent; the
            // views that use what it loses lose that in turn, before it is altered, while their
            // columns still bind. columnDef, when given, is a select item the view gets in place
            // of the ones it loses. queries receives each altered view's new definition.
            try
            {
                using (new SQLConnectionOpener(sqlCon, ref sqlCommand))
                {
                    // A view that reads none of the deleted columns is left unchanged and reported
                    // as success, which ends the recursion down this branch.
                    if (!ViewUsesColumns(sqlCon, view, parent, deletedColumns))
                        return true;
                    String name = view;
                    String schema = SplitSchema(ref name);
                    String definition = ViewDefinition.Read(sqlCon, schema, name);
                    int start, end;
                    // items holds the raw text of each top-level select item. start and end bound
                    // that list inside definition.
                    List<String> items = SelectList(definition, out start, out end);
                    HashSet<String> deleted = new HashSet<String>(deletedColumns.Select(DitchBrackets), StringComparer.OrdinalIgnoreCase);
                    // An item uses a deleted column when any bracketed name or bare word in it,
                    // with brackets stripped, is a deleted name. For example, "[Price] * 2 AS
                    // Total" uses Price through "[Price]".
                    Func<String, bool> uses = item => Regex.Matches(item, @"\[[^\]]+\]|[A-Za-z_]\w*").Cast<Match>().Any(m => deleted.Contains(DitchBrackets(m.Value)));
                    // An item's column is its alias (alias = expression, expression [AS] alias) or its last name.
                    List<String> lost = items.Where(uses).Select(item => DitchBrackets(Regex.Match(item, @"^\s*(\[[^\]]+\]|\w+)\s*=(?!=)|(\[[^\]]+\]|\w+)\s*$").Value.TrimEnd('=', ' ', '\t', '\r', '\n').Trim())).ToList();
                    List<String> kept = items.Where(item => !uses(item)).Select(item => item.Trim()).ToList();
                    // The replacement item goes at the end of the rebuilt list.
                    if (columnDef != null)
                        kept.Add(columnDef);
                    // Recursive calls pass no columnDef and share the queries map. The first child
                    // that fails stops this call with false. Children altered before that point
                    // keep their new definitions.
                    foreach (String child in GetImmediateChildrenViews(sqlCon, sqlCommand, view, true))
                        if (!RemoveColumns(sqlCon, sqlCommand, child, view, lost, queries))
                            return false;
                    // Only the first CREATE VIEW before the list becomes ALTER VIEW, and $1 keeps
                    // the original spacing and VIEW. The text after the list resumes at FROM. For
                    // example, "CREATE VIEW v AS SELECT a, b FROM t" with b deleted becomes "ALTER
                    // VIEW v AS SELECT a FROM t".
                    String script = new Regex(@"\bCREATE(\s+VIEW)\b", RegexOptions.IgnoreCase).Replace(definition.Substring(0, start), "ALTER$1", 1)
                        + " " + String.Join(", ", kept) + " " + definition.Substring(end);
                    Command(sqlCommand, script).ExecuteNonQuery();
                    // Keyed by the view name as it was passed in. A later rewrite of the same view
                    // replaces the earlier script.
                    queries[view] = script;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, SQL errors included, is logged and reported as false.
                return Failed("RemoveColumns", ex);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String DitchBrackets(String item)
        {
            // Removes every [ and ] so that quoted and bare names compare equal.
            return item.Replace("[", "").Replace("]", "");
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DitchBrackets(ref String item)
        {
            // Same as the other overload, but writes the result back into the caller's variable.
            item = DitchBrackets(item);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetColumns(SqlConnection connection, String table)
        {
            String name = table;
            String schema = SplitSchema(ref name);
            SqlCommand command = null;
            using (new SQLConnectionOpener(connection, ref command))
                return ReadNames(Command(command, "SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @name ORDER BY ORDINAL_POSITION",
                    "@schema", schema, "@name", name), false);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool CopyDatabase(String connectionStringNoCatalog, String source, String target, bool overwrite)
        {
            // A backup of the source restored under the target's name, its files beside the
            // source's; an existing target is removed first when it may be overwritten.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionStringNoCatalog) { InitialCatalog = target };
            // An existing target ends the copy with false unless overwrite is set and the forced
            // removal succeeds.
            if (DatabaseExists(builder.ConnectionString) && !(overwrite && RemoveDatabase(connectionStringNoCatalog, target, true)))
                return false;
            Dictionary<String, String> locations;
            using (SqlConnection sqlCon = new SqlConnection(connectionStringNoCatalog))
                locations = GetDBLocations(sqlCon, source);
            // No files means the source was not found on the server.
            if (locations.Count == 0)
                return false;
            // The backup file goes in the folder of the first listed source file, named after the
            // target. BACKUP writes the path on the server's side.
            String backup = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(locations.Values.First()), target + ".bak");
            if (!BackupDatabase(connectionStringNoCatalog, source, backup))
                return false;
            List<object> parameters = new List<object> { "@target", target, "@file", backup };
            StringBuilder moves = new StringBuilder();
            foreach (KeyValuePair<String, String> file in locations)
            {
                String fileName = System.IO.Path.GetFileName(file.Value);
                // Replaces the source name in each file name with the target name, ignoring case;
                // "$" is doubled so the target is inserted literally. For example, with source
                // "Shop" and target "ShopCopy", "Shop_log.ldf" becomes "ShopCopy_log.ldf".
                // "data1.mdf" contains no source name, so it becomes "ShopCopy_data1.mdf".
                String moved = Regex.Replace(fileName, Regex.Escape(source), target.Replace("$", "$$"), RegexOptions.IgnoreCase);
                if (moved == fileName)
                    moved = target + "_" + fileName;
                // parameters.Count serves as a unique suffix. It is 4 for the first file, giving
                // @logical4 and @physical4, and the list grows by 4 per file, so the next file
                // uses 8.
                moves.AppendFormat(", MOVE @logical{0} TO @physical{0}", parameters.Count);
                parameters.AddRange(new object[] { "@logical" + parameters.Count, file.Key, "@physical" + parameters.Count, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file.Value), moved) });
            }
            // The MOVE clauses put the copy's files beside the source's under new names, so they
            // do not collide with the source's own files.
            return Execute(connectionStringNoCatalog, "RESTORE DATABASE @target FROM DISK = @file WITH RECOVERY" + moves, parameters.ToArray());
        }
        
        static public String Log {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _log.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void ClearLog(bool enableLogging = false)
        {
            // Calling this without an argument also turns logging off.
            _log.Clear();
            _logging = enableLogging;
        }
        
        static public bool Logging {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _logging;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                _logging = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void LogCommand(SqlCommand cmd)
        {
            // Parameters are written first as "-- name = value" comment lines and then the text,
            // so the log reads as a script with its values noted.
            if (!_logging)
                return;
            foreach (SqlParameter parameter in cmd.Parameters)
                _log.AppendFormat("-- {0} = {1}", parameter.ParameterName, parameter.Value).AppendLine();
            LogCommand(cmd.CommandText);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void LogCommand(String command)
        {
            if (_logging)
                _log.AppendLine(command);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private bool IsBatchSeparator(String line)
        {
            // Only a line holding nothing but GO, in any case, counts; "GO 5" or "GO -- note" do
            // not.
            return line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool RunScript(SqlConnection sqlCon, String scriptContents, bool continueOnError = false, ScriptStatus scriptStatus = null)
        {
            // Each batch runs on its own; a failing one ends the script unless continueOnError.
            bool succeeded = true;
            SqlCommand command = null;
            // One command on one connection serves every batch.
            using (new SQLConnectionOpener(sqlCon, ref command))
                foreach (String batch in SplitScript(scriptContents))
                    try
                    {
                        Command(command, batch).ExecuteNonQuery();
                        // Counts batches that ran, not individual statements.
                        if (scriptStatus != null)
                            scriptStatus.StatementsRun++;
                    }
                    catch (SqlException ex)
                    {
                        // Only SqlException is caught; any other exception leaves the method. Once
                        // a batch has failed, succeeded stays false even if later batches run
                        // under continueOnError. LastError keeps the most recent message.
                        succeeded = Failed("RunScript", ex);
                        if (scriptStatus != null)
                            scriptStatus.LastError = ex.Message;
                        if (!continueOnError)
                            break;
                    }
            return succeeded;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private List<String> SplitScript(String scriptContents)
        {
            List<String> batches = new List<String>();
            StringBuilder batch = new StringBuilder();
            // The added "\nGO" flushes the last batch. Each line loses its '\r' and is re-added
            // with AppendLine. Batches that are only whitespace are dropped, so "A\nGO\n\nGO\nB"
            // gives two batches, A and B.
            foreach (String line in (scriptContents + "\nGO").Split('\n'))
                if (!IsBatchSeparator(line))
                    batch.AppendLine(line.TrimEnd('\r'));
                else
                {
                    if (batch.ToString().Trim().Length > 0)
                        batches.Add(batch.ToString());
                    batch.Clear();
                }
            return batches;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private String BuildExtendedPropertyArguments(String dbObject, DBObjectType dbObjectType, String property, String value)
        {
            // The arguments of sp_addextendedproperty (with a value) or of
            // fn_listextendedproperty (without); the names are parameters (ExtendedPropertyValues).
            List<String> arguments = new List<String> { "@name" };
            // sp_addextendedproperty takes the value second. fn_listextendedproperty has no value
            // argument.
            if (value != null)
                arguments.Add("@value");
            // Level 0 is USER for a role and SCHEMA otherwise. Level 1 names the view or table. A
            // database gets no levels.
            if (dbObjectType == DBObjectType.Role)
                arguments.AddRange(new[] { "N'USER'", "@object" });
            else if (dbObjectType != DBObjectType.Database)
                arguments.AddRange(new[] { "N'SCHEMA'", "@schema", dbObjectType == DBObjectType.View ? "N'VIEW'" : "N'TABLE'", "@object" });
            // fn_listextendedproperty takes exactly seven arguments, so unused levels are padded
            // with NULL. For a view, this gives "@name, N'SCHEMA', @schema, N'VIEW', @object,
            // NULL, NULL". With a value, the procedure's omitted level arguments are simply left
            // off.
            while (value == null && arguments.Count < 7)
                arguments.Add("NULL");
            return String.Join(", ", arguments);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String GetExtendedProperty(String dbObject, DBObjectType dbObjectType, String property, SqlConnection sqlCon, SqlCommand sqlCommand = null)
        {
            using (new SQLConnectionOpener(sqlCon, ref sqlCommand))
            {
                object value = Command(sqlCommand, "SELECT value FROM fn_listextendedproperty(" + BuildExtendedPropertyArguments(dbObject, dbObjectType, property, null) + ")",
                    ExtendedPropertyValues(dbObject, property, null)).ExecuteScalar();
                // A missing property returns no row, so ExecuteScalar gives null and the method
                // returns null. Any found value is returned as its string form.
                return value == null || value is DBNull ? null : Convert.ToString(value);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private void RunExtendedPropertyProcedure(String dbObject, DBObjectType dbObjectType, String property, String value, SqlCommand sqlCommand, String procedure)
        {
            // The procedure name is put into the EXEC text; the names and value travel as
            // parameters from ExtendedPropertyValues.
            Command(sqlCommand, "EXEC " + procedure + " " + BuildExtendedPropertyArguments(dbObject, dbObjectType, property, value), ExtendedPropertyValues(dbObject, property, value)).ExecuteNonQuery();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool SetExtendedProperty(String dbObject, DBObjectType dbObjectType, String property, String value, SqlConnection sqlCon, SqlCommand sqlCommand = null)
        {
            try
            {
                // Reads first, on the same command: if there is no current value the property is
                // added, otherwise it is updated.
                using (new SQLConnectionOpener(sqlCon, ref sqlCommand))
                    RunExtendedPropertyProcedure(dbObject, dbObjectType, property, value, sqlCommand,
                        GetExtendedProperty(dbObject, dbObjectType, property, sqlCon, sqlCommand) == null ? "sys.sp_addextendedproperty" : "sys.sp_updateextendedproperty");
                return true;
            }
            catch (Exception ex)
            {
                return Failed("SetExtendedProperty", ex);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String GetViewDescription(String view, SqlConnection sqlCon, SqlCommand sqlCommand = null)
        {
            // MS_Description is the extended property SQL Server tools show as an object's
            // description.
            return GetExtendedProperty(view, DBObjectType.View, "MS_Description", sqlCon, sqlCommand);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool GetPermissionForCurrentUser(SqlConnection sqlCon, SqlCommand existingCommand, String securable, String securableClass, String permission)
        {
            // HAS_PERMS_BY_NAME returns 1, 0, or NULL when the securable or permission is not
            // recognized. The "as int? == 1" test makes both 0 and NULL false.
            using (new SQLConnectionOpener(sqlCon, ref existingCommand))
                return Command(existingCommand, "SELECT HAS_PERMS_BY_NAME(@securable, @class, @permission)", "@securable", securable, "@class", securableClass, "@permission", permission)
                    .ExecuteScalar() as int? == 1;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Permissions GetPermissionsForCurrentUser(SqlConnection sqlCon, SqlCommand existingCommand, String objectName)
        {
            // Four separate queries, sharing existingCommand when one is given.
            Permissions permissions = new Permissions();
            permissions.Create = GetPermissionForCurrentUser(sqlCon, existingCommand, objectName, "OBJECT", "INSERT");
            permissions.Read = GetPermissionForCurrentUser(sqlCon, existingCommand, objectName, "OBJECT", "SELECT");
            permissions.Update = GetPermissionForCurrentUser(sqlCon, existingCommand, objectName, "OBJECT", "UPDATE");
            permissions.Delete = GetPermissionForCurrentUser(sqlCon, existingCommand, objectName, "OBJECT", "DELETE");
            return permissions;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private List<String> GetTables(SqlConnection sqlCon)
        {
            SqlCommand command = null;
            using (new SQLConnectionOpener(sqlCon, ref command))
                return ReadNames(Command(command, "SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_SCHEMA, TABLE_NAME"), true);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool TransferData(SqlConnection from, SqlConnection to)
        {
            // The rows of each table of both databases replace the target's, all or none.
            try
            {
                using (new SQLConnectionOpener(from))
                using (new SQLConnectionOpener(to))
                {
                    // Target tables are read before the transaction begins, because afterwards
                    // every command on to must be enlisted in it.
                    List<String> targets = GetTables(to);
                    using (SqlTransaction transaction = to.BeginTransaction())
                    {
                        // Tables are matched by schema-qualified name without regard to case.
                        // Tables that exist in only one database are skipped.
                        foreach (String table in GetTables(from).Where(t => targets.Contains(t, StringComparer.OrdinalIgnoreCase)))
                        {
                            SqlCommand delete = Command(to.CreateCommand(), "DELETE FROM " + QuotedName(table));
                            // The delete must be enlisted, since the connection has a pending
                            // transaction.
                            delete.Transaction = transaction;
                            delete.ExecuteNonQuery();
                            // Returning before Commit lets the transaction's disposal roll back
                            // the deletes and copies already done.
                            if (!CopyTable(from, table, to, table, transaction))
                                return false;
                        }
                        transaction.Commit();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                return Failed("TransferData", ex);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool TransferUsers(SqlConnection from, SqlConnection to)
        {
            // Adds the source rows to the target table without deleting first and without a
            // transaction.
            return CopyTable(from, "dbo.Users", to, "dbo.Users");
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private void MapColumns(SqlConnection fromCon, String tableFrom, SqlConnection toCon, String tableTo, SqlBulkCopy sbc)
        {
            // Only columns present in both tables are mapped, matched without regard to case and
            // written under the target's spelling. Source-only columns are not copied.
            List<String> targetColumns = GetColumns(toCon, tableTo);
            foreach (String column in GetColumns(fromCon, tableFrom).Where(c => targetColumns.Contains(c, StringComparer.OrdinalIgnoreCase)))
                sbc.ColumnMappings.Add(column, targetColumns.First(c => c.Equals(column, StringComparison.OrdinalIgnoreCase)));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Dictionary<String, String> GetDBLocations(SqlConnection sqlCon, String database)
        {
            // Each file of the database: its logical name and where it is.
            Dictionary<String, String> locations = new Dictionary<String, String>();
            // Keyed by logical file name. If Visit fails, the dictionary can come back empty,
            // which CopyDatabase treats as a missing source.
            ReaderDelegate add = reader => locations[reader.GetString(0)] = reader.GetString(1);
            Visit(sqlCon, "SELECT f.name, f.physical_name FROM sys.master_files f JOIN sys.databases d ON d.database_id = f.database_id WHERE d.name = @database", add, "@database", database);
            return locations;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool CopyTable(SqlConnection fromCon, String tableFrom, SqlConnection toCon, String tableTo, SqlTransaction transactionTo = null)
        {
            try
            {
                using (new SQLConnectionOpener(fromCon))
                using (new SQLConnectionOpener(toCon))
                using (SqlBulkCopy sbc = new SqlBulkCopy(toCon, SqlBulkCopyOptions.KeepIdentity, transactionTo) { DestinationTableName = QuotedName(tableTo) })
                {
                    // A connection in a transaction takes no other command, so the target's
                    // columns are then read on a connection of their own.
                    using (SqlConnection columnsCon = transactionTo == null ? null : new SqlConnection(toCon.ConnectionString))
                        MapColumns(fromCon, tableFrom, columnsCon ?? toCon, tableTo, sbc);
                    // Rows stream straight from the reader into the bulk copy, which uses the
                    // column mappings to place them.
                    using (SqlDataReader reader = Command(fromCon.CreateCommand(), "SELECT * FROM " + QuotedName(tableFrom)).ExecuteReader())
                        sbc.WriteToServer(reader);
                }
                return true;
            }
            catch (Exception ex)
            {
                return Failed("CopyTable", ex);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public int ExecuteCommand(SqlConnection sqlCon, String commandText)
        {
            SqlCommand command = null;
            using (new SQLConnectionOpener(sqlCon, ref command))
                return Command(command, commandText).ExecuteNonQuery();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ReadSqlCommandResults(String connectionString, String commandText, ReaderDelegate visitor)
        {
            // Builds, opens and disposes a connection of its own around the read.
            using (SqlConnection sqlCon = new SqlConnection(connectionString))
                return ReadSqlCommandResults(sqlCon, commandText, visitor);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ReadSqlCommandResults(SqlConnection sqlCon, String commandText, ReaderDelegate visitor)
        {
            // Returns false when the query or the visitor fails.
            return Visit(sqlCon, commandText, visitor);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public object ReadScalar(SqlConnection sqlCon, String commandText, bool skipDebugBreak = false)
        {
            try
            {
                // Returns null when the query fails. A null or DBNull result is returned as it is.
                return Scalar(sqlCon, commandText);
            }
            catch (Exception ex)
            {
                // skipDebugBreak skips Failed entirely, so such a failure is not logged either.
                if (!skipDebugBreak)
                    Failed("ReadScalar", ex);
                return null;
            }
        }

        /// <summary>
        /// The command with the text and its parameters (name, value, name, value...), logged.
        /// </summary>
        static internal SqlCommand Command(SqlCommand command, String text, params object[] parameters)
        {
            command.CommandText = text;
            command.CommandType = System.Data.CommandType.Text;
            // Parameters are cleared because one command is reused across calls.
            command.Parameters.Clear();
            // Items are read in name/value pairs; an odd last item is ignored. A null value
            // becomes DBNull, since a parameter with a null Value counts as not supplied.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
                command.Parameters.AddWithValue((String)parameters[i], parameters[i + 1] ?? DBNull.Value);
            LogCommand(command);
            return command;
        }

        static internal object Scalar(SqlConnection sqlCon, String commandText, params object[] parameters)
        {
            SqlCommand command = null;
            // Errors are not caught here; they reach the caller.
            using (new SQLConnectionOpener(sqlCon, ref command))
                return Command(command, commandText, parameters).ExecuteScalar();
        }

        static bool Visit(SqlConnection sqlCon, String commandText, ReaderDelegate visitor, params object[] parameters)
        {
            try
            {
                SqlCommand command = null;
                // The visitor is called once per row of the first result set. An exception thrown
                // by the visitor is also caught and turned into false, with the same title for
                // every caller.
                using (new SQLConnectionOpener(sqlCon, ref command))
                using (SqlDataReader reader = Command(command, commandText, parameters).ExecuteReader())
                    while (reader.Read())
                        visitor(reader);
                return true;
            }
            catch (Exception ex)
            {
                return Failed("ReadSqlCommandResults", ex);
            }
        }

        /// <summary>
        /// Runs a statement on a connection of its own; false when it fails.
        /// </summary>
        static bool Execute(String connectionString, String commandText, params object[] parameters)
        {
            try
            {
                // Failed gets commandText as its title, so the log records the statement that
                // failed.
                using (SqlConnection sqlCon = new SqlConnection(connectionString))
                {
                    SqlCommand command = null;
                    using (new SQLConnectionOpener(sqlCon, ref command))
                        Command(command, commandText, parameters).ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                return Failed(commandText, ex);
            }
        }

        static bool Failed(String title, Exception ex)
        {
            // Writes the message as a SQL comment line, only while logging. It always returns
            // false so callers can write "return Failed(...)".
            LogCommand("-- " + ex.Message);
            DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "SQLUtils " + title, ex.Message);
            return false;
        }

        /// <summary>
        /// The names the rows hold: schema (or other qualifier) then name.
        /// </summary>
        static List<String> ReadNames(SqlCommand command, bool withSchemaName)
        {
            List<String> names = new List<String>();
            // Fields 0 and 1 are read as strings; a NULL in either one throws.
            using (SqlDataReader reader = command.ExecuteReader())
                while (reader.Read())
                    names.Add(withSchemaName ? reader.GetString(0) + "." + reader.GetString(1) : reader.GetString(1));
            return names;
        }

        /// <summary>
        /// [schema].[name] of schema.name (dbo when it has no schema).
        /// </summary>
        static internal String QuotedName(String name)
        {
            // For example, "sales.v1" gives QuoteIdentifier("sales") + "." +
            // QuoteIdentifier("v1"), and a bare "v1" is placed in dbo.
            String schema = SplitSchema(ref name);
            return SlabsmithDBDataContext.QuoteIdentifier(schema) + "." + SlabsmithDBDataContext.QuoteIdentifier(name);
        }

        static object[] ExtendedPropertyValues(String dbObject, String property, String value)
        {
            // A null object counts as empty, giving schema dbo. All four pairs are always sent;
            // the SQL text refers only to the ones it needs, and a null value becomes DBNull in
            // Command.
            String name = dbObject ?? "";
            String schema = SplitSchema(ref name);
            return new object[] { "@name", property, "@value", value, "@schema", schema, "@object", name };
        }

        /// <summary>
        /// The items of the first select list of a view's text, and where that list starts and ends.
        /// </summary>
        static List<String> SelectList(String definition, out int start, out int end)
        {
            List<String> items = new List<String>();
            // -1 means the SELECT or the FROM has not been found yet.
            start = end = -1;
            int depth = 0, itemStart = 0;
            for (int i = 0; i < definition.Length && end < 0; i++)
            {
                char c = definition[i];
                // Jumps past bracketed names and quoted text so that commas, parentheses and
                // keywords inside them are ignored. When no closing character follows, Math.Max
                // keeps i where it is.
                if (c == '[' || c == '\'' || c == '"')
                    i = Math.Max(i, definition.IndexOf(c == '[' ? ']' : c, i + 1));
                else if (c == '-' && i + 1 < definition.Length && definition[i + 1] == '-')
                    i = definition.IndexOf('\n', i) < 0 ? definition.Length : definition.IndexOf('\n', i);
                else if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (depth == 0 && start < 0 && IsKeyword(definition, i, "SELECT"))
                    itemStart = start = i + 6;
                else if (depth == 0 && start >= 0 && c == ',')
                {
                    items.Add(definition.Substring(itemStart, i - itemStart));
                    itemStart = i + 1;
                }
                else if (depth == 0 && start >= 0 && IsKeyword(definition, i, "FROM"))
                    end = i;
            }
            // With no FROM, the list runs to the end of the text.
            if (end < 0)
                end = definition.Length;
            // The last item is added here. For example, "CREATE VIEW v AS SELECT a, ISNULL(b, 0)
            // AS c FROM t" gives " a" and " ISNULL(b, 0) AS c ", with end at the F of FROM.
            items.Add(definition.Substring(itemStart, end - itemStart));
            return items;
        }

        static bool IsKeyword(String text, int i, String word)
        {
            // A position outside the text counts as a boundary. Letters, digits, _, @, # and . do
            // not, so "FROMX", "@from" and "t.from" are not the keyword.
            Func<int, bool> boundary = k => k < 0 || k >= text.Length || !(char.IsLetterOrDigit(text[k]) || text[k] == '_' || text[k] == '@' || text[k] == '#' || text[k] == '.');
            return String.Compare(text, i, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0 && boundary(i - 1) && boundary(i + word.Length);
        }
    }
    
    /// <summary>
    /// Captures a view's text and its grants when constructed. Name and Schema are stored in the
    /// ViewPermissions object, which BuildCreationScript reads for both the old and the new names.
    /// </summary>
    public class ViewDefinition
    {
        private ViewPermissions _permissions;

        private String _definition;

        /// <summary>
        /// The text that created the view (null for a missing view).
        /// </summary>
        internal static String Read(SqlConnection sqlCon, String schema, String view)
        {
            // OBJECT_ID with type N'V' finds only views, so any other name gives NULL and so does
            // the definition. "as String" turns that DBNull into null.
            return SQLUtils.Scalar(sqlCon, "SELECT OBJECT_DEFINITION(OBJECT_ID(@name, N'V'))", "@name", SQLUtils.QuotedName(schema + "." + view)) as String;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewDefinition(SqlConnection source, String schema, String view)
        {
            // Two queries on source: one for the grants, then one for the text.
            _permissions = new ViewPermissions(source, schema, view);
            _definition = Read(source, schema, view);
        }

        public String Name {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _permissions.Name;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Changing Name changes the name used in the grant lines and in
                // BuildCreationScript, but not the stored definition text.
                _permissions.Name = value;
            }
        }

        public String Schema {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _permissions.Schema;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                _permissions.Schema = value;
            }
        }

        public ViewPermissions Permissions {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _permissions;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String BuildCreationScript(String alternateSchema = null)
        {
            // The view's text under its name (in the other schema when given), then a batch
            // that grants its permissions again.
            String from = SQLUtils.QuotedName(Schema + "." + Name), to = SQLUtils.QuotedName((alternateSchema ?? Schema) + "." + Name);
            // Rewrites only the first CREATE VIEW header, with a bare or bracketed name and an
            // optional schema part, in any case. "$" is doubled so the new name is inserted
            // literally. For example, "create view dbo.V1 as ..." with alternateSchema "arch"
            // starts with "CREATE VIEW " followed by QuotedName("arch.V1").
            StringBuilder script = new StringBuilder(new Regex(@"\bCREATE\s+VIEW\s+(\[[^\]]+\]|\w+)(\s*\.\s*(\[[^\]]+\]|\w+))?", RegexOptions.IgnoreCase).Replace(_definition, "CREATE VIEW " + to.Replace("$", "$$"), 1));
            // CREATE VIEW must be the only statement in its batch, so a GO line separates it from
            // the grants; RunScript splits on that line.
            script.AppendLine().AppendLine("GO");
            // Each grant names the view through QuotedName of the current schema and name.
            // Replacing from with to points the grants at the new view.
            foreach (String line in Permissions.ScriptLines)
                script.AppendLine(line.Replace(from, to));
            return script.ToString();
        }
    }
    
    /// <summary>
    /// Reads the grants on one object from INFORMATION_SCHEMA.TABLE_PRIVILEGES when constructed,
    /// sorted by grantee and then privilege, and turns them back into GRANT statements.
    /// </summary>
    public class ViewPermissions
    {
        private struct PermissionEntry
        {
            public String Permission;
            
            public String Principal;
        }
        
        /// <summary>
        /// One entry per grant row, in the order the query returned them.
        /// </summary>
        private List<PermissionEntry> _entries;
        
        private String _schema;
        
        private String _name;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewPermissions(SqlConnection sqlCon, String schema, String view)
        {
            _schema = schema;
            _name = view;
            _entries = new List<PermissionEntry>();
            SqlCommand command = null;
            // The loop body is empty because ReadPermission both advances the reader and stores
            // the row.
            using (new SQLConnectionOpener(sqlCon, ref command))
            using (SqlDataReader reader = SQLUtils.Command(command, "SELECT PRIVILEGE_TYPE, GRANTEE FROM INFORMATION_SCHEMA.TABLE_PRIVILEGES WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @view ORDER BY GRANTEE, PRIVILEGE_TYPE",
                "@schema", schema, "@view", view).ExecuteReader())
                while (ReadPermission(reader))
                {
                }
        }
        
        public String Schema {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _schema;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                _schema = value;
            }
        }

        public String Name {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _name;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                _name = value;
            }
        }

        public String Script {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Lines are joined with newlines; no GO is added.
                return String.Join(Environment.NewLine, ScriptLines);
            }
        }

        public List<String> ScriptLines {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Schema and Name are read at the time of the call, so changing them retargets
                // every line. Each entry becomes "GRANT <privilege> ON <QuotedName(schema.name)>
                // TO <QuoteIdentifier(grantee)>".
                return _entries.Select(e => "GRANT " + e.Permission + " ON " + SQLUtils.QuotedName(_schema + "." + _name) + " TO " + SlabsmithDBDataContext.QuoteIdentifier(e.Principal)).ToList();
            }
        }
        
        /// <summary>
        /// Reads the reader's next grant into the entries; false when none is left.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPermission(SqlDataReader reader)
        {
            if (!reader.Read())
                return false;
            // Both fields are read as strings; the query lists privilege first and grantee second.
            _entries.Add(new PermissionEntry { Permission = reader.GetString(0), Principal = reader.GetString(1) });
            return true;
        }
    }
}

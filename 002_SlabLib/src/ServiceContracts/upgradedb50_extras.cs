using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace ServiceContracts
{
    public class SlabtributeChoiceManagement
    {
        /// <summary>
        /// The fields are public and carry no initializer. Code that reads choices must allow for a
        /// null list.
        /// </summary>
        public class ChoiceListItem
        {
            public String name;
            
            public List<String> choices;
        }
        
        /// <summary>
        /// The type code of a definition whose values are chosen from its choices.
        /// </summary>
        const String ChoiceType = "6";

        private SlabsmithDBDataContext _dataContext;

        private List<String> _slabtributeColumns;

        /// <summary>
        /// NoInlining keeps this member as its own stack frame, so stack traces and
        /// caller-sensitive APIs see it as the caller. Removing the attribute lets the JIT merge it
        /// into its callers.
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
                System.Data.Common.DbConnection sqlCon = _dataContext.Connection;
                bool wasOpen = sqlCon.State == System.Data.ConnectionState.Open;
                if (!wasOpen)
                    sqlCon.Open();
                try
                {
                    using (System.Data.Common.DbCommand sqlCmd = sqlCon.CreateCommand())
                    {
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
            String column = _slabtributeColumns.FirstOrDefault(c => String.Equals(c, slabtributeDefinition.Name, StringComparison.OrdinalIgnoreCase));
            if (column == null)
                return new List<String>();
            String quoted = "[" + column.Replace("]", "]]") + "]";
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
            foreach (SlabtributeDefinition definition in _dataContext.SlabtributeDefinitions.Where(d => d.Type == ChoiceType).OrderBy(d => d.Ordinal).ToList())
            {
                HashSet<String> known = new HashSet<String>(definition.SlabtributeChoices.Select(c => c.Choice), StringComparer.OrdinalIgnoreCase);
                List<String> values = GetSkuantitySelectedItems(definition).Where(v => v.Length > 0 && !known.Contains(v)).ToList();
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
                SlabtributeDefinition definition = _dataContext.SlabtributeDefinitions.FirstOrDefault(d => d.Name == item.name);
                if (definition == null || item.choices == null)
                    continue;
                int ordinal = definition.SlabtributeChoices.Select(c => c.Ordinal ?? 0).DefaultIfEmpty(-1).Max();
                foreach (String choice in item.choices)
                    definition.SlabtributeChoices.Add(new SlabtributeChoice { Choice = choice, Ordinal = ++ordinal });
            }
            _dataContext.SubmitChanges();
        }
    }
    
    
    /// <summary>
    /// Implements IDisposable, so each opener should be disposed, for example with a using block,
    /// once its connection and command are no longer needed.
    /// </summary>
    public class SQLConnectionOpener : IDisposable
    {
        private bool _disposed;
        private SqlConnection _sqlCon;
        private bool _ownsConnection;
        private bool _openedConnection;
        private bool _ownsCommand;
        private SqlCommand _sqlCmd;
        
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
            : this(new SqlConnection(connection.Connection.ConnectionString), true)
        {
            _ownsConnection = true;
        }

        /// <summary>
        /// The data context over this connection.
        /// </summary>
        public GallevanDBDataContext db { get; private set; }

        public IQueryable<SlabBrowserView> SlabBrowserViews
        {
            get { return db.SlabBrowserViews; }
        }

        public static implicit operator GallevanDBDataContext(SQLConnectionOpener opener)
        {
            return opener.db;
        }
        
        /// <summary>
        /// The command is passed by ref, so this constructor can replace the caller's variable with
        /// a different SqlCommand instance.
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
            if (sqlCon.State != System.Data.ConnectionState.Open)
            {
                sqlCon.Open();
                _openedConnection = true;
            }
            if (createCommand)
            {
                _sqlCmd = sqlCon.CreateCommand();
                _ownsCommand = true;
            }
            db = new GallevanDBDataContext(sqlCon);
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
            if (_openedConnection || _ownsConnection)
                _sqlCon.Close();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
        }
        
        public bool Disposed {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _disposed;
            }
        }
        
        /// <summary>
        /// Dispose(bool) is protected and not virtual, so a subclass can call it but cannot
        /// override it to add its own cleanup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;
            if (_ownsCommand && _sqlCmd != null)
                _sqlCmd.Dispose();
            Close();
            if (_ownsConnection)
                _sqlCon.Dispose();
        }
    }
    
    
    public partial class SQLUtils
    {
        /// <summary>
        /// The members take the implicit values 0 to 3 in declaration order. Inserting or
        /// reordering them changes those numbers wherever they are stored or compared.
        /// </summary>
        public enum DBObjectType
        {
            Database,
            View,
            Table,
            Role
        }
        
        public class Permissions
        {
            private bool _create;
            
            private bool _read;
            
            private bool _update;
            
            private bool _delete;
            
            public bool Create {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                }
            }

            public bool Read {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                }
            }

            public bool Update {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                }
            }

            public bool Delete {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return true;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                }
            }
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Reset()
            {
            }
        }
        
        /// <summary>
        /// This builder is static, so every caller in the process appends to one shared log.
        /// StringBuilder is not thread-safe, so concurrent operations need their own locking.
        /// </summary>
        static private StringBuilder _log = new StringBuilder();
        
        static private bool _logging;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool BackupDatabase(String connectionNoCatalog, String databaseName, String targetFile)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool RemoveDatabase(String connectionNoCatalog, String database, bool forceConnectionsClosed)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool DatabaseExists(String connectionDatabase)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetImmediateChildrenViews(SqlConnection sqlCon, SqlCommand existingCommand, String parent, bool withSchemaName = false)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetDependentViews(SqlConnection sqlCon, String masterView, bool withSchemaName = false, SqlCommand existingCommand = null)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String SplitSchema(ref String view)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool StoredProcedureExists(SqlConnection sqlConnection, String storedProcedureName)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ViewExists(SqlConnection sqlConnection, String view)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetViewableViews(SqlConnection sqlConnection, String schema = null)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private bool ViewUsesColumns(SqlConnection sqlCon, String view, String parent, List<String> deletedColumns)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool RemoveColumns(SqlConnection sqlCon, SqlCommand sqlCommand, String view, String parent, List<String> deletedColumns, Dictionary<String, String> queries, String columnDef = null)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String DitchBrackets(String item)
        {
            return null;
        }
        
        /// <summary>
        /// This overload writes its result back through the ref argument. Use the returning
        /// overload when the original string must be kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DitchBrackets(ref String item)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<String> GetColumns(SqlConnection connection, String table)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool CopyDatabase(String connectionStringNoCatalog, String source, String target, bool overwrite)
        {
            return true;
        }
        
        static public String Log {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void ClearLog(bool enableLogging = false)
        {
        }
        
        static public bool Logging {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void LogCommand(SqlCommand cmd)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void LogCommand(String command)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private bool IsBatchSeparator(String line)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool RunScript(SqlConnection sqlCon, String scriptContents, bool continueOnError = false, ScriptStatus scriptStatus = null)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private List<String> SplitScript(String scriptContents)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private String BuildExtendedPropertyArguments(String dbObject, DBObjectType dbObjectType, String property, String value)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String GetExtendedProperty(String dbObject, DBObjectType dbObjectType, String property, SqlConnection sqlCon, SqlCommand sqlCommand = null)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private void RunExtendedPropertyProcedure(String dbObject, DBObjectType dbObjectType, String property, String value, SqlCommand sqlCommand, String procedure)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool SetExtendedProperty(String dbObject, DBObjectType dbObjectType, String property, String value, SqlConnection sqlCon, SqlCommand sqlCommand = null)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public String GetViewDescription(String view, SqlConnection sqlCon, SqlCommand sqlCommand = null)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool GetPermissionForCurrentUser(SqlConnection sqlCon, SqlCommand existingCommand, String securable, String securableClass, String permission)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Permissions GetPermissionsForCurrentUser(SqlConnection sqlCon, SqlCommand existingCommand, String objectName)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private List<String> GetTables(SqlConnection sqlCon)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool TransferData(SqlConnection from, SqlConnection to)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool TransferUsers(SqlConnection from, SqlConnection to)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static private void MapColumns(SqlConnection fromCon, String tableFrom, SqlConnection toCon, String tableTo, SqlBulkCopy sbc)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Dictionary<String, String> GetDBLocations(SqlConnection sqlCon, String database)
        {
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool CopyTable(SqlConnection fromCon, String tableFrom, SqlConnection toCon, String tableTo, SqlTransaction transactionTo = null)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public int ExecuteCommand(SqlConnection sqlCon, String commandText)
        {
            return 0;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ReadSqlCommandResults(String connectionString, String commandText, ReaderDelegate visitor)
        {
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool ReadSqlCommandResults(SqlConnection sqlCon, String commandText, ReaderDelegate visitor)
        {
            return true;
        }
        
        /// <summary>
        /// skipDebugBreak defaults to false. Its value is compiled into callers, like the other
        /// optional parameters here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public object ReadScalar(SqlConnection sqlCon, String commandText, bool skipDebugBreak = false)
        {
            return null;
        }
    }
    
    public class ViewDefinition
    {
        private ViewPermissions _permissions;

        private String _definition;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewDefinition(SqlConnection source, String schema, String view)
        {
        }

        public String Name {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
            }
        }

        public String Schema {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
            }
        }

        public ViewPermissions Permissions {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String BuildCreationScript(String alternateSchema = null)
        {
            return null;
        }
    }
    
    public class ViewPermissions
    {
        /// <summary>
        /// PermissionEntry is a struct, so reading it from _entries yields a copy. To change a
        /// stored entry, write the modified value back into the list.
        /// </summary>
        private struct PermissionEntry
        {
            public String Permission;
            
            public String Principal;
        }
        
        private List<PermissionEntry> _entries;
        
        private String _schema;
        
        private String _name;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewPermissions(SqlConnection sqlCon, String schema, String view)
        {
        }
        
        public String Schema {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
            }
        }

        public String Name {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
            }
        }

        public String Script {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }
        }

        public List<String> ScriptLines {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return null;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadPermission(SqlDataReader reader)
        {
            return true;
        }
    }
}

/*
 * Switches SQL Server audit triggers on and off: one on the job items table and one on each table
 * listed in TablesToAuditScript. Each T-SQL statement is built with string.Format and run on its
 * own through SqlTrigger, which reports SQL errors through DebugAssert and returns false instead
 * of throwing. Before slabtribute auditing is switched either way, its triggers are dropped and
 * created anew.
 */
namespace ServiceContracts
{
    using System.Runtime.CompilerServices;
    using System.Data;
    using System.Data.SqlClient;

    public class AuditManagment
    {
        private SqlConnection _sqlConnection;

        private static readonly string DisableScript = "DISABLE TRIGGER {0} ON {1}";
        private static readonly string EnableScript = "ENABLE TRIGGER {0} ON {1}";
        private static readonly string DropScript = "IF OBJECT_ID(N'{0}', N'TR') IS NOT NULL DROP TRIGGER {0}";
        /// <summary>
        /// The trigger writes one Audit.Slab row per inserted or updated row, with the login of
        /// whoever made the change.
        /// </summary>
        private static readonly string CreateScript = "CREATE TRIGGER {0} ON {1} AFTER INSERT, UPDATE AS INSERT INTO Audit.Slab (SlabUID, Activity, Username) SELECT SlabUID, N'Slabtributes changed', SUSER_NAME() FROM inserted";

        /// <summary>
        /// The tables that hold slabtribute values, whose changes the slab audit records.
        /// </summary>
        private static readonly string TablesToAuditScript = "dbo.Slabtributes";

        /// <summary>
        /// Equal to TriggerName(JobItemTable), so job item and slabtribute triggers follow one
        /// naming scheme.
        /// </summary>
        private const string JobItemTrigger = "dbo.Audit_JobItems";
        private const string JobItemTable = "dbo.JobItems";

        /// <summary>
        /// Builds one enable or disable statement for the given trigger on its table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CreateSQLStatment(bool isEnabling, string triggerName, string tableName)
        {
            return string.Format(isEnabling ? EnableScript : DisableScript, triggerName, tableName);
        }

        /// <summary>
        /// Runs one trigger statement; false when the server refuses it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SqlTrigger(string sql)
        {
            try
            {
                // The catch covers everything inside the try, including the opener; exception
                // types other than SqlException still propagate.
                using (new SQLConnectionOpener(_sqlConnection))
                using (SqlCommand sqlCommand = new SqlCommand(sql, _sqlConnection))
                    sqlCommand.ExecuteNonQuery();
                return true;
            }
            catch (SqlException exception)
            {
                DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "AuditManagment", exception.Message);
                return false;
            }
        }

        private static string TriggerName(string table)
        {
            // Keeps the part after the last dot, so "dbo.JobItems" gives "dbo.Audit_JobItems"; for
            // a name without a dot the index becomes 0 and the name is used whole.
            return "dbo.Audit_" + table.Substring(table.LastIndexOf('.') + 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnableSlabtributeAudit()
        {
            UpdateSlabtributeScripts();
            // Split does not trim, so names in the list must not have spaces around the commas.
            foreach (string table in TablesToAuditScript.Split(','))
                SqlTrigger(CreateSQLStatment(true, TriggerName(table), table));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisableSlabtributeAudit()
        {
            // Recreating first leaves the triggers switched on, so the disable statement that
            // follows is what turns them off.
            UpdateSlabtributeScripts();
            foreach (string table in TablesToAuditScript.Split(','))
                SqlTrigger(CreateSQLStatment(false, TriggerName(table), table));
        }

        /// <summary>
        /// Creates the slab audit trigger of each slabtribute table anew, so that it covers the
        /// table's present columns; as T-SQL creates a trigger, it comes back switched on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSlabtributeScripts()
        {
            foreach (string table in TablesToAuditScript.Split(','))
            {
                // Drop and create go as separate commands, since CREATE TRIGGER must be the first
                // statement in its batch; the existence check lets the drop pass when no trigger
                // exists yet.
                SqlTrigger(string.Format(DropScript, TriggerName(table)));
                SqlTrigger(string.Format(CreateScript, TriggerName(table), table));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSlabtributeAudting(bool enable)
        {
            if (enable)
                EnableSlabtributeAudit();
            else
                DisableSlabtributeAudit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateJobItemAudting(bool enable)
        {
            // Job item auditing only toggles the existing trigger; it is never recreated here.
            SqlTrigger(CreateSQLStatment(enable, JobItemTrigger, JobItemTable));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AuditManagment(SqlConnection sqlConnection)
        {
            _sqlConnection = sqlConnection;
        }
    }
}

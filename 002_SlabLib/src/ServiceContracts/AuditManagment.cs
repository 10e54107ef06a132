namespace ServiceContracts
{
    using System.Runtime.CompilerServices;
    using System.Data.SqlClient;

    /// <summary>
    /// Switches database audit triggers on and off over a caller-supplied connection.
    /// </summary>
    public class AuditManagment
    {
        private SqlConnection _sqlConnection;

        /// <summary>
        /// These fixed SQL scripts are shared by every instance; they are readonly, so they can be
        /// set only in a static initializer.
        /// </summary>
        private static readonly string DisableScript;
        private static readonly string EnableScript;
        private static readonly string DropScript;
        private static readonly string CreateScript;
        private static readonly string TablesToAuditScript;

        /// <summary>
        /// Builds one enable or disable statement covering the given users and tables.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CreateSQLStatment(bool isEnabling, string userNames, string tblNames)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SqlTrigger(string sql)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnableSlabtributeAudit()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisableSlabtributeAudit()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSlabtributeScripts()
        {
        }

        /// <summary>
        /// enable chooses whether the audit is switched on or off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSlabtributeAudting(bool enable)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateJobItemAudting(bool enable)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AuditManagment(SqlConnection sqlConnection)
        {
        }
    }
}

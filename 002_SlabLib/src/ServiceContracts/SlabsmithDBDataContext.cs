using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;

using GarviZo.Unit;
using PelleVio;
using ServiceContracts.Properties;

namespace ServiceContracts
{
    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name="SlabsmithMDF")]
	public partial class SlabsmithDBDataContext : System.Data.Linq.DataContext
	{
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		public System.Data.Linq.Table<SlabtributeChoice> SlabtributeChoices
		{
			get
			{
				return this.GetTable<SlabtributeChoice>();
			}
		}
		
		public System.Data.Linq.Table<SlabUsableArea> SlabUsableAreas
		{
			get
			{
				return this.GetTable<SlabUsableArea>();
			}
		}
		
		public System.Data.Linq.Table<JobItem> JobItems
		{
			get
			{
				return this.GetTable<JobItem>();
			}
		}
		
		public System.Data.Linq.Table<User> Users
		{
			get
			{
				return this.GetTable<User>();
			}
		}
		
		public System.Data.Linq.Table<SlabTemplate> SlabTemplates
		{
			get
			{
				return this.GetTable<SlabTemplate>();
			}
		}
		
		public System.Data.Linq.Table<Customer> Customers
		{
			get
			{
				return this.GetTable<Customer>();
			}
		}
		
		public System.Data.Linq.Table<Slabtribute> Slabtributes
		{
			get
			{
				return this.GetTable<Slabtribute>();
			}
		}
		
		public System.Data.Linq.Table<SlabtributeViewVisibility> SlabtributeViewVisibilities
		{
			get
			{
				return this.GetTable<SlabtributeViewVisibility>();
			}
		}
		
		public System.Data.Linq.Table<ContactInfo> ContactInfos
		{
			get
			{
				return this.GetTable<ContactInfo>();
			}
		}
		
		public System.Data.Linq.Table<CompanyAddress> CompanyAddresses
		{
			get
			{
				return this.GetTable<CompanyAddress>();
			}
		}
		
		public System.Data.Linq.Table<PurchaseOrderLineItem> PurchaseOrderLineItems
		{
			get
			{
				return this.GetTable<PurchaseOrderLineItem>();
			}
		}
		
		public System.Data.Linq.Table<PurchaseOrder> PurchaseOrders
		{
			get
			{
				return this.GetTable<PurchaseOrder>();
			}
		}
		
		public System.Data.Linq.Table<VendorProduct> VendorProducts
		{
			get
			{
				return this.GetTable<VendorProduct>();
			}
		}
		
		public System.Data.Linq.Table<Vendor> Vendors
		{
			get
			{
				return this.GetTable<Vendor>();
			}
		}
		
		public System.Data.Linq.Table<UserData> UserDatas
		{
			get
			{
				return this.GetTable<UserData>();
			}
		}
		
		public System.Data.Linq.Table<TriggeredProcedure> TriggeredProcedures
		{
			get
			{
				return this.GetTable<TriggeredProcedure>();
			}
		}
		
		public System.Data.Linq.Table<Slab> Slabs
		{
			get
			{
				return this.GetTable<Slab>();
			}
		}
		
		public System.Data.Linq.Table<LayoutStatusChange> LayoutStatusChanges
		{
			get
			{
				return this.GetTable<LayoutStatusChange>();
			}
		}
		
		public System.Data.Linq.Table<State> States
		{
			get
			{
				return this.GetTable<State>();
			}
		}
		
		public System.Data.Linq.Table<AttachmentsJobItem> AttachmentsJobItems
		{
			get
			{
				return this.GetTable<AttachmentsJobItem>();
			}
		}
		
		public System.Data.Linq.Table<AttachmentsJob> AttachmentsJobs
		{
			get
			{
				return this.GetTable<AttachmentsJob>();
			}
		}
		
		public System.Data.Linq.Table<Reseller> Resellers
		{
			get
			{
				return this.GetTable<Reseller>();
			}
		}
		
		public System.Data.Linq.Table<Job> Jobs
		{
			get
			{
				return this.GetTable<Job>();
			}
		}
		
		public System.Data.Linq.Table<JobSlab> JobSlabs
		{
			get
			{
				return this.GetTable<JobSlab>();
			}
		}
		
		public System.Data.Linq.Table<AuditJobItem> AuditJobItems
		{
			get
			{
				return this.GetTable<AuditJobItem>();
			}
		}
		
		public System.Data.Linq.Table<AuditAttachmentJob> AuditAttachmentJobs
		{
			get
			{
				return this.GetTable<AuditAttachmentJob>();
			}
		}
		
		public System.Data.Linq.Table<AuditAttachmentsJobItem> AuditAttachmentsJobItems
		{
			get
			{
				return this.GetTable<AuditAttachmentsJobItem>();
			}
		}
		
		public System.Data.Linq.Table<AuditSlab> AuditSlabs
		{
			get
			{
				return this.GetTable<AuditSlab>();
			}
		}
		
		public System.Data.Linq.Table<AuditJob> AuditJobs
		{
			get
			{
				return this.GetTable<AuditJob>();
			}
		}
		
		public System.Data.Linq.Table<SlabtributeDefinition> SlabtributeDefinitions
		{
			get
			{
				return this.GetTable<SlabtributeDefinition>();
			}
		}
		
		public System.Data.Linq.Table<QuickSlab> QuickSlabs
		{
			get
			{
				return this.GetTable<QuickSlab>();
			}
		}
		
		public System.Data.Linq.Table<Calibration> Calibrations
		{
			get
			{
				return this.GetTable<Calibration>();
			}
		}
		
		public System.Data.Linq.Table<License> Licenses
		{
			get
			{
				return this.GetTable<License>();
			}
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.GetDBVersion")]
		public ISingleResult<GetDBVersionResult> GetDBVersion()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((ISingleResult<GetDBVersionResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="SSAdmin.GetRoleMemberships")]
		public ISingleResult<GetRoleMembershipsResult> GetRoleMemberships([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(32)")] string name)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), name);
			return ((ISingleResult<GetRoleMembershipsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="SSAdmin.GetActionsForTable")]
		public ISingleResult<GetActionsForTableResult> GetActionsForTable([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(32)")] string tableName)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), tableName);
			return ((ISingleResult<GetActionsForTableResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="SSAdmin.GetRoles")]
		public ISingleResult<GetRolesResult> GetRoles()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((ISingleResult<GetRolesResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="SSAdmin.CloneRole")]
		public int CloneRole([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string cloneFrom, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string cloneTo)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), cloneFrom, cloneTo);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="SSAdmin.BuildMasterSlabView")]
		public int BuildMasterSlabView()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.RefreshViews")]
		public int RefreshViews()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="SSAdmin.GetRoleViewPermissions")]
		public ISingleResult<GetRoleViewPermissionsResult> GetRoleViewPermissions([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string role, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string view)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), role, view);
			return ((ISingleResult<GetRoleViewPermissionsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.CreateInventoryID")]
		public int CreateInventoryID([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(32)")] ref string newInventoryID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), newInventoryID);
			newInventoryID = ((string)(result.GetParameterValue(0)));
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.CreateMultipleInventoryID")]
		public ISingleResult<CreateMultipleInventoryIDResult> CreateMultipleInventoryID([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Int")] System.Nullable<int> idCount)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), idCount);
			return ((ISingleResult<CreateMultipleInventoryIDResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.CommitInventoryID")]
		public int CommitInventoryID([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(32)")] string id)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), id);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.DeleteSlab")]
		public int DeleteSlab([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string View, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="UniqueIdentifier")] System.Nullable<System.Guid> SlabID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), View, SlabID);
			return ((int)(result.ReturnValue));
		}
            
        #region connection parameters

        public class ConnectionParameters
        {
            [XmlIgnore]
            public SqlConnectionStringBuilder Connection { get; set; }

            public FileHelper FileHelper;

            // The parts a connection file gives, kept in Connection.
            public string dbName { get { return Builder.InitialCatalog; } set { Builder.InitialCatalog = value; } }
            public string dbServer { get { return Builder.DataSource; } set { Builder.DataSource = value; } }
            public string dbUser { get { return Builder.UserID; } set { Builder.UserID = value; } }
            public string dbPassword { get { return Builder.Password; } set { Builder.Password = value; } }
            [XmlIgnore]
            public string Username { get { return dbUser; } set { dbUser = value; } }
            [XmlIgnore]
            public string Password { get { return dbPassword; } set { dbPassword = value; } }
            SqlConnectionStringBuilder Builder { get { return Connection ?? (Connection = new SqlConnectionStringBuilder()); } }

            public override string ToString()
            {
                return string.Format("{0};{1}", Connection.ConnectionString, FileHelper.ConnectionParameters);
            }

            public override bool Equals(object obj)
            {
                if (obj is ConnectionParameters == false)
                    return false;

                ConnectionParameters other = (ConnectionParameters)obj;

                return (FileHelper != null && other.FileHelper != null && FileHelper.Equals(other.FileHelper)) && Connection.ConnectionString == other.Connection.ConnectionString;
            }

            public override int GetHashCode()
            {
                return Connection.ConnectionString.GetHashCode();
            }

            /// <summary>
            /// Must only be invoked by the system... 
            /// users may not create their own FileHelper when using ConnectionParameters
            /// </summary>
            public FileHelper CreateFileHelper()
            {
                FileHelper fileHelper = new FileHelper(Connection.ConnectionString, FaultHandler.DefaultFaultHandler);
                fileHelper.Password = FileHelper.Password;
                return fileHelper;
            }
        }

        public ConnectionParameters GetConnectionParameters()
        {
            ConnectionParameters result = new ConnectionParameters();
            result.Connection = new SqlConnectionStringBuilder(Connection.ConnectionString);
            result.FileHelper = FileHelper;
            return result;
        }

        public FileHelper FileHelper { get; private set; }

        #endregion

        #region setup and upgrade parameters

        public class DBSetupAndUpgradeParameters : IDisposable
        {
            int brandForUpgradedSlabs;
            string connectionString;
            SlabsmithDBUpgrade.CreateSlabtributes createSlabtributes;
            SlabsmithDBUpgrade.CopyCustomSlabtributeDefs copySlabtributes;
            SlabsmithDBUpgrade.UpgradeSlabsTo21 upgradeTo21;
            SlabsmithDBUpgrade.UpgradeJobs upgradeJobs;
            FileHelper databaseFileHelper;
            string dataDirectory;
            string connectionStringNoCatalog;
            string connectionDatabase;
            SqlConnection sqlConInstance;
            bool disposed;

            private static string RemoveCatalog(string connectionString, ref string connectionDatabase)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                connectionDatabase = builder.InitialCatalog;
                builder.InitialCatalog = "master";
                return builder.ConnectionString;
            }

            public DBSetupAndUpgradeParameters(int brandForUpgradedSlabs, string connectionString, SlabsmithDBUpgrade.CreateSlabtributes createSlabtributes, SlabsmithDBUpgrade.CopyCustomSlabtributeDefs copySlabtributes, SlabsmithDBUpgrade.UpgradeSlabsTo21 upgradeTo21, SlabsmithDBUpgrade.UpgradeJobs upgradeJobs, FileHelper databaseFileHelper, string dataDirectory)
            {
                this.brandForUpgradedSlabs = brandForUpgradedSlabs;
                this.connectionString = connectionString;
                this.createSlabtributes = createSlabtributes;
                this.copySlabtributes = copySlabtributes;
                this.upgradeTo21 = upgradeTo21;
                this.upgradeJobs = upgradeJobs;
                this.databaseFileHelper = databaseFileHelper;
                this.dataDirectory = dataDirectory;
                connectionStringNoCatalog = RemoveCatalog(connectionString, ref connectionDatabase);
                sqlConInstance = new SqlConnection(connectionString);
            }

            public int BrandForUpgradedSlabs
            {
                get { return brandForUpgradedSlabs; }
            }

            public string ConnectionString
            {
                get { return connectionString; }
            }

            public SlabsmithDBUpgrade.CreateSlabtributes CreateSlabtributes
            {
                get { return createSlabtributes; }
            }

            public SlabsmithDBUpgrade.CopyCustomSlabtributeDefs CopySlabtributes
            {
                get { return copySlabtributes; }
            }

            public bool BContinue { get; set; }

            public string ConnectionStringNoCatalog
            {
                get { return connectionStringNoCatalog; }
            }

            public FileHelper DatabaseFileHelper
            {
                get { return databaseFileHelper; }
            }

            public string DataDirectory
            {
                get { return dataDirectory; }
            }

            public SqlConnection SqlConInstance
            {
                get { return sqlConInstance; }
            }

            public string ConnectionDatabase
            {
                get { return connectionDatabase; }
            }

            public SlabsmithDBUpgrade.UpgradeSlabsTo21 UpgradeTo21
            {
                get { return upgradeTo21; }
            }

            public SlabsmithDBUpgrade.UpgradeJobs UpgradeJobs
            {
                get { return upgradeJobs; }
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
                if (disposing && sqlConInstance != null)
                {
                    sqlConInstance.Dispose();
                    sqlConInstance = null;
                }
                disposed = true;
            }
        }

        #endregion

        #region one time per process state

        public int DBVersion { get; private set; }

        struct FileDirectoriesAndExtensions
        {
            internal string m_dataDirectory;
            internal string m_calibrationDirectory;
            internal string m_quickSlabsDirectory;
            internal string m_labelDirectory;
        }
        FileDirectoriesAndExtensions DataDirectories;

        public string GetDataDirectory()
        {
            if (DataDirectories.m_dataDirectory == null)
                DataDirectories.m_dataDirectory = FileHelper.DataDirectory;
            return DataDirectories.m_dataDirectory;
        }

        public string GetJobDirectory(Job job)
        {
            return FileHelper.GetJobDirectory(job);
        }

        public string GetJobItemDirectory(JobItem jobItem)
        {
            return FileHelper.GetJobItemDirectory(jobItem);
        }

        public string GetCalibrationDirectory()
        {
            if (DataDirectories.m_calibrationDirectory == null)
                DataDirectories.m_calibrationDirectory = FileHelper.GetCalibrationDirectory();
            return DataDirectories.m_calibrationDirectory;
        }

        public string GetQuickSlabsDirectory()
        {
            if (DataDirectories.m_quickSlabsDirectory == null)
                DataDirectories.m_quickSlabsDirectory = FileHelper.GetQuickSlabsDirectory();
            return DataDirectories.m_quickSlabsDirectory;
        }

        public string GetLabelDirectory()
        {
            if (DataDirectories.m_labelDirectory == null)
                DataDirectories.m_labelDirectory = FileHelper.GetLabelDirectory();
            return DataDirectories.m_labelDirectory;
        }

        private string GetDefaultState(string source)
        {
            if (DefaultStates == null)
                DefaultStates = new Dictionary<string, string>();
            if (DefaultStates.ContainsKey(source) == false)
                return null;
            return DefaultStates[source];
        }

        private void SetDefaultState(string source, string defaultState)
        {
            if (DefaultStates == null)
                DefaultStates = new Dictionary<string, string>();
            if (DefaultStates.ContainsKey(source))
                DefaultStates[source] = defaultState;
            else
                DefaultStates.Add(source, defaultState);
        }
        
        public IOrderedQueryable<State> GetJobLayoutStates()
        {
            return States.Where(s => s.Target == "job_slab").OrderBy(r => r.Ordinal);
        }

        public string DefaultSlabState
        {
            get { return GetDefaultState("Slab"); }
            set { SetDefaultState("Slab", value); }
        }
        public string DefaultLayoutState
        {
            get { return GetDefaultState("Layout"); }
            set { SetDefaultState("Layout", value); }
        }

        public bool SystemUnitsMetric { get; set; }
        public bool AllowLiveEdit { get; set; }
        public bool WarnDuplicateInventoryID { get; set; }
        public string ZeroTolerance { get; set; }
        public Millimeter CalibrationDotDistance { get; set; }
        public bool IncrementInventoryIDDisabled { get; set; }
        public int DisplayDecimalPlaces { get; set; }
        public int ZeroPadPlaces { get; set; }
        public bool UpdateTimeStampEnabled { get; set; }
        public string LastInventoryID { get; set; }

        public string GetTableProperty(string table, string property)
        {
            object tableIDWrapper = (from t in Tables where t.TableName == table select (int?)t.TableID).FirstOrDefault();
            if (tableIDWrapper == null)
                return null;
            try
            {
                int tableID = (int)tableIDWrapper;
                object valueWrapper = (from tp in TableProperties where tp.TableID == tableID && tp.Property == property select tp.Value).FirstOrDefault();
                if (valueWrapper != null)
                {
                    return (string)valueWrapper;
                }
                else
                    return null;
            }
            catch (Exception) { return null; }
        }

        public bool SetTableProperty(string table, string property, string value)
        {
            if (Tables == null)
                return false;
            object tableIDWrapper = (from t in Tables where t.TableName == table select (int?)t.TableID).FirstOrDefault();
            if (tableIDWrapper == null)
                return false;
            try
            {
                int tableID = (int)tableIDWrapper;
                if (TableProperties == null)
                    return false;
                globalColumnProperty thisTableProperty = (from tp in TableProperties where tp.TableID == tableID && tp.Property == property select tp).FirstOrDefault();
                if (thisTableProperty == null)
                {
                    thisTableProperty = new globalColumnProperty();
                    thisTableProperty.TableID = tableID;
                    thisTableProperty.Property = property;
                    TableProperties.InsertOnSubmit(thisTableProperty);
                }

                thisTableProperty.Value = value;
                SubmitChanges();
                return true;
            }
            catch (Exception) { }
            return false;
        }

        Dictionary<string, object> lastSlabtributes;
        public Dictionary<string, object> LastSlabtributes 
        {
            get 
            {
                if (lastSlabtributes == null)
                    lastSlabtributes = new Dictionary<string, object>();
                return lastSlabtributes;
            }
            set { lastSlabtributes = value; }
        }

        public string PresentationOptions
        {
            get { return GetTableProperty("presentation", "options"); }
            set { SetTableProperty("presentation", "options", value); }
        }

        public string BackupProperty
        {
            get { return GetTableProperty("Backup", "DatetimeProperty"); }
            set { SetTableProperty("Backup", "DatetimeProperty", value); }
        }

        public string CE_ID
        {
            get { return GetTableProperty("License", "CE_ID"); }
            set { SetTableProperty("License", "CE_ID", value); }
        }

        public bool BackupFailure { get; set; }
       
        public int AdminSessionID { get; set; }
        public string LastAdminModification { get; set; }
        public DateTime BackupTime { get; set; }

        public List<string> GetLabelFileNames()
        {
            FileHelper fileHelper = FileHelper;
            if (fileHelper == null)
                return new List<string>();
            string labelDirectory = GetLabelDirectory();
            if (labelDirectory == null || !Directory.Exists(labelDirectory))
                return new List<string>();

            string fullPath = Path.Combine(labelDirectory, string.Format("*.{0}", FileHelper.LabelExtension));
            return fileHelper.FindMatchingFiles(fullPath).ToList();
        }
                
        public void RemoveJobData(Job job)
        {
            FileHelper fileHelper = FileHelper;
            if (fileHelper == null)
                return;
            fileHelper.RemoveJobData(job);
        }

        public void RemoveJobItemData(JobItem jobItem)
        {
            FileHelper fileHelper = FileHelper;
            if (fileHelper == null)
                return;
            fileHelper.RemoveJobItemData(jobItem);
        }

        #endregion

        #region Static Diagnostics

        #if DEBUG
        public static bool DebugDiagnostics = false;
        #else
        public static bool DebugDiagnostics = false;
        #endif

        public string GetUser()
        {
            ConnectionParameters parms = GetConnectionParameters();
            return FileHelper.GetUser(parms.Connection.IntegratedSecurity);
        }

        #endregion

        public static DBSetupAndUpgradeParameters DefaultDBSetupAndUpgradeParameters;

        #region Checks

        internal static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string QuoteLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        private static string GetWipeScript(string connectionDatabase)
        {
            // Script to clear database
            string useScript = GetUseScript(connectionDatabase);
            string nl = Strings.NewLine;
            return string.Format("{0}{1}" +
                                "UPDATE attachments_job SET last_data = NULL{1}" +
                                "UPDATE attachments_job SET last_data_file_name = NULL{1}" +
                                "UPDATE attachments_job SET geocode = NULL{1}" +
                                "DELETE FROM attachments_job_item{1}" +
                                "DELETE FROM attachment_job{1}" +
                                "DELETE FROM attachments_job{1}" +
                                "DELETE FROM audit_site_design_element{1}" +
                                "DELETE FROM audit_job{1}" +
                                "DELETE FROM globalUserData{1}" +
                                "DELETE FROM job_item{1}" +
                                "DELETE FROM job_template{1}" +
                                "DELETE FROM QuickSlab{1}" +
                                "UPDATE [user] SET first_name = '_Database'{1}" +
                                "UPDATE [user] SET last_name = 'Administrator'{1}" +
                                "UPDATE [user] SET login = '_Database'{1}" +
                                "UPDATE [user] SET enroll_pending = 0{1}" +
                                "UPDATE [user] SET admin = 1{1}" +
                                "UPDATE [user] SET preferred_units = 'metric'{1}" +
                                "DELETE FROM [user] WHERE login <> '_Database'{1}" +
                                "DELETE FROM customer WHERE Name = 'SlabSmith'{1}" +
                                "DELETE FROM job_slab{1}" +
                                "DELETE FROM job{1}" +
                                "DELETE FROM site_design_element{1}" +
                                "DELETE FROM site_design{1}" +
                                "DELETE FROM globalColumnOption{1}" +
                                "DELETE FROM globalColumnProperty{1}" +
                                "DELETE FROM globalState{1}" +
                                "DELETE FROM globalColumn{1}" +
                                "DELETE FROM globalTable{1}", useScript, nl);
        }

        public static bool ValidateSpecialDatabasePermissions(string connectionString)
        {
            new FendetoSuppressExceptionDisplay(true);
            // Test ability to drop create and the like
            using (SqlConnection sqlConInstance = new SqlConnection(connectionString))
            {
                string script = "IF OBJECT_ID (N'dbo.TestTable', N'U') IS NULL" + Strings.NewLine +
                                    "CREATE TABLE [dbo].[TestTable] (" + Strings.NewLine +
                                        "[TestCol] INT NULL)" + Strings.NewLine +
                                "ELSE DELETE FROM [dbo].[TestTable]" + Strings.NewLine +
                                "DROP TABLE [dbo].[TestTable]";
                SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance);
                sqlCommand.CommandTimeout = 300;
                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                    return true;
                }
                catch (Exception ex)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "SPECIAL PERMISSIONS TEST FAILED", string.Format("Not DBO \n{0} {1}", ex.Message, ex));
                    DebugAssert.Consequence.Report("SPECIAL PERMISSIONS TEST FAILED", ex);
                }
            }
            return false;
        }

        public static bool UpdateSpecialDatabasePermissions(string connectionString)
        {
            DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "ASSERT DATABASE OWNERSHIP",
                string.Format("This action will assign the role 'db_owner' for the specified account and database"));
            string connectUser = FileHelper.GetUser(true);
            string connectDatabase = new SqlConnectionStringBuilder(connectionString).InitialCatalog;
            string script = string.Format(
                "USE {0}" + Strings.NewLine +
                "EXEC ssAdmin.AddUserToRole @login,'db_owner'", QuoteIdentifier(connectDatabase));
            using (SqlConnection sqlConInstance = new SqlConnection(connectionString))
            {
                SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance);
                sqlCommand.CommandTimeout = 300;
                sqlCommand.Parameters.AddWithValue("@login", connectUser ?? string.Empty);
                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                    return true;
                }
                catch (Exception ex)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "UNABLE TO ASSERT ACCOUNT AS DATABASE OWNER",
                        string.Format("{0} {1}", string.Format(null,GetExceptionDetails(ex)), ex));
                }
            }
            return false;
        }

        // Check that the user is a member of db_owner
        // that person can then update his privileges
        public static bool TestForDBOwner(string connectionString)
        {
            string user = FileHelper.GetUser(true);

            string script =
                "SELECT ROLE_ID('db_owner') AS Owner, MEMBER_ID(SUSER_NAME()) AS [USER], IS_MEMBER('db_owner') AS MEMBER";

            using (SqlConnection sqlConInstance = new SqlConnection(connectionString))
            {
                SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance);
                sqlCommand.CommandTimeout = 300;
                try
                {
                    sqlConInstance.Open();
                    SqlDataReader dataReader = sqlCommand.ExecuteReader();
                    dataReader.Read();
                    {
                        int isMember = (int)dataReader["MEMBER"];
                        dataReader.Close();
                        if (isMember > 0)
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", string.Format("{0} {1}",
                        string.Format(null,GetExceptionDetails(ex)), ex));
                }
            }
            return false;
        }

        public static bool TestForServer(string connectionString, out string error)
        {
            error = null;
            string connectDatabase = new SqlConnectionStringBuilder(connectionString).InitialCatalog;
            string script = string.Format("USE {0}", QuoteIdentifier(connectDatabase));

            using (SqlConnection sqlConInstance = new SqlConnection(connectionString))
            {
                SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance);
                sqlCommand.CommandTimeout = 300;
                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    return false;
                }
            }
            return true;
        }

        // Test Connection... everything else cascades out of this
        public static bool TestConnection(string connectionString, out string error, out bool existsButEmpty)
        {
            existsButEmpty = false;
            error = null;
            SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(connectionString);
            string connectionDatabase = scsb.InitialCatalog;
            scsb.InitialCatalog = "master";
            string connectionStringNoCatalog = scsb.ConnectionString;
            using (SqlConnection sqlCon = new SqlConnection(connectionStringNoCatalog))
            {
                try
                {
                    sqlCon.Open();
                    // Test for existance of the new database
                    using (SqlCommand sqlCommand = new SqlCommand(
                        "SELECT CatalogName =CATALOG_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE CATALOG_NAME = @catalogName", sqlCon))
                    {
                        sqlCommand.Parameters.AddWithValue("@catalogName", connectionDatabase ?? string.Empty);
                        if (sqlCommand.ExecuteScalar() == null)
                            return false;
                    }

                    // Test for ssAdmin schema
                    using (SqlCommand sqlCommand = new SqlCommand(
                        @"SELECT catalog_name FROM INFORMATION_SCHEMA.SCHEMATA WHERE CATALOG_NAME = @catalogName AND SCHEMA_NAME = N'ssAdmin'", sqlCon))
                    {
                        sqlCommand.Parameters.AddWithValue("@catalogName", connectionDatabase ?? string.Empty);
                        if (sqlCommand.ExecuteScalar() == null)
                        {
                            existsButEmpty = true;
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    return false; // unable to connect
                }
            }
            return true;
        }

        #endregion


        #region Set Up / Maintenance

        private static string GetCreateScript(string connectionDatabase)
        {
            string nl = Strings.NewLine;
            return string.Format("IF NOT EXISTS(SELECT name FROM master.sys.databases WHERE name = N'{0}'){1}" +
                    "  CREATE DATABASE {2}", QuoteLiteral(connectionDatabase), nl, QuoteIdentifier(connectionDatabase));
        }

        private static string GetUseScript(string connectionDatabase)
        {
            return string.Format("USE {0}", QuoteIdentifier(connectionDatabase));
        }

        private static string GetBuildScript(int forcedVersion = -1)
        {
            string nl = Strings.NewLine;

            // Script head
            string result = "";

            // Delete obsolete elements
            string[] obsoletePublicElements = Resources.MDFCreateOld_Tables.Split(',');
            for (int i = 0; i < obsoletePublicElements.Length; i += 2)
            {
                string script = string.Format("IF OBJECT_ID (N'dbo.{0}', N'{1}') IS NOT NULL{2}" +
                    "DROP {3} [dbo].{0}{2}{2}", obsoletePublicElements[i], obsoletePublicElements[i+1], nl,
                    (obsoletePublicElements[i + 1] == "P" || obsoletePublicElements[i + 1] == "TF") ? "PROCEDURE" : "TABLE");
                result += script;
            }

            string[] obsoletePrivateElements = Resources.MDFCreateOldSSAdmin_Tables.Split(',');
            for (int i = 0; i < obsoletePrivateElements.Length; i += 2)
            {
                string script = string.Format("IF OBJECT_ID (N'ssAdmin.{0}', N'{1}') IS NOT NULL{2}" +
                    "DROP {3} [ssAdmin].{0}{2}{2}", obsoletePrivateElements[i], obsoletePrivateElements[i + 1], nl,
                    (obsoletePrivateElements[i + 1] == "P" || obsoletePrivateElements[i + 1] == "TF") ? "PROCEDURE" : "TABLE");
                result += script;
            }

            result += string.Format("IF OBJECT_ID (N'dbo._dtproperties', N'U') IS NOT NULL{0}" +@"
                        DROP TABLE [dbo].[_dtproperties]", nl);

            // Must check for schema before creating elements in it, otherwise error
            result += string.Format("IF NOT EXISTS (SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = 'ssAdmin'){0}" +
                       "EXEC sp_executesql N'CREATE SCHEMA ssAdmin{0}", nl);
            result += "'";
            result += nl;
            result += nl;

            DBSchemaVersion schemaVersion = new DBSchemaVersion(Program.SchemaVersion, forcedVersion);
            result += schemaVersion.MDFConstructionScript;

            return result;
        }

        private static string GetBuildDataScript()
        {
            string nl = Strings.NewLine;
            // Script head
            string result =
                @"
                        -- total job template to take effect onInsert into database_version (
                        DECLARE @templateID int
                        INSERT INTO job_template (
                        plane_units, 
                        recalc_every_n, 
                        mode) VALUES (
                        'mm', 
                        1, 
                        'edit')
                        SET @templateID = @@IDENTITY" + nl;

            string licenseTypesBase =
                    "\'{0}\', {1}, {2}, {3}, {4}, {5}, \'{6}\', \'{7}\', \'{8}\', \'{9}\', {10}, {11}, {12}, {13}, \'{14}\'";
            string licenseTypesTranslatedDTP = string.Format("DT_DTPRODUCT, " + licenseTypesBase, "2", "1", "0", "0", "0", "0", "v1.0", "Normal", "DT Home", "0", "25", "0", "1", "2");
            string licenseTypesTranslatedHA = string.Format("HA_ATTRITION, " + licenseTypesBase, "2", "0", "24", "1", "0", "0", "v1.0", "Normal", "HA - Attrition", "2", "1000", "1", "1", "3");
            string licenseTypesTranslatedDAF = string.Format("DA_DEVELOPER, " + licenseTypesBase, "1", "0", "24", "0", "0", "0", "v1.0", "Developer", "DA - Developer", "0", "1000", "1", "0", "4");

            string licenseTypesTranslatedDID_interactive = string.Format("DI_INTERACTIVE, " + licenseTypesBase, "2", "1", "0", "0", "1", "0", "v1.0", "Normal", "DI - Interactive Viewer", "0", "25", "0", "1", "5");
            int next_ID = 6;
            string licenseTypesTranslatedDID_pdf = string.Format("DI_PDF, " + licenseTypesBase, "2", "0", "24", "0", "0", "1", "v1.0", "Normal", "DI - PDF Creation", "2", "25", "1", "0", next_ID);
            next_ID++;
            string licenseTypesTranslatedDID_electronic = string.Format("DI_ELECTRONIC, " + licenseTypesBase, "2", "0", "12", "0", "0", "1", "v1.0", "Normal", "DI - Electronic Transmittal", "0", "25", "1", "0", next_ID);
            next_ID++;
            string licenseTypesTranslatedDID_full = string.Format("DI_FULL, " + licenseTypesBase, "2", "0", "24", "0", "1", "1", "v1.0", "Normal", "DI - Full Featured", "2", "1000", "0", "0", next_ID);
            next_ID++;
        
            string sasVersion = Versions.APP_MAJOR_VERSION.ToString() + "." + Versions.APP_MINOR_VERSION.ToString();
            string databaseVersion = Versions.DB_CURRENT_VERSION.ToString();

            string result2 =
                string.Format("INSERT INTO Licensing [LicenseType, MaxUsableArea, HoursValid, NetCount, NetWait, PdfCreation, DxfCreation, SasVersion, DBVersion, BuildName, DisplayName, RecentThreshold, MaxUsers, AdminMode, Billing, ID] VALUES " +
                           "({0}, " +
                           "({1}), " +
                           "({2}), " +
                           "({3}), " +
                           "({4}), " +
                           "({5})", licenseTypesTranslatedDTP, licenseTypesTranslatedHA, licenseTypesTranslatedDAF, licenseTypesTranslatedDID_interactive, licenseTypesTranslatedDID_pdf, licenseTypesTranslatedDID_electronic);
            result2 = result2.Replace("Licensing", "ssAdmin.globalLicenseType");
            result += result2;


            string tableColumnDesignatorScript =
                string.Format("DECLARE @tablename nvarchar(128){0}" +
                              "DECLARE @colname nvarchar(128){0}" +
                              "DECLARE @friendlyColumnName nvarchar(128){0}" +
                              "DECLARE @friendlyTableName nvarchar(128){0}" +
                              "DECLARE @visible bit{0}" +
                              "DECLARE @colID int{0}{0}", nl);

            result += tableColumnDesignatorScript;

            result += string.Format("SET @friendlyTableName = '_None'{0}" +
                                    "SET @tablename = '{1}'{0}" +
                                    "SET @colname = 'ID'{0}" +
                                    "SET @friendlyColumnName = N'Slab ID'{0}" +
                                    "SET @visible = 0{0}" +
                                    "{0}", nl, Resources.MDFNotUsed1Type);

            return result;
        }
        
        private static bool CreateDatabase(DBSetupAndUpgradeParameters dbSetupAndUpgradeParameters, bool justCreateTables, int forcedVersion = -1)
        {
            new FendetoSuppressExceptionDisplay(true);
            bool bResult = false;
            try
            {
                // Execute database creation job
                string creationScript = GetCreateScript(dbSetupAndUpgradeParameters.ConnectionDatabase) +
                                        GetUseScript(dbSetupAndUpgradeParameters.ConnectionDatabase) +
                                        GetBuildScript(forcedVersion);
                using (SqlConnection sqlConInstance = new SqlConnection(dbSetupAndUpgradeParameters.ConnectionStringNoCatalog))
                {
                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(creationScript, sqlConInstance);
                        sqlCommand.CommandTimeout = 300;
                        sqlConInstance.Open();
                        sqlCommand.ExecuteNonQuery();
                        bResult = true;

                        #region Set Database Options

                        // Set READ_COMMITTED_SNAPSHOT on (makes it so that connection block/abort operations for long running updates are off)
                        string snapshotScript = string.Format(@"ALTER DATABASE {0} SET READ_COMMITTED_SNAPSHOT ON", QuoteIdentifier(dbSetupAndUpgradeParameters.ConnectionDatabase));
                        SqlCommand sqlCommandB = new SqlCommand(snapshotScript, sqlConInstance);
                        sqlCommandB.CommandTimeout = 300;
                        sqlCommandB.ExecuteNonQuery();

                        #endregion

                        if (justCreateTables || forcedVersion > -1)
                            return bResult;

                        // Execute database build job
                        SystemSettings settings = new SystemSettings();
                        string buildScript = GetUseScript(dbSetupAndUpgradeParameters.ConnectionDatabase) + Strings.NewLine + Resources.MDFInsertionScript;
                        FileHelper fileHelper = dbSetupAndUpgradeParameters.DatabaseFileHelper;
                        string mdfPath = fileHelper.ExistingDatabaseFileName; // should still be valid even if file has been moved
                        DirectoryInfo directoryInfo = new DirectoryInfo(mdfPath);
                        string ConnectionDataDirectory = directoryInfo.Parent.FullName + @"\";
                        if (settings.ServerConnection.Length > 0)
                        {
                            DirectoryInfo di = new DirectoryInfo(dbSetupAndUpgradeParameters.DataDirectory);
                            ConnectionDataDirectory = di.FullName + @"\";
                        }
                        else
                        {
                            DirectoryInfo di = new DirectoryInfo(dbSetupAndUpgradeParameters.DataDirectory);
                            ConnectionDataDirectory = di.FullName + @"\";
                        }

                        buildScript = buildScript.Replace("{DataDirectory}", ConnectionDataDirectory);
                        buildScript = buildScript.Replace("{MDFFilePath}", mdfPath);

                        DebugAssert.Show(buildScript, "Build script hack point");

                        sqlCommand = new SqlCommand(buildScript, sqlConInstance);
                        sqlCommand.CommandTimeout = 300;
                        sqlCommand.ExecuteNonQuery();
                        bResult = true;
                    }
                    catch (Exception ex)
                    {
                        bResult = false;
                        // error message displayed elsewhere
                        DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(ex));
                    }
                    finally
                    {
                        if (sqlConInstance != null)
                            sqlConInstance.Close();
                    }
                }
            }
            finally
            {
            }
            return bResult;
        }

        internal static void SetDBVersion(string sqlConnection, int currentDBVersion)
        {
            using (SqlConnection sqlConInstance = new SqlConnection(sqlConnection))
            {
                string script = string.Format("EXECUTE ssAdmin.globalTable_Update N'_Table_Designation', N'License', N'DBVersion', {0}", currentDBVersion);
                SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance);

                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception)
                {
                }
            }
        }

        public static bool OperatingOnLocalMachine(DBSetupAndUpgradeParameters dbUpgradeParams)
        {
            return !PMNetInfo.HostNameOrAddress.StringCompareIgnoreCase(dbUpgradeParams.SqlConInstance.DataSource);
        }

        private static bool UpgradeAsNeeded(DBSetupAndUpgradeParameters dbUpgradeParams)
        {
            int DBVersion = 0, licenseVersion = 0, sasVersion = 0;
            using (SlabsmithDBDataContext dc = new SlabsmithDBDataContext(dbUpgradeParams.ConnectionString))
            {
                GetDBVersionResult dbVersionResult = dc.GetDBVersion().FirstOrDefault();
                if (dbVersionResult == null)
                    return false;
                DBVersion = dbVersionResult.DBVersion;
                licenseVersion = Program.SchemaVersion;
                sasVersion = dbVersionResult.SASVersion;
                // Must synchronize these old versions before continuing     
                if (DBVersion < licenseVersion)
                {
                    // Update version in the TBLLicense table
                    SetDBVersion(dbUpgradeParams.SqlConInstance.ConnectionString, licenseVersion);

                    // Handle version differences (upgrades) in the Database and elsewhere
                    int result = SlabsmithDBUpgrade.UpgradeDB(dbUpgradeParams, Convert.ToInt32(licenseVersion));
                    if (result > 0)
                    {
                        SlabsmithDBUpgrade.UpgradeMessage(dbUpgradeParams, "Success", Convert.ToInt32(licenseVersion), Convert.ToInt32(result), DBVersion);
                        return true;
                    }
                    if (result < 0)
                        DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException",
                            string.Format("Database unknown failure during upgrade operation\nUpgradeDB\n"));
                    else
                        DebugAssert.Error("Database upgrade failure during upgrade operation\nUpgradeDB\n");
                    return false;
                }

                System.Windows.Forms.Application.DoEvents();
            }
            return true;
        }

        public static bool SetupDatabase(DBSetupAndUpgradeParameters dbSetupAndUpgradeParameters, bool forceCreate, bool justCreateTables, bool inchUnits, int forcedVersion = -1)
        {
            SlabsmithDBUpgrade.CreateSlabtributes createSlabtributes = dbSetupAndUpgradeParameters.CreateSlabtributes;
            SlabsmithDBUpgrade.CopyCustomSlabtributeDefs copySlabtributes = dbSetupAndUpgradeParameters.CopySlabtributes;
            SlabsmithDBUpgrade.UpgradeSlabsTo21 up21 = dbSetupAndUpgradeParameters.UpgradeTo21;
            SlabsmithDBUpgrade.UpgradeJobs upJobs = dbSetupAndUpgradeParameters.UpgradeJobs;

            try
            {
                if (up21 != null)
                    MessageManager.DisplayMessage("Forcing creation of brand new database to upgrade");
                // create from nothing
                if (forceCreate)
                {
                    MessageManager.DisplayMessage("Forcing DB creation");
                    if (!CreateDatabase(dbSetupAndUpgradeParameters, justCreateTables, forcedVersion))
                        return false;
                }
                else
                {
                    MessageManager.DisplayMessage("Phase 1/8\nChecking Existing Database");

                    // A database it fails to detect (as when switching servers)
                    // is reported as missing
                    bool forceCreateFailOK = false;
                    try
                    {
                        // Check for database existence
                        using (SlabsmithDBDataContext dc = new SlabsmithDBDataContext(dbSetupAndUpgradeParameters.ConnectionString))
                        {
                            try
                            {
                                GetDBVersionResult dbVersionResult = dc.GetDBVersion().FirstOrDefault();
                                if (dbVersionResult == null)
                                    forceCreateFailOK = true;
                                if (dbVersionResult == null)
                                    throw (new Exception());
                            }
                            catch (Exception)
                            {
                                forceCreateFailOK = true;
                            }
                        }
                        if (forceCreateFailOK)
                        {
                            MessageManager.DisplayMessage("Program.NoSlabsmithDatabase\nSlabSmith database\n{0}\non server {1}\ndoes not exist or the username and password are not correct. Please confirm that the database configuration values in the SlabSmith.exe.config file are correct.", dbSetupAndUpgradeParameters.ConnectionDatabase, dbSetupAndUpgradeParameters.SqlConInstance.DataSource);
                            return false;
                        }
                        MessageManager.DisplayMessage("   done");

                        // Don't make these the default parameters -- it doesn't work because the program hasn't been initialized
                        // and will throw an error
                        MessageManager.DisplayMessage("Phase 2/8\nUpgrading Database");
                        if (UpgradeAsNeeded(dbSetupAndUpgradeParameters) == false)
                        {
                            switch (MessageManager.DisplayCustomMessage(PelleVio.Program.ApplicationName, "Unable to modify database at {0} using server {1}. Check to make sure that your username and password are correct and that you have network access.\r\rAutomatically create a new database?", "Yes", "No", null, dbSetupAndUpgradeParameters.ConnectionDatabase, dbSetupAndUpgradeParameters.SqlConInstance.DataSource))
                            {
                                case MessageManager.ButtonIndices.Indices.Idx0:
                                    // Create the new database now
                                    try
                                    {
                                        if (!CreateDatabase(dbSetupAndUpgradeParameters, justCreateTables, forcedVersion))
                                            throw (new Exception());
                                        DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Database Creation", "Success");
                                    }
                                    catch (Exception)
                                    {
                                        if (MessageManager.DisplayCustomMessage(PelleVio.Program.ApplicationName, "Database creation failed.\rClose program?", "Yes", "No") == MessageManager.ButtonIndices.Indices.Idx0)
                                            return false;
                                        MessageManager.DisplayMessage("Conversion cannot continue");
                                    }
                                    break;
                                case MessageManager.ButtonIndices.Indices.Idx1:
                                    if (MessageManager.DisplayCustomMessage(PelleVio.Program.ApplicationName, "Conversion cannot continue.\rClose program?", "Yes", "No", null) == MessageManager.ButtonIndices.Indices.Idx0)
                                        return false;
                                    MessageManager.DisplayMessage("Conversion cannot continue");
                                    break;
                            }
                        }
                        MessageManager.DisplayMessage("   done");
                        MessageManager.DisplayMessage("\rDatabase ready");
                    }
                    catch (Exception)
                    {
                        // This is an expected condition when the engine was not able to
                        // connect to ANY database. It generally happens when database is switched from server to local
                    }
                }
            }
            finally
            {
            }

            if (justCreateTables)
                return true;


            MessageManager.DisplayMessage("\r\rGenerating Presentation\r");

            MessageManager.DisplayMessage("   done");

            return true;
        }

        private static void SetSystemUnits(DBSetupAndUpgradeParameters dbSetupAndUpgradeParameters, bool inchUnits)
        {
            dbSetupAndUpgradeParameters.SqlConInstance.Open();
            string buildScript = Strings.NewLine + Resources.MDFInsertionScript;
            using (SqlCommand sqlCommand = new SqlCommand(buildScript, dbSetupAndUpgradeParameters.SqlConInstance))
            {
                sqlCommand.CommandTimeout = 300;
                try
                {
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(ex));
                }
            }

            System.Windows.Forms.Application.DoEvents();
            dbSetupAndUpgradeParameters.SqlConInstance.Close();
        }

        public object GetExtendedProperty(string property)
        {
            DebugMonitor.SqlLog();
            string script =
                    "SELECT Convert(nvarchar(255),Value) AS value FROM fn_listextendedproperty(N'EngineProperty', default, default, default, default, default, default) WHERE [objname] = @property";
            using (SqlConnection sqlConInstance = new SqlConnection(Connection.ConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance)
                {
                    CommandTimeout = 300
                })
                {
                    sqlCommand.Parameters.AddWithValue("@property", property ?? string.Empty);
                    sqlConInstance.Open();
                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    reader.Read();
                    object result = reader["value"];
                    reader.Close();
                    sqlConInstance.Close();
                    return result;
                }
            }
        }

        /// <summary>
        /// Can be used anytime, including before user authentication
        /// </summary>
        public static object GetExtendedProperty(string connectionString, string property)
        {
            DebugMonitor.SqlLog();
            using (SqlConnection sqlConInstance = new SqlConnection(connectionString))
            {
                string sqlForProperty =
                        "SELECT objname AS name, Convert(nvarchar(255),Value) AS value FROM fn_listextendedproperty(@property, default, default, default, default, default, default)";
                using (SqlCommand sqlCommand = new SqlCommand(sqlForProperty, sqlConInstance)
                {
                    CommandTimeout = 300
                })
                {
                    sqlCommand.Parameters.AddWithValue("@property", property ?? string.Empty);
                    try
                    {
                        sqlConInstance.Open();
                        SqlDataReader reader = sqlCommand.ExecuteReader();
                        reader.Read();
                        string objname = (string)reader["name"];
                        object value = reader["value"];
                        string objvalue = (string)reader["value"];
                        reader.Close();
                        sqlConInstance.Close();
                        return value;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
        }

        #endregion

        #region Check Version

        internal static int GetDBVersion(string connectionString)
        {
            DebugMonitor.SqlLog();
            using (SqlConnection sqlConInstance = new SqlConnection(connectionString))
            {
                string script = "SELECT db_version as DBVersion FROM ssAdmin.globalLicense";
                using (SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance)
                {
                    CommandTimeout = 300
                })
                {
                    try
                    {
                        sqlConInstance.Open();
                        SqlDataReader reader = sqlCommand.ExecuteReader();
                        reader.Read();
                        int result = (int)reader["DBVersion"];
                        reader.Close();
                        sqlConInstance.Close();
                        DebugMonitor.SqlLog("GetDBVersionResult", string.Format("{0}", result));
                        return result;
                    }
                    catch (Exception ex)
                    {
                        DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(ex));
                    }
                }
            }
            return NWConstants.DefaultInvalidUsedAreaValue;
        }

        /// <summary>
        /// Can be used anytime, including before user authentication
        /// </summary>
        public static VersionCheck CheckVersion(string connectionString, out int detectedDBVersion)
        {
            DebugMonitor.SqlLog();
            using (SqlConnection sqlConInstance = new SqlConnection(connectionString))
            {
                string script =
                    "SELECT " +
                    /* 0 */ "  (SELECT cast(MAX(version) AS Int) FROM " +
                    "        (SELECT version FROM ssAdmin.globalDBVersion UNION" + new DBSchemaVersion(Program.SchemaVersion).SQLVersionUnion + ") last)," +
                    /* 1 */ "  (SELECT db_version as DBVersion FROM ssAdmin.globalLicense)";

                using (SqlCommand sqlCommand = new SqlCommand(script, sqlConInstance)
                {
                    CommandTimeout = 300
                })
                {
                    try
                    {
                        sqlConInstance.Open();

                        SqlDataReader reader = sqlCommand.ExecuteReader();
                        reader.Read();
                        int lastSchema = (int)reader[0];
                        detectedDBVersion = (int)reader[1];
                        reader.Close();

                        VersionCheck partialResult = new VersionCheck();
                        if (detectedDBVersion < lastSchema)
                        {
                            partialResult.Compared = VersionCheckResult.VC_DBMinorVersionError;
                            return partialResult;
                        }

                        sqlConInstance.Close();

                        if (partialResult.Compared == VersionCheckResult.VC_DBMinorVersionError)
                            detectedDBVersion = Versions.DB_CURRENT_VERSION;
                        if (partialResult.Compared == VersionCheckResult.VC_DBMajorVersionError)
                            detectedDBVersion = Versions.DB_CURRENT_VERSION;
                        return partialResult;
                    }
                    catch (Exception ex)
                    {
                        DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(ex));

                        detectedDBVersion = Versions.DB_INVALID_VERSION;
                        return new VersionCheck()
                        {
                            ServerIncorrect = VersionCheckResult.VC_ServerIncorrect
                        };
                    }
                }
            }
        }

        public  bool StandardizedSubmitChanges()
        {
            bool result = true;

            StandardizedSubmitChanges(ref result);
            if (result == false)
            {
                DebugMonitor.SqlLog("SubmitChanges() Failure", string.Format(null, SQLResults));
            }

            return result;
        }

        public string SQLResults { get; private set; }

        // If an exception occurs in the process of changing
        // the id of a object to resolve a unique constraint
        // exception, then submit changes will throw an exception
        // of type type
        public void StandardizedSubmitChanges(ref bool success)
        {
            const int maximumTries = 5;

            success = false;

            if (ChangeConflicts.Count != 0)
                throw (new ChangeConflictException("Why is there a non-zero ChangeConflicts"));

            new FendetoSuppressExceptionDisplay(true);
            for (int i = 0; i < maximumTries; i++)
                try
                {
                    SubmitChanges();
                    SQLResults = "SUCCESS";
                    success = true;
                    return;
                }
                catch (global::System.Data.Linq.ChangeConflictException cex)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(cex));
                    try
                    {
                        // Make all changes succeed using current values silently
                        // This is necessary because if ChangeConflicts are not empty, 
                        // all subsequent transactions will fail.
                        foreach (ObjectChangeConflict changeConflict in ChangeConflicts)
                            changeConflict.Resolve(RefreshMode.KeepCurrentValues);

                        InterlockedIncrement(ref ChangeConflictRetryCount);

                        SQLResults = string.Format("CHANGECONFLICTRETRYCOUNT {0}", ChangeConflictRetryCount);
                    }
                    catch (Exception exception)
                    {
                        DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(exception));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(ex));
                    SQLResults = ex.Message;
                    return;
                }
        }


        // Mutex

        public bool CreateMutex()
        {
            // Create Mutex if it does not exist
            using (SqlConnection sqlConInstance = new SqlConnection(Connection.ConnectionString))
            {
                string execute = string.Format("EXEC ssAdmin.globalMutex_Insert");

                SqlCommand sqlCommand = new SqlCommand(execute, sqlConInstance);
                sqlCommand.CommandTimeout = 300;

                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(exception));
                    return false;
                }
                finally
                {
                    if (sqlConInstance != null)
                        sqlConInstance.Close();
                }
            }
            return true;
        }

        public bool ValidateMutex()
        {
            using (SqlConnection sqlConInstance = new SqlConnection(Connection.ConnectionString))
            {
                string execute = string.Format("EXEC ssAdmin.globalMutex_Valid");

                SqlCommand sqlCommand = new SqlCommand(execute, sqlConInstance);
                sqlCommand.CommandTimeout = 300;

                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(exception));
                    return false;
                }
                finally
                {
                    if (sqlConInstance != null)
                        sqlConInstance.Close();
                }
            }
            return true;
        }

        public void ReleaseMutex()
        {
            using (SqlConnection sqlConInstance = new SqlConnection(Connection.ConnectionString))
            {
                string execute = string.Format("EXEC ssAdmin.globalMutex_Delete");

                SqlCommand sqlCommand = new SqlCommand(execute, sqlConInstance);
                sqlCommand.CommandTimeout = 300;

                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(exception));
                }
            }
        }

        public void ForceCacheValidation()
        {
            using (SqlConnection sqlConInstance = new SqlConnection(Connection.ConnectionString))
            {
                string execute = string.Format("EXEC ssAdmin.globalMutex_ForceValidation");

                SqlCommand sqlCommand = new SqlCommand(execute, sqlConInstance);
                sqlCommand.CommandTimeout = 300;

                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(exception));
                }
            }
        }

        public void FlushCache()
        {
            using (SqlConnection sqlConInstance = new SqlConnection(Connection.ConnectionString))
            {
                string execute = string.Format("ssAdmin.FlushCache");

                SqlCommand sqlCommand = new SqlCommand(execute, sqlConInstance);
                sqlCommand.CommandTimeout = 300;
                sqlCommand.CommandType = CommandType.StoredProcedure;

                try
                {
                    sqlConInstance.Open();
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception exception)
                {
                    DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "Program.SlabsmithException", GetExceptionDetails(exception));
                }
            }
        }

        #endregion
    }
}

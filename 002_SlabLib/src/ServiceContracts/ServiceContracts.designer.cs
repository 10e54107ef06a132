#pragma warning disable 1591

namespace ServiceContracts
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="NWD.Licenses")]
	public class License : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _LicenseID;
		
		private string _HardwareID;
		
		private string _Product;
		
		private string _Version;
		
		private System.Nullable<int> _Maintenance;
		
		private System.Nullable<System.DateTime> _StartDate;
		
		private System.Nullable<System.DateTime> _EndDate;
		
		private string _Code;
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

		public License()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LicenseID", AutoSync=AutoSync.OnInsert, DbType="uniqueidentifier NOT NULL", IsPrimaryKey=true, IsDbGenerated=true)]
		public System.Guid LicenseID
		{
			get
			{
				return default(System.Guid);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HardwareID", DbType="nvarchar(16) NOT NULL", CanBeNull=false)]
		public string HardwareID
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Product", DbType="nvarchar(32) NOT NULL", CanBeNull=false)]
		public string Product
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="nvarchar(10) NOT NULL", CanBeNull=false)]
		public string Version
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Maintenance", DbType="int")]
		public System.Nullable<int> Maintenance
		{
			get
			{
				return default(System.Nullable<int>);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartDate", DbType="date")]
		public System.Nullable<System.DateTime> StartDate
		{
			get
			{
				return default(System.Nullable<System.DateTime>);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EndDate", DbType="date")]
		public System.Nullable<System.DateTime> EndDate
		{
			get
			{
				return default(System.Nullable<System.DateTime>);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="nvarchar(2048) NOT NULL", CanBeNull=false)]
		public string Code
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}

		protected virtual void SendPropertyChanging()
		{
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
		}
	}
    
	public class GetDBVersionResult
	{
		
		private object _Version;
		
		public GetDBVersionResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="Variant")]
		public object Version
		{
			get
			{
				return default(object);
			}
			set
			{
			}
		}
	}

	public class GetRoleMembershipsResult
	{
		
		private string _DBRole;
		
		public GetRoleMembershipsResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DBRole", DbType="varchar(30)")]
		public string DBRole
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
	}
    
	public class GetActionsForTableResult
	{
		
		private string _Name;
		
		public GetActionsForTableResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_Name", DbType="nvarchar(128) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
	}
    
	public class GetRolesResult
	{
		
		private string _Role;
		
		private object _Description;
		
		public GetRolesResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Role", DbType="nvarchar(128)")]
		public string Role
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="Variant")]
		public object Description
		{
			get
			{
				return default(object);
			}
			set
			{
			}
		}
	}
    
	public class GetRoleViewPermissionsResult
	{
		
		private string _PermissionName;
		
		public GetRoleViewPermissionsResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="permission_name", Storage="_PermissionName", DbType="nvarchar(60)")]
		public string PermissionName
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
	}
    
	public class CreateMultipleInventoryIDResult
	{
		
		private string _Id;
		
		public CreateMultipleInventoryIDResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="id", Storage="_Id", DbType="nvarchar(32)")]
		public string Id
		{
			get
			{
				return default(string);
			}
			set
			{
			}
		}
	}
}
#pragma warning restore 1591

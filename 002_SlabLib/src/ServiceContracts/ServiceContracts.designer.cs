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
				return this._LicenseID;
			}
			set
			{
				if ((this._LicenseID != value))
				{
					this.SendPropertyChanging();
					this._LicenseID = value;
					this.SendPropertyChanged("LicenseID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HardwareID", DbType="nvarchar(16) NOT NULL", CanBeNull=false)]
		public string HardwareID
		{
			get
			{
				return this._HardwareID;
			}
			set
			{
				if ((this._HardwareID != value))
				{
					this.SendPropertyChanging();
					this._HardwareID = value;
					this.SendPropertyChanged("HardwareID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Product", DbType="nvarchar(32) NOT NULL", CanBeNull=false)]
		public string Product
		{
			get
			{
				return this._Product;
			}
			set
			{
				if ((this._Product != value))
				{
					this.SendPropertyChanging();
					this._Product = value;
					this.SendPropertyChanged("Product");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="nvarchar(10) NOT NULL", CanBeNull=false)]
		public string Version
		{
			get
			{
				return this._Version;
			}
			set
			{
				if ((this._Version != value))
				{
					this.SendPropertyChanging();
					this._Version = value;
					this.SendPropertyChanged("Version");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Maintenance", DbType="int")]
		public System.Nullable<int> Maintenance
		{
			get
			{
				return this._Maintenance;
			}
			set
			{
				if ((this._Maintenance != value))
				{
					this.SendPropertyChanging();
					this._Maintenance = value;
					this.SendPropertyChanged("Maintenance");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartDate", DbType="date")]
		public System.Nullable<System.DateTime> StartDate
		{
			get
			{
				return this._StartDate;
			}
			set
			{
				if ((this._StartDate != value))
				{
					this.SendPropertyChanging();
					this._StartDate = value;
					this.SendPropertyChanged("StartDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EndDate", DbType="date")]
		public System.Nullable<System.DateTime> EndDate
		{
			get
			{
				return this._EndDate;
			}
			set
			{
				if ((this._EndDate != value))
				{
					this.SendPropertyChanging();
					this._EndDate = value;
					this.SendPropertyChanged("EndDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="nvarchar(2048) NOT NULL", CanBeNull=false)]
		public string Code
		{
			get
			{
				return this._Code;
			}
			set
			{
				if ((this._Code != value))
				{
					this.SendPropertyChanging();
					this._Code = value;
					this.SendPropertyChanged("Code");
				}
			}
		}

		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
				this.PropertyChanging(this, emptyChangingEventArgs);
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
    
	public class GetDBVersionResult
	{
		
		private object _Version;
		
		private int _DBVersion;
		
		private int _SASVersion;
		
		public GetDBVersionResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="Variant")]
		public object Version
		{
			get
			{
				return this._Version;
			}
			set
			{
				if ((this._Version != value))
				{
					this._Version = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DBVersion", DbType="Int NOT NULL")]
		public int DBVersion
		{
			get
			{
				return this._DBVersion;
			}
			set
			{
				this._DBVersion = value;
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SASVersion", DbType="Int NOT NULL")]
		public int SASVersion
		{
			get
			{
				return this._SASVersion;
			}
			set
			{
				this._SASVersion = value;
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
				return this._DBRole;
			}
			set
			{
				if ((this._DBRole != value))
				{
					this._DBRole = value;
				}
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
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this._Name = value;
				}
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
				return this._Role;
			}
			set
			{
				if ((this._Role != value))
				{
					this._Role = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="Variant")]
		public object Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this._Description = value;
				}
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
				return this._PermissionName;
			}
			set
			{
				if ((this._PermissionName != value))
				{
					this._PermissionName = value;
				}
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
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this._Id = value;
				}
			}
		}
	}
}
#pragma warning restore 1591

using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using System;

namespace ServiceContracts
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="Audit.AttachmentJobItem")]
	public class AuditAttachmentsJobItem : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private System.Guid _AttachmentJobItemTransactionID;

		private System.Guid _AttachmentUID;

		private System.DateTime _Timestamp;

		private string _Activity;

		private string _Username;

		private string _Before;

		private string _After;

		private EntityRef<AttachmentsJobItem> _AttachmentsJobItem;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttachmentJobItemTransactionID", AutoSync=AutoSync.OnInsert, DbType="uniqueidentifier NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Guid AttachmentJobItemTransactionID
		{
			get
			{
				return this._AttachmentJobItemTransactionID;
			}
			set
			{
				if ((this._AttachmentJobItemTransactionID != value))
				{
					this.SendPropertyChanging();
					this._AttachmentJobItemTransactionID = value;
					this.SendPropertyChanged("AttachmentJobItemTransactionID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttachmentUID", DbType="uniqueidentifier NOT NULL")]
		public System.Guid AttachmentUID
		{
			get
			{
				return this._AttachmentUID;
			}
			set
			{
				if ((this._AttachmentUID != value))
				{
					this.SendPropertyChanging();
					this._AttachmentUID = value;
					this.SendPropertyChanged("AttachmentUID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Timestamp]", Storage="_Timestamp", AutoSync=AutoSync.Always, DbType="datetime NOT NULL", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.DateTime Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				if ((this._Timestamp != value))
				{
					this.SendPropertyChanging();
					this._Timestamp = value;
					this.SendPropertyChanged("Timestamp");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Activity", DbType="nvarchar(256) NOT NULL", CanBeNull=false)]
		public string Activity
		{
			get
			{
				return this._Activity;
			}
			set
			{
				if ((this._Activity != value))
				{
					this.SendPropertyChanging();
					this._Activity = value;
					this.SendPropertyChanged("Activity");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Username", DbType="nvarchar(64) NOT NULL", CanBeNull=false)]
		public string Username
		{
			get
			{
				return this._Username;
			}
			set
			{
				if ((this._Username != value))
				{
					this.SendPropertyChanging();
					this._Username = value;
					this.SendPropertyChanged("Username");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Before]", Storage="_Before", DbType="nvarchar(256)")]
		public string Before
		{
			get
			{
				return this._Before;
			}
			set
			{
				if ((this._Before != value))
				{
					this.SendPropertyChanging();
					this._Before = value;
					this.SendPropertyChanged("Before");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[After]", Storage="_After", DbType="nvarchar(256)")]
		public string After
		{
			get
			{
				return this._After;
			}
			set
			{
				if ((this._After != value))
				{
					this.SendPropertyChanging();
					this._After = value;
					this.SendPropertyChanged("After");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="AttachmentsJobItem_AuditAttachmentsJobItem", Storage="_AttachmentsJobItem", ThisKey="AttachmentUID", OtherKey="AttachmentID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public AttachmentsJobItem AttachmentsJobItem
		{
			get
			{
				return this._AttachmentsJobItem.Entity;
			}
			set
			{
				if ((this._AttachmentsJobItem.Entity != value))
				{
					this.SendPropertyChanging();
					this._AttachmentsJobItem.Entity = value;
					if ((value != null))
					{
						this._AttachmentUID = value.AttachmentID;
					}
					this.SendPropertyChanged("AttachmentsJobItem");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="Audit.Slab")]
	public class AuditSlab : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private System.Guid _SlabTransactionID;

		private System.Guid _SlabUID;

		private System.DateTime _Timestamp;

		private string _Activity;

		private string _Username;

		private string _Before;

		private string _After;

		private EntityRef<Slab> _Slab;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabTransactionID", AutoSync=AutoSync.OnInsert, DbType="uniqueidentifier NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Guid SlabTransactionID
		{
			get
			{
				return this._SlabTransactionID;
			}
			set
			{
				if ((this._SlabTransactionID != value))
				{
					this.SendPropertyChanging();
					this._SlabTransactionID = value;
					this.SendPropertyChanged("SlabTransactionID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabUID", DbType="uniqueidentifier NOT NULL")]
		public System.Guid SlabUID
		{
			get
			{
				return this._SlabUID;
			}
			set
			{
				if ((this._SlabUID != value))
				{
					this.SendPropertyChanging();
					this._SlabUID = value;
					this.SendPropertyChanged("SlabUID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Timestamp]", Storage="_Timestamp", AutoSync=AutoSync.Always, DbType="datetime NOT NULL", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.DateTime Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				if ((this._Timestamp != value))
				{
					this.SendPropertyChanging();
					this._Timestamp = value;
					this.SendPropertyChanged("Timestamp");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Activity", DbType="nvarchar(256) NOT NULL", CanBeNull=false)]
		public string Activity
		{
			get
			{
				return this._Activity;
			}
			set
			{
				if ((this._Activity != value))
				{
					this.SendPropertyChanging();
					this._Activity = value;
					this.SendPropertyChanged("Activity");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Username", DbType="nvarchar(64) NOT NULL", CanBeNull=false)]
		public string Username
		{
			get
			{
				return this._Username;
			}
			set
			{
				if ((this._Username != value))
				{
					this.SendPropertyChanging();
					this._Username = value;
					this.SendPropertyChanged("Username");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Before]", Storage="_Before", DbType="nvarchar(max)")]
		public string Before
		{
			get
			{
				return this._Before;
			}
			set
			{
				if ((this._Before != value))
				{
					this.SendPropertyChanging();
					this._Before = value;
					this.SendPropertyChanged("Before");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[After]", Storage="_After", DbType="nvarchar(max)")]
		public string After
		{
			get
			{
				return this._After;
			}
			set
			{
				if ((this._After != value))
				{
					this.SendPropertyChanging();
					this._After = value;
					this.SendPropertyChanged("After");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Slab_AuditSlab", Storage="_Slab", ThisKey="SlabUID", OtherKey="SlabID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Slab Slab
		{
			get
			{
				return this._Slab.Entity;
			}
			set
			{
				if ((this._Slab.Entity != value))
				{
					this.SendPropertyChanging();
					this._Slab.Entity = value;
					if ((value != null))
					{
						this._SlabUID = value.SlabID;
					}
					this.SendPropertyChanged("Slab");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="Audit.Job")]
	public class AuditJob : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private System.Guid _JobTransactionID;

		private System.Guid _JobUID;

		private System.DateTime _Timestamp;

		private string _Activity;

		private string _Username;

		private string _Before;

		private string _After;

		private EntityRef<Job> _Job;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JobTransactionID", AutoSync=AutoSync.OnInsert, DbType="uniqueidentifier NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Guid JobTransactionID
		{
			get
			{
				return this._JobTransactionID;
			}
			set
			{
				if ((this._JobTransactionID != value))
				{
					this.SendPropertyChanging();
					this._JobTransactionID = value;
					this.SendPropertyChanged("JobTransactionID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JobUID", DbType="uniqueidentifier NOT NULL")]
		public System.Guid JobUID
		{
			get
			{
				return this._JobUID;
			}
			set
			{
				if ((this._JobUID != value))
				{
					this.SendPropertyChanging();
					this._JobUID = value;
					this.SendPropertyChanged("JobUID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Timestamp]", Storage="_Timestamp", AutoSync=AutoSync.Always, DbType="datetime NOT NULL", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.DateTime Timestamp
		{
			get
			{
				return this._Timestamp;
			}
			set
			{
				if ((this._Timestamp != value))
				{
					this.SendPropertyChanging();
					this._Timestamp = value;
					this.SendPropertyChanged("Timestamp");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Activity", DbType="nvarchar(256) NOT NULL", CanBeNull=false)]
		public string Activity
		{
			get
			{
				return this._Activity;
			}
			set
			{
				if ((this._Activity != value))
				{
					this.SendPropertyChanging();
					this._Activity = value;
					this.SendPropertyChanged("Activity");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Username", DbType="nvarchar(64) NOT NULL", CanBeNull=false)]
		public string Username
		{
			get
			{
				return this._Username;
			}
			set
			{
				if ((this._Username != value))
				{
					this.SendPropertyChanging();
					this._Username = value;
					this.SendPropertyChanged("Username");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Before]", Storage="_Before", DbType="nvarchar(64)")]
		public string Before
		{
			get
			{
				return this._Before;
			}
			set
			{
				if ((this._Before != value))
				{
					this.SendPropertyChanging();
					this._Before = value;
					this.SendPropertyChanged("Before");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[After]", Storage="_After", DbType="nvarchar(64)")]
		public string After
		{
			get
			{
				return this._After;
			}
			set
			{
				if ((this._After != value))
				{
					this.SendPropertyChanging();
					this._After = value;
					this.SendPropertyChanged("After");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Job_AuditJob", Storage="_Job", ThisKey="JobUID", OtherKey="JobID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Job Job
		{
			get
			{
				return this._Job.Entity;
			}
			set
			{
				if ((this._Job.Entity != value))
				{
					this.SendPropertyChanging();
					this._Job.Entity = value;
					if ((value != null))
					{
						this._JobUID = value.JobID;
					}
					this.SendPropertyChanged("Job");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591

using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using System;

namespace ServiceContracts
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Calibrations")]
	public class Calibration : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private System.Guid _CalibrationID;

		private string _Name;

		private global::System.Data.Linq.Binary _Data;

		private bool _Inactive;

		private System.DateTime _Timestamp;

		private EntitySet<Slabtribute> _Slabtributes;

		public Calibration()
		{
			this._Slabtributes = new EntitySet<Slabtribute>(new Action<Slabtribute>(this.SlabtributesAttach), new Action<Slabtribute>(this.SlabtributesDetach));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CalibrationID", DbType="uniqueidentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid CalibrationID
		{
			get
			{
				return this._CalibrationID;
			}
			set
			{
				if ((this._CalibrationID != value))
				{
					this.SendPropertyChanging();
					this._CalibrationID = value;
					this.SendPropertyChanged("CalibrationID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="nvarchar(64)")]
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
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Data]", Storage="_Data", DbType="varbinary(max)", UpdateCheck=UpdateCheck.Never)]
		public global::System.Data.Linq.Binary Data
		{
			get
			{
				return this._Data;
			}
			set
			{
				if ((this._Data != value))
				{
					this.SendPropertyChanging();
					this._Data = value;
					this.SendPropertyChanged("Data");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Inactive", DbType="bit NOT NULL")]
		public bool Inactive
		{
			get
			{
				return this._Inactive;
			}
			set
			{
				if ((this._Inactive != value))
				{
					this.SendPropertyChanging();
					this._Inactive = value;
					this.SendPropertyChanged("Inactive");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Timestamp]", Storage="_Timestamp", AutoSync=AutoSync.Always, DbType="date NOT NULL", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Calibration_Slabtribute", Storage="_Slabtributes", ThisKey="CalibrationID", OtherKey="CalibrationUID")]
		public EntitySet<Slabtribute> Slabtributes
		{
			get
			{
				return this._Slabtributes;
			}
			set
			{
				this._Slabtributes.Assign(value);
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
		private void SlabtributesAttach(Slabtribute entity)
		{
		}

		private void SlabtributesDetach(Slabtribute entity)
		{
		}
	}
}
#pragma warning restore 1591

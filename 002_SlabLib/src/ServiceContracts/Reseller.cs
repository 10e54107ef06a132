/*
 * Maps one row of dbo.Resellers to an object that LINQ to SQL can load, track and save. Each
 * column setter checks whether the new value differs. Only when it does, the setter raises
 * PropertyChanging, writes the field and then raises PropertyChanged, so a change tracker is
 * warned before the old value is lost. Jobs gathers the Job rows whose ResellerUID equals
 * ResellerID. ContactInfo is the row whose ContactInfoID equals ContactInfoUID.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Diagnostics;
using System.Linq.Expressions;

namespace ServiceContracts
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Resellers")]
	[global::System.Diagnostics.DebuggerDisplayAttribute("ID={_ID}, Name={ContactInfo.Company} ")]
	public class Reseller : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// One instance serves every property and every object. Its property name is empty, so
		/// PropertyChanging handlers learn that the object is about to change but not which member.
		/// </summary>
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs;
		private Guid _ResellerID;
		private Guid _ContactInfoUID;
		private string _ID;
		private string _Type;
		private EntitySet<Job> _Jobs;
		private global::System.Data.Linq.EntityRef<ContactInfo> _ContactInfo;
		private global::System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;
		private global::System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		public Reseller()
		{
			// The set is built here so Jobs is never null, even before the object is loaded or
			// attached. ResellerID keeps its default until something writes it.
			this._Jobs = new EntitySet<Job>();
		}
		/// <summary>
		/// Through Storage, LINQ to SQL writes loaded values straight into _ResellerID and skips
		/// this setter, so loading raises no events. As primary key, this value identifies the
		/// object to the change tracker.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResellerID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid ResellerID
		{
			get
			{
				return this._ResellerID;
			}
			set
			{
				// Equal values are skipped: assigning the same Guid again raises no events and
				// records no change.
				if ((this._ResellerID != value))
				{
					this.SendPropertyChanging();
					this._ResellerID = value;
					this.SendPropertyChanged("ResellerID");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContactInfoUID", DbType="UniqueIdentifier NOT NULL")]
		public Guid ContactInfoUID
		{
			get
			{
				return this._ContactInfoUID;
			}
			set
			{
				if ((this._ContactInfoUID != value))
				{
					this.SendPropertyChanging();
					this._ContactInfoUID = value;
					this.SendPropertyChanged("ContactInfoUID");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", DbType="NVarChar(32)")]
		public string ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Type", DbType="NVarChar(32)")]
		public string Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}
		/// <summary>
		/// Jobs are matched by comparing this ResellerID with each Job's ResellerUID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Reseller_Job", Storage="_Jobs", ThisKey="ResellerID", OtherKey="ResellerUID")]
		public EntitySet<Job> Jobs
		{
			get
			{
				return this._Jobs;
			}
			set
			{
				// Assign replaces the contents of the existing set rather than the set object, so
				// the instance bound to the association stays the same.
				this._Jobs.Assign(value);
			}
		}
		/// <summary>
		/// IsForeignKey puts the key on this side: ContactInfoUID here holds the ContactInfoID of
		/// the referenced row.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ContactInfo_Reseller", Storage="_ContactInfo", ThisKey="ContactInfoUID", OtherKey="ContactInfoID", IsForeignKey=true)]
		public ContactInfo ContactInfo
		{
			get
			{
				return this._ContactInfo.Entity;
			}
			set
			{
				// There is no equality check here, so assigning the same ContactInfo again still
				// raises both events.
				this.SendPropertyChanging();
				this._ContactInfo.Entity = value;
				this.SendPropertyChanged("ContactInfo");
			}
		}
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging
		{
			add
			{ propertyChangingHandler += value; }
			remove
			{ propertyChangingHandler -= value; }
		}
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{ propertyChangedHandler += value; }
			remove
			{ propertyChangedHandler -= value; }
		}
		protected virtual void SendPropertyChanging()
		{
			if ((propertyChangingHandler != null))
				propertyChangingHandler(this, emptyChangingEventArgs);
		}
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((propertyChangedHandler != null))
				propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
		}
		private void attach_Jobs(Job entity)
		{
		}
		private void detach_Jobs(Job entity)
		{
		}
		static Reseller()
		{
			// Runs once, before the type is first used, so the shared argument exists before any
			// instance can raise PropertyChanging.
			global::ServiceContracts.Reseller.emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		}
	}
}

/*
 * Maps one row of dbo.SlabUsableAreas to a tracked object. The row holds two Guid keys, seven
 * non-null float columns and a reference to its Slab. Each column setter compares the new value
 * with its field. Only on a difference does it raise PropertyChanging, write the field and raise
 * PropertyChanged, in that order. Slab is found by comparing SlabUID with the Slab's SlabID.
 * Setting Slab to null marks this row for deletion, and the relationship records a CASCADE delete
 * rule.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ServiceContracts
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SlabUsableAreas")]
	public class SlabUsableArea : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by all instances and properties. The empty property name tells PropertyChanging
		/// handlers that something is about to change, but not what.
		/// </summary>
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs;
		private Guid _SlabUsableAreaID;
		private Guid _SlabUID;
		private double _X;
		private double _Y;
		private double _A;
		private double _B;
		private double _C;
		private double _D;
		private double _Rotation;
		private global::System.Data.Linq.EntityRef<Slab> _Slab;
		private global::System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;
		private global::System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		/// <summary>
		/// Assigns nothing, so SlabUsableAreaID and every float hold only what a caller or the
		/// loader writes into them.
		/// </summary>
		public SlabUsableArea()
		{
		}
		/// <summary>
		/// Loaded values reach _SlabUsableAreaID directly through Storage, bypassing the setter, so
		/// materializing a row raises no events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabUsableAreaID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid SlabUsableAreaID
		{
			get
			{
				return this._SlabUsableAreaID;
			}
			set
			{
				if ((this._SlabUsableAreaID != value))
				{
					this.SendPropertyChanging();
					this._SlabUsableAreaID = value;
					this.SendPropertyChanged("SlabUsableAreaID");
				}
			}
		}
		/// <summary>
		/// Holds the SlabID of the owning Slab; the Slab association reads this value to locate its
		/// entity.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabUID", DbType="UniqueIdentifier NOT NULL")]
		public Guid SlabUID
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
		/// <summary>
		/// For double, != is true whenever either side is NaN. Setting X to NaN therefore raises
		/// both events even if X already is NaN, while setting 2.5 over 2.5 raises none. Y, A, B,
		/// C, D and Rotation behave the same way.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_X", DbType="float NOT NULL")]
		public double X
		{
			get
			{
				return this._X;
			}
			set
			{
				if ((this._X != value))
				{
					this.SendPropertyChanging();
					this._X = value;
					this.SendPropertyChanged("X");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Y", DbType="float NOT NULL")]
		public double Y
		{
			get
			{
				return this._Y;
			}
			set
			{
				if ((this._Y != value))
				{
					this.SendPropertyChanging();
					this._Y = value;
					this.SendPropertyChanged("Y");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_A", DbType="float NOT NULL")]
		public double A
		{
			get
			{
				return this._A;
			}
			set
			{
				if ((this._A != value))
				{
					this.SendPropertyChanging();
					this._A = value;
					this.SendPropertyChanged("A");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_B", DbType="float NOT NULL")]
		public double B
		{
			get
			{
				return this._B;
			}
			set
			{
				if ((this._B != value))
				{
					this.SendPropertyChanging();
					this._B = value;
					this.SendPropertyChanged("B");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_C", DbType="float NOT NULL")]
		public double C
		{
			get
			{
				return this._C;
			}
			set
			{
				if ((this._C != value))
				{
					this.SendPropertyChanging();
					this._C = value;
					this.SendPropertyChanged("C");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_D", DbType="float NOT NULL")]
		public double D
		{
			get
			{
				return this._D;
			}
			set
			{
				if ((this._D != value))
				{
					this.SendPropertyChanging();
					this._D = value;
					this.SendPropertyChanged("D");
				}
			}
		}
		/// <summary>
		/// No range is applied, so negative values or values beyond a full turn are stored as
		/// given.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Rotation", DbType="float NOT NULL")]
		public double Rotation
		{
			get
			{
				return this._Rotation;
			}
			set
			{
				if ((this._Rotation != value))
				{
					this.SendPropertyChanging();
					this._Rotation = value;
					this.SendPropertyChanged("Rotation");
				}
			}
		}
		/// <summary>
		/// DeleteOnNull means that setting Slab to null and submitting deletes this row instead of
		/// leaving it without a parent.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Slab_SlabUsableArea", Storage="_Slab", ThisKey="SlabUID", OtherKey="SlabID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Slab Slab
		{
			get
			{
				return this._Slab.Entity;
			}
			set
			{
				// No equality check: assigning the same Slab again still raises both events.
				this.SendPropertyChanging();
				this._Slab.Entity = value;
				this.SendPropertyChanged("Slab");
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
			// With no subscribers the delegate field is null, so the call is skipped.
			if ((propertyChangingHandler != null))
				propertyChangingHandler(this, emptyChangingEventArgs);
		}
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((propertyChangedHandler != null))
				propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
		}
		static SlabUsableArea()
		{
			// Runs once before first use of the type, so the shared argument is ready before any
			// setter needs it.
			global::ServiceContracts.SlabUsableArea.emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		}
	}
}

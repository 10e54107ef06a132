/*
 * Maps one row of dbo.States to a tracked object with no associations. It holds a key, a Target
 * text, a required Ordinal, a state text and a required Lock flag. Each setter raises
 * PropertyChanging, writes its field and raises PropertyChanged, but only when the value differs,
 * so a tracker sees the change before it happens.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Diagnostics;

namespace ServiceContracts
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.States")]
	[global::System.Diagnostics.DebuggerDisplayAttribute("Target={_Target}, State={_State1}, Ordinal={_Ordinal}, Lock={_Lock}")]
	public class State : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Shared by every instance and property; its empty property name does not say which member
		/// is changing.
		/// </summary>
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs;
		private Guid _StateID;
		private string _Target;
		private int _Ordinal;
		private string _State1;
		private bool _Lock;
		private global::System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;
		private global::System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		/// <summary>
		/// Sets no fields, so StateID holds only what a caller or the loader writes into it.
		/// </summary>
		public State()
		{
		}
		/// <summary>
		/// Loaded values go straight into _StateID through Storage, so loading raises no events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StateID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid StateID
		{
			get
			{
				return this._StateID;
			}
			set
			{
				if ((this._StateID != value))
				{
					this.SendPropertyChanging();
					this._StateID = value;
					this.SendPropertyChanged("StateID");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Target", DbType="NVarChar(64)")]
		public string Target
		{
			get
			{
				return this._Target;
			}
			set
			{
				if ((this._Target != value))
				{
					this.SendPropertyChanging();
					this._Target = value;
					this.SendPropertyChanged("Target");
				}
			}
		}
		/// <summary>
		/// Ordinal is int NOT NULL, so unlike a nullable ordinal it always holds a number.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Ordinal", DbType="int NOT NULL")]
		public int Ordinal
		{
			get
			{
				return this._Ordinal;
			}
			set
			{
				if ((this._Ordinal != value))
				{
					this.SendPropertyChanging();
					this._Ordinal = value;
					this.SendPropertyChanged("Ordinal");
				}
			}
		}
		/// <summary>
		/// The database column is named State, but C# forbids a member named like its enclosing
		/// type, so the property is State1 and Name maps it back.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="State", Storage="_State1", DbType="NVarChar(32)")]
		public string State1
		{
			get
			{
				return this._State1;
			}
			set
			{
				if ((this._State1 != value))
				{
					this.SendPropertyChanging();
					this._State1 = value;
					this.SendPropertyChanged("State1");
				}
			}
		}
		/// <summary>
		/// Bit NOT NULL maps to bool; assigning the flag it already holds raises no events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lock", DbType="Bit NOT NULL")]
		public bool Lock
		{
			get
			{
				return this._Lock;
			}
			set
			{
				if ((this._Lock != value))
				{
					this.SendPropertyChanging();
					this._Lock = value;
					this.SendPropertyChanged("Lock");
				}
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
			// Skipped when no handler is attached, because the delegate field is then null.
			if ((propertyChangingHandler != null))
				propertyChangingHandler(this, emptyChangingEventArgs);
		}
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((propertyChangedHandler != null))
				propertyChangedHandler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
		static State()
		{
			// Runs once before first use of State, so the shared argument exists before any setter
			// fires.
			global::ServiceContracts.State.emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		}
	}
}

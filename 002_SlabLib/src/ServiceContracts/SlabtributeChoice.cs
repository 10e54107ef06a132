/*
 * Maps one row of dbo.SlabtributeChoices: one selectable Choice text under a
 * SlabtributeDefinition, with an optional Ordinal. A new instance creates its own primary key.
 * Each column setter raises PropertyChanging, writes its field and raises PropertyChanged, and
 * does so only when the value changes. The SlabtributeDefinition association matches
 * SlabtributeDefinitionUID against the definition's DefinitionID. Clearing that association
 * deletes the choice on submit.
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
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SlabtributeChoices")]
	[global::System.Diagnostics.DebuggerDisplayAttribute("Def={SlabtributeDefinition._Name}, Choice={_Choice}, Ordinal={_Ordinal} ")]
	public partial class SlabtributeChoice : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// One shared argument with an empty property name, used for every PropertyChanging
		/// notification from every instance.
		/// </summary>
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs;
		private Guid _SlabtributeChoiceID;
		private Guid _SlabtributeDefinitionUID;
		private global::System.Nullable<int> _Ordinal;
		private string _Choice;
		private global::System.Data.Linq.EntityRef<SlabtributeDefinition> _SlabtributeDefinition;
		private global::System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;
		private global::System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		public SlabtributeChoice()
		{
			// Each new choice gets a fresh Guid at once, so it can be inserted without a caller
			// supplying a key. When a row is loaded, the stored key is then written over it
			// through Storage.
			this._SlabtributeChoiceID = Guid.NewGuid();
		}
		/// <summary>
		/// The primary key identifies the object to the change tracker. Changing it on a tracked
		/// object alters its identity.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabtributeChoiceID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid SlabtributeChoiceID
		{
			get
			{
				return this._SlabtributeChoiceID;
			}
			set
			{
				if ((this._SlabtributeChoiceID != value))
				{
					this.SendPropertyChanging();
					this._SlabtributeChoiceID = value;
					this.SendPropertyChanged("SlabtributeChoiceID");
				}
			}
		}
		/// <summary>
		/// Holds the DefinitionID of the parent SlabtributeDefinition; the association below reads
		/// this value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabtributeDefinitionUID", DbType="uniqueidentifier NOT NULL")]
		public Guid SlabtributeDefinitionUID
		{
			get
			{
				return this._SlabtributeDefinitionUID;
			}
			set
			{
				if ((this._SlabtributeDefinitionUID != value))
				{
					this.SendPropertyChanging();
					this._SlabtributeDefinitionUID = value;
					this.SendPropertyChanged("SlabtributeDefinitionUID");
				}
			}
		}
		/// <summary>
		/// Ordinal is nullable. Null != null is false, so clearing an already-null Ordinal raises
		/// nothing. Null != 0 is true, so moving between null and 0 raises both events.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Ordinal", DbType="Int")]
		public global::System.Nullable<int> Ordinal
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
		/// Choice is nullable NVarChar(64). String != compares content, so assigning an equal
		/// string from another instance raises nothing.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Choice", DbType="NVarChar(64)")]
		public string Choice
		{
			get
			{
				return this._Choice;
			}
			set
			{
				if ((this._Choice != value))
				{
					this.SendPropertyChanging();
					this._Choice = value;
					this.SendPropertyChanged("Choice");
				}
			}
		}
		/// <summary>
		/// DeleteOnNull makes a choice whose definition is set to null be deleted on submit. The
		/// CASCADE rule records that deleting the definition row deletes its choices.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SlabtributeDefinition_SlabtributeChoice", Storage="_SlabtributeDefinition", ThisKey="SlabtributeDefinitionUID", OtherKey="DefinitionID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public SlabtributeDefinition SlabtributeDefinition
		{
			get
			{
				return this._SlabtributeDefinition.Entity;
			}
			set
			{
				// No equality check, so reassigning the same definition still raises both events.
				this.SendPropertyChanging();
				this._SlabtributeDefinition.Entity = value;
				this.SendPropertyChanged("SlabtributeDefinition");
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
			// The null check skips the call when nobody has subscribed.
			if ((propertyChangingHandler != null))
				propertyChangingHandler(this, emptyChangingEventArgs);
		}
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((propertyChangedHandler != null))
				propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
		}
		static SlabtributeChoice()
		{
			// Runs once before the type is first used, so every instance finds the shared argument
			// already built.
			global::ServiceContracts.SlabtributeChoice.emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		}
	}
}

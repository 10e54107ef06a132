using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Diagnostics;
using System.Linq.Expressions;

namespace ServiceContracts
{
	/// <summary>
	/// Maps dbo.SlabtributeChoices, the allowed values for one slab attribute definition.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SlabtributeChoices")]
	[global::System.Diagnostics.DebuggerDisplayAttribute("Def={SlabtributeDefinition._Name}, Choice={_Choice}, Ordinal={_Ordinal} ")]
	public class SlabtributeChoice : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs;
		private Guid _SlabtributeChoiceID;
		private Guid _SlabtributeDefinitionUID;
		/// <summary>
		/// Ordinal is a nullable int, so choices may have no defined position. Code that sorts them
		/// must handle null.
		/// </summary>
		private global::System.Nullable<int> _Ordinal;
		private string _Choice;
		private global::System.Data.Linq.EntityRef<SlabtributeDefinition> _SlabtributeDefinition;
		private global::System.ComponentModel.PropertyChangingEventHandler propertyChangingHandler;
		private global::System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
		public SlabtributeChoice()
		{
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabtributeChoiceID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid SlabtributeChoiceID
		{
			get
			{
				return default(Guid);
			}
			set
			{
			}
		}
		/// <summary>
		/// Every choice must belong to a definition because the column is NOT NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabtributeDefinitionUID", DbType="uniqueidentifier NOT NULL")]
		public Guid SlabtributeDefinitionUID
		{
			get
			{
				return default(Guid);
			}
			set
			{
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Ordinal", DbType="Int")]
		public global::System.Nullable<int> Ordinal
		{
			get
			{
				return default(global::System.Nullable<int>);
			}
			set
			{
			}
		}
		/// <summary>
		/// Choice text is limited to 64 characters and may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Choice", DbType="NVarChar(64)")]
		public string Choice
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		/// <summary>
		/// DeleteOnNull means clearing this reference deletes the choice row on submit instead of
		/// orphaning it. Deleting the definition also cascades to its choices in the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SlabtributeDefinition_SlabtributeChoice", Storage="_SlabtributeDefinition", ThisKey="SlabtributeDefinitionUID", OtherKey="DefinitionID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public SlabtributeDefinition SlabtributeDefinition
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging
		{
			add
			{
			}
			remove
			{
			}
		}
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
			}
			remove
			{
			}
		}
		protected virtual void SendPropertyChanging()
		{
		}
		protected virtual void SendPropertyChanged(string propertyName)
		{
		}
		static SlabtributeChoice()
		{
			global::ServiceContracts.SlabtributeChoice.emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		}
	}
}

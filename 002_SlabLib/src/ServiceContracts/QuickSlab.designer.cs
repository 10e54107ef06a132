using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System;

namespace ServiceContracts
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.QuickSlabs")]
	public class QuickSlab
	{
		private System.Nullable<System.Guid> _SlabID;

		private string _Name;

		private string _InventoryID;

		private System.Nullable<double> _Length;

		private System.Nullable<double> _Width;

		private System.Nullable<int> _Template;

		private System.Nullable<System.Guid> _ParentSlabUID;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SlabID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> SlabID
		{
			get
			{
				return this._SlabID;
			}
			set
			{
				this._SlabID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(64)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InventoryID", DbType="NVarChar(32)")]
		public string InventoryID
		{
			get
			{
				return this._InventoryID;
			}
			set
			{
				this._InventoryID = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Length", DbType="Float")]
		public System.Nullable<double> Length
		{
			get
			{
				return this._Length;
			}
			set
			{
				this._Length = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Width", DbType="Float")]
		public System.Nullable<double> Width
		{
			get
			{
				return this._Width;
			}
			set
			{
				this._Width = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Template", DbType="Int")]
		public System.Nullable<int> Template
		{
			get
			{
				return this._Template;
			}
			set
			{
				this._Template = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentSlabUID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> ParentSlabUID
		{
			get
			{
				return this._ParentSlabUID;
			}
			set
			{
				this._ParentSlabUID = value;
			}
		}
	}
}
#pragma warning restore 1591

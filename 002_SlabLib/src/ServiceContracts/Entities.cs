/*
 * Maps database tables to classes for LINQ to SQL. Each class names its table in the Table
 * attribute, and each property names its column's SQL type and marks the key columns. Entities
 * refer to each other through plain GUID or name columns, except SlabBrowserView, whose
 * Association attribute joins it to its enabled slabtributes. The two partial classes at the end
 * add columns whose setters raise change notifications around each assignment, so the context's
 * change tracking sees every edit made through them.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ServiceContracts
{
	// The entities the context and the designer files name: each maps its table with its key,
	// the columns other entities' associations join on, and a name.

	[Table(Name="dbo.Jobs")]
	public class Job
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid JobID { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string Name { get; set; }

		/// <summary>
		/// Nullable Guid because the column allows NULL; a job without a reseller reads back as
		/// null, not Guid.Empty.
		/// </summary>
		[Column(DbType="UniqueIdentifier")]
		public Guid? ResellerUID { get; set; }
	}

	[Table(Name="dbo.JobItems")]
	public class JobItem
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid JobItemID { get; set; }

		/// <summary>
		/// Links the item to its Job by JobID value. NOT NULL means the database requires a job for
		/// every item.
		/// </summary>
		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid JobUID { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string Name { get; set; }
	}

	[Table(Name="dbo.JobSlabs")]
	public class JobSlab
	{
		/// <summary>
		/// The key is the row's own ID, not the job and slab pair, so the mapping itself allows the
		/// same slab to be linked to the same job in more than one row.
		/// </summary>
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid JobSlabID { get; set; }

		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid JobUID { get; set; }

		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid SlabUID { get; set; }

		[Column(DbType="NVarChar(32)")]
		public string State { get; set; }
	}

	[Table(Name="dbo.SlabTemplates")]
	public class SlabTemplate
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid SlabTemplateID { get; set; }

		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid SourceSlab { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string Name { get; set; }
	}

	/// <summary>
	/// The attribute values of one slab.
	/// </summary>
	[Table(Name="dbo.Slabtributes")]
	public class Slabtribute
	{
		/// <summary>
		/// The slab's GUID is the key, so a slab has at most one row of attribute values.
		/// </summary>
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid SlabUID { get; set; }

		[Column(DbType="UniqueIdentifier")]
		public Guid? CalibrationUID { get; set; }
	}

	[Table(Name="Audit.AttachmentJob")]
	public class AuditAttachmentJob
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid AttachmentJobTransactionID { get; set; }

		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid AttachmentUID { get; set; }

		/// <summary>
		/// Brackets quote the name because USER is a reserved word in T-SQL; without them the
		/// generated SQL would not parse.
		/// </summary>
		[Column(Name="[User]", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string User { get; set; }

		[Column(DbType="NVarChar(64) NOT NULL", CanBeNull=false)]
		public string Action { get; set; }
	}

	[Table(Name="Audit.JobItem")]
	public class AuditJobItem
	{
		/// <summary>
		/// Keyed by a transaction ID rather than by JobItemUID, so one job item can collect many
		/// audit rows, one for each action.
		/// </summary>
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid JobItemTransactionID { get; set; }

		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid JobItemUID { get; set; }

		[Column(Name="[User]", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string User { get; set; }

		[Column(DbType="NVarChar(64) NOT NULL", CanBeNull=false)]
		public string Action { get; set; }
	}

	[Table(Name="dbo.ContactInfos")]
	public class ContactInfo
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid ContactInfoID { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string Company { get; set; }
	}

	[Table(Name="dbo.Users")]
	public class User
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid UserID { get; set; }

		[Column(DbType="NVarChar(128)")]
		public string Login { get; set; }
	}

	[Table(Name="dbo.Customers")]
	public class Customer
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid CustomerID { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string Name { get; set; }
	}

	[Table(Name="dbo.CompanyAddresses")]
	public class CompanyAddress
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid CompanyAddressID { get; set; }

		[Column(DbType="NVarChar(256)")]
		public string Address { get; set; }
	}

	[Table(Name="dbo.PurchaseOrders")]
	public class PurchaseOrder
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid PurchaseOrderID { get; set; }

		[Column(DbType="NVarChar(32)")]
		public string Number { get; set; }
	}

	[Table(Name="dbo.PurchaseOrderLineItems")]
	public class PurchaseOrderLineItem
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid PurchaseOrderLineItemID { get; set; }

		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid PurchaseOrderUID { get; set; }

		[Column(DbType="NVarChar(256)")]
		public string Description { get; set; }
	}

	[Table(Name="dbo.Vendors")]
	public class Vendor
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid VendorID { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string Name { get; set; }
	}

	[Table(Name="dbo.VendorProducts")]
	public class VendorProduct
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid VendorProductID { get; set; }

		[Column(DbType="UniqueIdentifier NOT NULL")]
		public Guid VendorUID { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string Name { get; set; }
	}

	/// <summary>
	/// One named piece of a user's stored data.
	/// </summary>
	[Table(Name="dbo.UserData")]
	public class UserData
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid UserDataID { get; set; }

		[Column(DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
		public string UserName { get; set; }

		[Column(DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
		public string Name { get; set; }

		[Column(DbType="NVarChar(max)")]
		public string Data { get; set; }
	}

	[Table(Name="dbo.TriggeredProcedures")]
	public class TriggeredProcedure
	{
		[Column(DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public Guid TriggeredProcedureID { get; set; }

		[Column(DbType="NVarChar(128)")]
		public string Name { get; set; }
	}

	/// <summary>
	/// A table known to the table properties.
	/// </summary>
	[Table(Name="ssAdmin.globalTable")]
	public class globalTable
	{
		[Column(DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int TableID { get; set; }

		[Column(DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
		public string TableName { get; set; }
	}

	/// <summary>
	/// A named property of a table.
	/// </summary>
	[Table(Name="ssAdmin.globalColumnProperty")]
	public class globalColumnProperty
	{
		/// <summary>
		/// TableID together with Property (below) forms a composite key, giving one value for each
		/// property of each table.
		/// </summary>
		[Column(DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int TableID { get; set; }

		[Column(DbType="NVarChar(128) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string Property { get; set; }

		/// <summary>
		/// UpdateCheck.Never leaves Value out of the optimistic concurrency WHERE clause, so an
		/// update is not rejected as a conflict just because Value changed since it was read.
		/// </summary>
		[Column(DbType="NVarChar(max)", UpdateCheck=UpdateCheck.Never)]
		public string Value { get; set; }
	}

	/// <summary>
	/// A saved slab browser view: its name, the view of slabs it shows and its description.
	/// </summary>
	[Table(Name="dbo.SlabBrowserViews")]
	public class SlabBrowserView
	{
		/// <summary>
		/// Storage for the association. It is readonly, so the property setter replaces the set's
		/// contents instead of replacing the instance the context tracks.
		/// </summary>
		readonly EntitySet<SlabBrowserViewEnabledSlabtribute> enabledSlabtributes = new EntitySet<SlabBrowserViewEnabledSlabtribute>();

		[Column(DbType="NVarChar(64) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string Name { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string ViewTarget { get; set; }

		[Column(DbType="NVarChar(256)")]
		public string Description { get; set; }

		/// <summary>
		/// Joins this view's Name to BrowserView in the enabled-slabtribute rows; LINQ to SQL fills
		/// the set through this storage field.
		/// </summary>
		[Association(Storage="enabledSlabtributes", ThisKey="Name", OtherKey="BrowserView")]
		public EntitySet<SlabBrowserViewEnabledSlabtribute> SlabBrowserViewEnabledSlabtributes
		{
			get { return enabledSlabtributes; }
			// Assign clears the set and adds value's items, keeping the same EntitySet object.
			set { enabledSlabtributes.Assign(value); }
		}
	}

	/// <summary>
	/// A slabtribute a browser view shows, by definition name, at its place idx.
	/// </summary>
	[Table(Name="dbo.SlabBrowserViewEnabledSlabtributes")]
	public class SlabBrowserViewEnabledSlabtribute
	{
		[Column(DbType="NVarChar(64) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string BrowserView { get; set; }

		/// <summary>
		/// With BrowserView this forms the key, so each position in a view holds one definition,
		/// and idx gives the order of the definitions.
		/// </summary>
		[Column(DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int idx { get; set; }

		[Column(DbType="NVarChar(64) NOT NULL", CanBeNull=false)]
		public string Definition { get; set; }
	}

	/// <summary>
	/// A query saved with a browser view: the slabtribute it searches, whether that is a custom
	/// one, and the text searched for.
	/// </summary>
	[Table(Name="dbo.SlabBrowserViewQueries")]
	public class SlabBrowserViewQuery
	{
		/// <summary>
		/// Only id is the key, and BrowserView is a plain column, so one view can own several saved
		/// queries.
		/// </summary>
		[Column(DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int id { get; set; }

		[Column(DbType="NVarChar(64) NOT NULL", CanBeNull=false)]
		public string BrowserView { get; set; }

		[Column(DbType="NVarChar(64)")]
		public string QueryName { get; set; }

		[Column(DbType="Bit NOT NULL")]
		public bool DisplayName { get; set; }

		[Column(DbType="NVarChar(max)")]
		public string SlabQuery { get; set; }
	}

	public partial class SlabtributeDefinition
	{
		/// <summary>
		/// Named as Storage, so LINQ to SQL writes this field directly when loading rows, and
		/// loading raises no change notifications.
		/// </summary>
		string _Applies;

		/// <summary>
		/// The view of slabs the definition belongs to.
		/// </summary>
		[Column(Storage="_Applies", DbType="NVarChar(64)")]
		public string Applies
		{
			get { return _Applies; }
			set
			{
				// Comparing first means setting the same value again raises no notifications and
				// marks nothing as changed.
				if (_Applies != value)
				{
					// Changing must come before the assignment so the tracker can record the
					// original state; Changed then follows with the property's name.
					SendPropertyChanging();
					_Applies = value;
					SendPropertyChanged("Applies");
				}
			}
		}
	}

	public partial class SlabtributeChoice
	{
		string _ToolTip;
		string _SelectorDisplay;

		/// <summary>
		/// Chains to the parameterless constructor first. It then writes the fields directly
		/// instead of going through the setters, so these starting values raise no change
		/// notifications.
		/// </summary>
		public SlabtributeChoice(string choice, string toolTip, string selectorDisplay)
			: this()
		{
			_Choice = choice;
			_ToolTip = toolTip;
			_SelectorDisplay = selectorDisplay;
		}

		[Column(Storage="_ToolTip", DbType="NVarChar(256)")]
		public string ToolTip
		{
			get { return _ToolTip; }
			set
			{
				// The same compare, notify, assign, notify order as Applies, here for the tooltip
				// text.
				if (_ToolTip != value)
				{
					SendPropertyChanging();
					_ToolTip = value;
					SendPropertyChanged("ToolTip");
				}
			}
		}

		[Column(Storage="_SelectorDisplay", DbType="NVarChar(64)")]
		public string SelectorDisplay
		{
			get { return _SelectorDisplay; }
			set
			{
				// The same guarded pattern for the selector display text; an unchanged value
				// leaves the entity untouched.
				if (_SelectorDisplay != value)
				{
					SendPropertyChanging();
					_SelectorDisplay = value;
					SendPropertyChanged("SelectorDisplay");
				}
			}
		}
	}
}

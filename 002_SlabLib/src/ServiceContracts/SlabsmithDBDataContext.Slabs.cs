using System.Collections.Generic;
using System.Linq;
using SlabLib.Database;
using SlabsmithSecure;

namespace ServiceContracts
{
	/// <summary>
	/// The slab store of the context: slabs, their values and the parts of the schema.
	/// </summary>
	public partial class SlabsmithDBDataContext
	{
		SlabService slabs;
		FENDETOSlabtributes values;

		public SlabService slabService
		{
			get { return slabs ?? (slabs = new SlabService(this)); }
		}

		public FENDETOSlabtributes FENDETOSlabtributes
		{
			get { return values ?? (values = new FENDETOSlabtributes(this)); }
		}

		/// <summary>
		/// The slab browser views; the schema keeps no rights on them.
		/// </summary>
		public IEnumerable<SchemaLib.Component> SchemaComponents
		{
			get { return SlabBrowserViews.ToList().Select(v => new SchemaLib.Component { Name = v.Name, Permissions = "" }); }
		}
	}
}

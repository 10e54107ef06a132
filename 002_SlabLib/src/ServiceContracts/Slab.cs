using System;
using Util.IO;

namespace ServiceContracts
{
	/// <summary>
	/// What a stored slab asks of its row: its key as text, its number, its owner and rights, and
	/// the columns its files are kept in.
	/// </summary>
	public partial class Slab
	{
		internal SlabsmithDBDataContext Context;

		public string Uid
		{
			get { return SlabID.ToString(); }
			set { SlabID = new Guid(value); }
		}

		public int LocalID { get; set; }

		public string Permissions { get; set; }

		public string Owner { get; set; }

		public string ImgTable { get { return "Img"; } }
		public string ImgAuxMarkupTable { get { return "ImgAuxMarkup"; } }
		public string ImgPreviewTable { get { return "ImgPreview"; } }
		public string CalMapTable { get { return "CalMap"; } }
		public string ModelStateTable { get { return "ModelState"; } }
		public string TraceTable { get { return "Trace"; } }
		public string TraceModTable { get { return "TraceMod"; } }
		public string ResPartialTable { get { return "ResPartial"; } }
		public string SlabView { get { return SlabLib.Database.FENDETOSlabtributes.Table; } }
		public string SpcTable { get { return SlabLib.Database.FENDETOSlabtributes.Table; } }

		/// <summary>
		/// Stores the file kept in memory under memResource in the column.
		/// </summary>
		public void SetFieldData(string column, string memResource, bool replace)
		{
			Context.FENDETOSlabtributes.SetSlabtribute(Uid, column, MemoryFileManager.ms[memResource].ToArray());
		}
	}
}

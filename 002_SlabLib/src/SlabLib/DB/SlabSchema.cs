using System.Collections.Generic;
using System.Linq;
using ServiceContracts;

namespace SlabLib.DB
{
	/// <summary>
	/// A template slab's records over its database: the slab itself, the source it was made from,
	/// the result and the three template kinds, and the colour-index settings. The slab's record
	/// is kept as its row of dbo.QuickSlabs.
	/// </summary>
	public class SlabSchema : SlabsmithDBDataContext
	{
		public SlabSchema(SlabsmithDBDataContext database)
			: base(database.Connection)
		{
		}

		public SlabRecord Slab { get; } = new SlabRecord();
		public SlabRecord Source { get; } = new SlabRecord();
		public SlabRecord Result { get; } = new SlabRecord();
		public SlabRecord RollSlabTemplate { get; } = new SlabRecord();
		public SlabRecord SlabbedSlabTemplate { get; } = new SlabRecord();
		public SlabRecord SlabPieceTemplate { get; } = new SlabRecord();
	}

	/// <summary>
	/// One record of a template slab; sizes in millimetres.
	/// </summary>
	public class SlabRecord
	{
		public System.Guid UniqueID { get; set; }
		public int SlabType { get; set; }
		public System.Guid SlabSource { get; set; }
		public System.Guid RollSlabSource { get; set; }
		public System.Guid SlabbedSlabSource { get; set; }
		public double ActualLength { get; set; }
		public double ActualWidth { get; set; }
		public double CalculatedLength { get; set; }
		public double CalculatedWidth { get; set; }
		public double FullLength { get; set; }
		public double FullWidth { get; set; }
		public double FrontLength { get; set; }
		public double FrontWidth { get; set; }
		public double Length { get; set; }
		public double Width { get; set; }
		public double DocumentLength { get; set; }
		public double DocumentWidth { get; set; }
		public double BladeWidth { get; set; }
	}

	/// <summary>
	/// The colour indexes that a template slab's image is indexed with.
	/// </summary>
	public class ColorDataSet
	{
		public int PrimaryIndex { get; set; }
		public int SecondaryIndex { get; set; }
		public int Tolerance { get; set; }
	}

	/// <summary>
	/// A database's identity as bytes, shown as hex.
	/// </summary>
	public class DatabaseID : List<byte>
	{
		public DatabaseID(IEnumerable<byte> bytes) : base(bytes) { }

		public override string ToString()
		{
			return string.Concat(this.Select(b => b.ToString("X2")));
		}
	}

	/// <summary>
	/// Where template slabs keep their files: the quick slabs folder of the current database.
	/// </summary>
	public static class ConfigurationSettings
	{
		public static string LocalDataPath { get; set; }
	}
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using GarviZo;
using Imaging;
using SlabLib.Slabtributes;

namespace SlabLib
{
	/// <summary>
	/// The state a database slab keeps beside the slab: its database, the checksums of what it
	/// stored, and the helpers its storage hooks use.
	/// </summary>
	public partial class DatabaseSlab
	{
		private ServiceContracts.SlabsmithDBDataContext database;
		private AcknowledgementStatus ackStatus;
		private Dictionary<string, object> slabtributeCustom;
		private ulong imgMarkupChecksum, calChecksum, traceChecksum, usableAreaChecksum;
		private int imgBitDepth;
		private readonly object filesAccessLocker = new object();
		private static readonly System.Xml.Serialization.XmlSerializer usableAreaSerializer = new System.Xml.Serialization.XmlSerializer(typeof(UsableAreas));
		private DateTime resLastAccessed = DateTime.UtcNow;
		private string savedAsSlabtribute;
		private readonly SlabLog logger = new SlabLog();
		private StoredFiles files;

		private StoredFiles file { get { return files ?? (files = new StoredFiles(this)); } }

		/// <summary>
		/// What opening the slab found: whether it was created, or could not be read.
		/// </summary>
		public AcknowledgementStatus Acknowledgement { get { return ackStatus; } }

		public SlabStorageState SlabtributeStorageState { get; set; }

		public Guid UID { get { return UniqueID; } set { UniqueID = value; } }

		private Guid uid { get { return UniqueID; } }

		private string FileUID { get { return UniqueID.ToString(); } }

		public ulong ImgChecksum { get { return imageChecksum; } set { imageChecksum = value; } }
		public ulong ImgMarkupChecksum { get { return imgMarkupChecksum; } set { imgMarkupChecksum = value; } }
		public ulong ThumbChecksum { get { return thumbnailChecksum; } }
		public ulong CalChecksum { get { return calChecksum; } }

		private string StoragePath { get { return StoragePathExtraData; } }

		private string StorageName { get { return Slab.SlabtributeStoragePath; } }

		/// <summary>
		/// The pixel size of the calibration, as a number and as text.
		/// </summary>
		private Tuple<double, string> CalSourceBlueprint
		{
			get { return calibration == null ? Tuple.Create(0.0, "") : Tuple.Create((double)calibration.PixelSize, calibration.PixelSize.ToString()); }
		}

		/// <summary>
		/// The thumbnail as an editable picture.
		/// </summary>
		private EditableBitmap thumb
		{
			get { return thumbnailBitmap == null ? null : new EditableBitmap(thumbnailBitmap); }
			set { thumbnailBitmap = value.Bitmap; }
		}

		/// <summary>
		/// Opens the database connection when it is closed.
		/// </summary>
		private void CheckStatus()
		{
			if (database != null && database.Connection.State != ConnectionState.Open)
				database.Connection.Open();
		}

		/// <summary>
		/// The definitions, those of the slab's other slabtributes and those of the values stored
		/// as text in the database.
		/// </summary>
		private List<SlabtributeDef> AllDefs()
		{
			IEnumerable<string> names = SlabtributeList.Select(x => x.Name).Concat(database.FENDETOSlabtributes.Columns.Where(c => c.Value == typeof(string)).Select(c => c.Key));
			return defs.Concat(names.Distinct().Where(n => !defs.Any(d => d.Key == n)).Select(n => new SlabtributeDef(n, Slabtribute.FieldTypes.Text32, false, false, true))).ToList();
		}

		/// <summary>
		/// Stores a slabtribute's value; a missing value leaves the stored one.
		/// </summary>
		private void SaveSlabtribute(string key, object value, SlabtributeDef.CastType castType)
		{
			if (value != null)
				database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, key, value);
		}

		private byte[] GetFieldData(string column)
		{
			DataTable dt = database.slabService.GetOpaqueSlabData(dbSlab.Uid, new[] { column });
			return dt.Rows.Count == 0 ? null : dt.Rows[0][column] as byte[];
		}

		private bool SaveTraceUnusableArea()
		{
			if (traceUnusableAreas.Count == 0)
				return false;
			using (var ms = new MemoryStream())
			{
				traceXmlSerializer.Serialize(ms, traceUnusableAreas);
				database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, dbSlab.TraceModTable, ms.ToArray());
			}
			return true;
		}

		private void TraceModPolygons()
		{
			byte[] data = GetFieldData(dbSlab.TraceModTable);
			traceUnusableAreas = data == null ? new List<List<BasicPoint>>() : (List<List<BasicPoint>>)traceXmlSerializer.Deserialize(new MemoryStream(data));
		}

		private void ClearTrace()
		{
			trace.Clear();
		}

		/// <summary>
		/// Drops the outlines too short to enclose anything.
		/// </summary>
		private void NormalizeTraceShapes(bool unusableAreas)
		{
			(unusableAreas ? traceUnusableAreas : trace).RemoveAll(path => path.Count < 3);
		}

		/// <summary>
		/// Writes the progress of a slab's storage to the trace listeners.
		/// </summary>
		private class SlabLog
		{
			public void Log(string message)
			{
				System.Diagnostics.Trace.WriteLine(message);
			}
		}

		/// <summary>
		/// The files of the slab in its store and how they are written.
		/// </summary>
		private class StoredFiles
		{
			private readonly DatabaseSlab slab;
			public ImageSaveSettings settings = new ImageSaveSettings();

			public StoredFiles(DatabaseSlab slab)
			{
				this.slab = slab;
			}

			/// <summary>
			/// The native image, once stored.
			/// </summary>
			public IEnumerable<StoredFile> Files
			{
				get { return slab.trimmedBitmap == null ? new StoredFile[0] : new[] { new StoredFile { Offset = 0, ArchivedChecksum = slab.imageChecksum } }; }
			}
		}

		private class StoredFile
		{
			public long Offset;
			public ulong ArchivedChecksum;

			public void ResetArchiveStatus()
			{
				Offset = -1;
			}
		}
	}
}

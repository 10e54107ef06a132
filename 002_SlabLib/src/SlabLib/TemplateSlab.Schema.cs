using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using GarviZo;
using GarviZo.Unit;
using ServiceContracts;
using SlabLib.DB;
using ValtaVel;
using EditableBitmap = global::Imaging.EditableBitmap;

namespace SlabLib
{
	/// <summary>
	/// A template slab's records and its row of dbo.QuickSlabs: the slab's ID, length, width,
	/// type and source. A quick slab shows the image of its source; its files and the source's
	/// lie in the quick slabs folder of the database.
	/// </summary>
	public partial class TemplateSlab
	{
		public enum TemplateTypes
		{
			Source,
			RollSlabTemplate,
			SlabbedSlabTemplate,
			SlabPieceTemplate
		}

		public enum QuickSlabTypes
		{
			Source,
			Quick
		}

		public TemplateSlab()
		{
		}

		public SlabSchema DB { get; private set; }

		public ColorDataSet CDS { get; } = new ColorDataSet();

		public DatabaseID DataBaseID
		{
			get { return new DatabaseID(Encoding.UTF8.GetBytes(DB.Connection.Database)); }
		}

		private void CreateSlabSchema(SlabsmithDBDataContext database, SlabtributeDefinitionSet definitions)
		{
			LoadSlabSchema(database, definitions);
			UniqueID = Guid.NewGuid();
			DB.Slab.UniqueID = UniqueID;
		}

		private void LoadSlabSchema(SlabsmithDBDataContext database, SlabtributeDefinitionSet definitions = null, string view = null)
		{
			SetDbSlab(database);
			DB = new SlabSchema(database);
			DataView = view;
			ConfigurationSettings.LocalDataPath = database.GetQuickSlabsDirectory();
			if (definitions != null)
				slabtributeList = definitions.BuildSlabtributeList();
		}

		/// <summary>
		/// The image becomes the slab's picture as it is, untrimmed.
		/// </summary>
		private void OverwriteImage(EditableBitmap image)
		{
			trimmedBitmap = image;
			partialResBitmap = image.Clone();
			markupBitmap = null;
		}

		/// <summary>
		/// Keeps the colour indexes the image is indexed with and the image's origin offsets.
		/// </summary>
		private void SetColorIndexes(EditableBitmap image, int primaryIndex, int secondaryIndex, int tolerance, byte offset, Millimeter offsetX, Millimeter offsetY)
		{
			CDS.PrimaryIndex = primaryIndex;
			CDS.SecondaryIndex = secondaryIndex;
			CDS.Tolerance = tolerance + offset;
			Origin = new BasicPoint(offsetX.Value, offsetY.Value);
		}

		/// <summary>
		/// The average colour and, if asked, the thumbnail from the image.
		/// </summary>
		private void Calculate(bool updateThumbnail)
		{
			CalcAverageColor();
			if (updateThumbnail && trimmedBitmap != null)
				Thumbnail = trimmedBitmap.CreateThumbnailBitmap(ThumbnailSize);
		}

		/// <summary>
		/// The slab takes the length and width of its record, and its row of dbo.QuickSlabs is
		/// replaced by one of its current record.
		/// </summary>
		private void SubmitSlabDataChanges()
		{
			Length = new Meter(DB.Slab.ActualLength / 1000);
			Width = new Meter(DB.Slab.ActualWidth / 1000);
			DB.ExecuteCommand("DELETE FROM dbo.QuickSlabs WHERE SlabID = {0}", UniqueID);
			if (DB.Slab.SlabSource == Guid.Empty)
				DB.ExecuteCommand("INSERT INTO dbo.QuickSlabs (SlabID, Length, Width, Template) VALUES ({0}, {1}, {2}, {3})",
					UniqueID, DB.Slab.ActualLength, DB.Slab.ActualWidth, DB.Slab.SlabType);
			else
				DB.ExecuteCommand("INSERT INTO dbo.QuickSlabs (SlabID, Length, Width, Template, ParentSlabUID) VALUES ({0}, {1}, {2}, {3}, {4})",
					UniqueID, DB.Slab.ActualLength, DB.Slab.ActualWidth, DB.Slab.SlabType, DB.Slab.SlabSource);
		}

		/// <summary>
		/// Reads the row of the source ID if one is set, else of the unique ID, and the image of
		/// the slab it shows, measured to the row's length and width.
		/// </summary>
		private bool LoadImage()
		{
			Guid id = DB.Slab.SlabSource != Guid.Empty ? DB.Slab.SlabSource : DB.Slab.UniqueID;
			QuickSlab row = DB.QuickSlabs.FirstOrDefault(q => q.SlabID == id);
			if (row == null)
				return false;
			UniqueID = id;
			DB.Slab.SlabType = row.Template ?? 0;
			DB.Slab.UniqueID = row.ParentSlabUID ?? id;
			DB.Slab.ActualLength = DB.Slab.CalculatedLength = row.Length ?? 0;
			DB.Slab.ActualWidth = DB.Slab.CalculatedWidth = row.Width ?? 0;
			SetSharedSlabData(row.ParentSlabUID ?? Guid.Empty, GetDefaultTemplateType());
			RestoreImage();
			RestorePartialRes();
			RestoreTrace();
			RestoreThumbnail();
			if (trimmedBitmap != null)
				EncodeSourceBitmap(trimmedBitmap, new Millimeter(DB.Slab.ActualLength), new Millimeter(DB.Slab.ActualWidth));
			return true;
		}

		/// <summary>
		/// Creates the storage and saves the pictures and outline there, then the row.
		/// </summary>
		public override bool Save(bool justSlabtributes, PelleVio.IProgressHandler iProgressHandler)
		{
			if (!CreateStorage())
				return false;
			if (!justSlabtributes)
			{
				SaveImage();
				SavePartialRes();
				SaveThumbnail();
				SaveTrace();
			}
			SubmitSlabDataChanges();
			return true;
		}

		/// <summary>
		/// A stored file of the slab whose image this slab shows.
		/// </summary>
		private string ImageOwnerFile(string name)
		{
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetStoragePathExtraData()), DB.Slab.UniqueID.ToString(), name);
		}

		private string StorageFile(string name)
		{
			return System.IO.Path.Combine(GetStoragePathExtraData(), name);
		}

		private static EditableBitmap LoadBitmap(string file)
		{
			return System.IO.File.Exists(file) ? new EditableBitmap(file) : null;
		}
	}
}

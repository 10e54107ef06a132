/*
 * Stores a slab as a group of sibling files named from one base path; Part derives each companion
 * file by replacing the extension. Save writes either just the slabtributes, or every picture,
 * outline, area and calibration file followed by authentication, and it always writes the
 * slabtributes file last. The Restore methods read the same files back into the base class fields,
 * and UpdateChecksum takes the image checksums from the files just written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GarviZo;
using PelleVio;
using SlabLib.Imaging.Calibration;
using SlabLib.Slabtributes;
using EditableBitmap = global::Imaging.EditableBitmap;

namespace SlabLib
{
	/// <summary>
	/// A slab kept in files side by side: NAME.dsa holds the slabtributes as SerializedSlabtributes
	/// XML, NAME.png the image, NAME.partial.png the partial-resolution image, NAME.markup.png the
	/// markup image, NAME.thumb.png the thumbnail shadow, NAME.trace.xml the outline and the
	/// unusable areas, NAME.areas.xml the usable areas and NAME.dcd the calibration image.
	/// </summary>
	public class SlabFile : Slab
	{
		/// <summary>
		/// Each serializer is created once, shared, and built for one fixed type. The trace
		/// serializer stores the outline and the unusable areas together as a two-element list.
		/// </summary>
		static readonly XmlSerializer slabtributeSerializer = new XmlSerializer(typeof(SerializedSlabtributes));
		static readonly XmlSerializer traceSerializer = new XmlSerializer(typeof(List<List<List<BasicPoint>>>));
		static readonly XmlSerializer areaSerializer = new XmlSerializer(typeof(UsableAreas));

		/// <summary>
		/// The slabtributes file; every companion path is built from its directory and its name
		/// without extension.
		/// </summary>
		string fileName;

		public SlabFile(string fileName)
		{
			this.fileName = fileName;
		}

		public SlabFile(Slab slab, string fileName) : base(slab)
		{
			this.fileName = fileName;
		}

		string Part(string suffix)
		{
			// Example: C:\slabs\A1.dsa with ".trace.xml" gives C:\slabs\A1.trace.xml; a bare name
			// such as A1.dsa gives A1.trace.xml in the current directory.
			return Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + suffix);
		}

		IEnumerable<string> Files
		{
			// Lists the slabtributes file first, then every companion path, whether or not that
			// file exists.
			get { return new[] { fileName }.Concat(new[] { ".png", ".partial.png", ".markup.png", ".thumb.png", ".trace.xml", ".areas.xml", ".dcd" }.Select(Part)); }
		}

		public override string StorageID
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public override string Title
		{
			get { return "File://" + fileName; }
		}

		public override bool MarkupAvailable
		{
			get { return File.Exists(Part(".markup.png")); }
		}

		public override bool StorageAvailable()
		{
			return File.Exists(fileName);
		}

		public override Slab Clone(Guid clonedID)
		{
			// The clone keeps the same fileName, so saving it writes over this slab's files.
			SlabFile clone = new SlabFile(this, fileName);
			clone.UniqueID = clonedID;
			return clone;
		}

		public override bool SelfDestruct(bool dispose)
		{
			// Only existing files are deleted, so a slab saved without some of its parts is still
			// removed, and true is returned unless a delete throws.
			foreach (string file in Files.Where(File.Exists))
				File.Delete(file);
			if (dispose)
				Dispose();
			return true;
		}

		/// <summary>
		/// Remnants are not kept in this format.
		/// </summary>
		public override Slab CreateRemnantBase(int remnantIndex)
		{
			return null;
		}

		public override void DeleteRemnants()
		{
		}

		public override bool Save(bool justSlabtributes, IProgressHandler iProgressHandler)
		{
			// GetFullPath gives a real directory even for a bare file name; CreateDirectory does
			// nothing when the directory already exists.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
			if (justSlabtributes)
				AuthenticateSlabtributes();
			else
			{
				SaveImage();
				SavePartialRes();
				SaveMarkupImage();
				SaveThumbnail();
				SaveTrace();
				SaveUsableArea();
				SaveCalibration();
				// Authentication runs after every part is written and before the slabtributes file
				// is written.
				Authenticate();
			}
			// The result is that of the slabtributes write alone; the results of the part writers
			// are not checked.
			return SaveSlabtributes();
		}

		bool SaveBitmap(Bitmap bitmap, string suffix)
		{
			// A missing bitmap writes nothing and leaves any earlier file in place.
			if (bitmap == null)
				return false;
			bitmap.Save(Part(suffix), ImageFormat.Png);
			return true;
		}

		bool SaveXml(XmlSerializer serializer, object value, string suffix)
		{
			// File.Create truncates an existing file, so the new XML replaces the old content
			// completely.
			using (FileStream stream = File.Create(Part(suffix)))
				serializer.Serialize(stream, value);
			return true;
		}

		protected internal override bool SaveImage()
		{
			bool saved = SaveBitmap(trimmedBitmap == null ? null : trimmedBitmap.Bitmap, ".png");
			// The checksum is read from the file on disk after the write, and it is 0 when no
			// image file exists.
			UpdateChecksum(ImageTarget, out imageChecksum);
			return saved;
		}

		protected internal override bool SavePartialRes()
		{
			return SaveBitmap(partialResBitmap == null ? null : partialResBitmap.Bitmap, ".partial.png");
		}

		protected internal override bool SaveMarkupImage()
		{
			return SaveBitmap(markupBitmap == null ? null : markupBitmap.Bitmap, ".markup.png");
		}

		protected internal override bool SaveThumbnail()
		{
			bool saved = SaveBitmap(thumbnailBitmap, ".thumb.png");
			UpdateChecksum(ThumbnailTarget, out thumbnailChecksum);
			return saved;
		}

		protected internal override bool SaveTrace()
		{
			// Index 0 holds the outline and index 1 the unusable areas; RestoreTrace and
			// RestoreTraceUnusableArea rely on this order.
			return SaveXml(traceSerializer, new List<List<List<BasicPoint>>> { trace, traceUnusableAreas }, ".trace.xml");
		}

		public override bool SaveUsableArea()
		{
			return SaveXml(areaSerializer, usableArea, ".areas.xml");
		}

		protected internal override bool SaveCalibration()
		{
			if (calibration == null)
				return false;
			// Calibration meta is written into the image before the image is saved, so the .dcd
			// file carries it.
			calibration.WriteToMeta();
			return SaveBitmap(calibration.Image.Bitmap, ".dcd");
		}

		protected internal override bool SaveSlabtributes()
		{
			using (FileStream stream = File.Create(fileName))
				slabtributeSerializer.Serialize(stream, new SerializedSlabtributes { Slabtributes = slabtributeList.ToArray() });
			return true;
		}

		/// <summary>
		/// The stored image (the file stays free).
		/// </summary>
		EditableBitmap LoadBitmap(string suffix)
		{
			return new EditableBitmap(Part(suffix));
		}

		T LoadXml<T>(XmlSerializer serializer, string suffix)
		{
			using (FileStream stream = File.OpenRead(Part(suffix)))
				return (T)serializer.Deserialize(stream);
		}

		protected override bool RestoreImage()
		{
			trimmedBitmap = LoadBitmap(".png");
			return true;
		}

		protected override bool RestoreMarkupImage()
		{
			markupBitmap = LoadBitmap(".markup.png");
			return true;
		}

		protected override bool RestorePartialRes()
		{
			partialResBitmap = LoadBitmap(".partial.png");
			return true;
		}

		protected override bool RestoreThumbnail()
		{
			// Only the Bitmap is kept from the loaded EditableBitmap.
			thumbnailBitmap = LoadBitmap(".thumb.png").Bitmap;
			return true;
		}

		protected override bool RestoreTrace()
		{
			// Each of the two trace restores reads and parses the whole file and keeps one element
			// of it.
			trace = LoadXml<List<List<List<BasicPoint>>>>(traceSerializer, ".trace.xml")[0];
			return true;
		}

		protected override bool RestoreTraceUnusableArea()
		{
			traceUnusableAreas = LoadXml<List<List<List<BasicPoint>>>>(traceSerializer, ".trace.xml")[1];
			return true;
		}

		protected override bool RestoreUsableArea()
		{
			usableArea = LoadXml<UsableAreas>(areaSerializer, ".areas.xml");
			return true;
		}

		protected override bool RestoreCalibration()
		{
			calibration = new CalibrationData2(LoadBitmap(".dcd"));
			return true;
		}

		protected override bool RestoreSlabtributes()
		{
			// A missing slabtributes file gives false instead of an exception; the other restores
			// do no such check.
			if (!File.Exists(fileName))
				return false;
			using (FileStream stream = File.OpenRead(fileName))
				slabtributeList = ((SerializedSlabtributes)slabtributeSerializer.Deserialize(stream)).Slabtributes.ToList();
			return true;
		}

		protected override void UpdateChecksum(string target, out ulong checksum)
		{
			// Any target other than ThumbnailTarget is checked against the main image file.
			string file = Part(target == ThumbnailTarget ? ".thumb.png" : ".png");
			checksum = File.Exists(file) ? GetChecksum(file) : 0;
		}
	}
}

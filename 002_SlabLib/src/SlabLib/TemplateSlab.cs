/*
 * Builds quick slabs and the quick slab sources they point to, and keeps each slab's pictures and
 * outline trace on disk. A source gets a blank bitmap sized from its millimetre length and width,
 * an outline that frames the whole bitmap, and matching dimensions in its result, slab and source
 * rows. A quick slab links to a source ID, copies that source's UniqueID and sizes, and is saved
 * the same way. Both factories call the same save steps in order: SubmitChanges, SaveImage,
 * SubmitSlabDataChanges, Save. Every stored file lives under one folder per slab, built from the
 * local data path, the database ID and the slab's UniqueID.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GarviZo;
using GarviZo.Unit;
using SlabLib.DB;
using SlabLib.Interfaces;
using SlabLib.Slabtributes;
using SlabLib.Slabtributes.Definitions.Base;
using Imaging;
using SlabLib.Slabtributes.Functions;
using ServiceContracts;
using System.Reflection;
using System.Xml.Serialization;

namespace SlabLib
{
    public partial class TemplateSlab : DatabaseSlab
    {
        #region Contents
        //-------------------------
        // 1.1.14.126 Quick Template Slab
        // 1.1.14.x Shared slab data methods
        // 1.1.14.x Base class template methods
        //-------------------------
        #endregion

        #region QUICK TEMPLATE SLAB

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TemplateSlab CreateQuickSlabSource(
            SlabsmithDBDataContext database,
            SlabtributeDefinitionSet definitions,
            EditableBitmap sourceBitmap,
            Millimeter length,
            Millimeter width)
        {
            // The schema has to exist before any DB row fields are set, so CreateSlabSchema comes
            // first.
            TemplateSlab qs = new TemplateSlab();
            qs.CreateSlabSchema(database, definitions);
            qs.DB.Source.SlabType = (int)QuickSlabTypes.Source;
            // The sourceBitmap argument is replaced here by a blank bitmap built from length and
            // width, so later steps only see that blank image.
            sourceBitmap = CreateBlankBitmap(length,width);
            qs.OverwriteImage(sourceBitmap);
            qs.SetColorIndexes(sourceBitmap, qs.CDS.PrimaryIndex, qs.CDS.SecondaryIndex, qs.CDS.Tolerance,
                0, Millimeter.Zero, Millimeter.Zero);
            // Calculate runs after the image and colour indexes are set, and before
            // EncodeSourceBitmap sets the pixel size, trace and metric sizes.
            qs.Calculate(true);
            qs.EncodeSourceBitmap(sourceBitmap, length, width);
            // The same millimetre length and width go into the result, slab and source rows.
            qs.DB.Result.FrontLength = length.Value;
            qs.DB.Result.FrontWidth = width.Value;
            qs.DB.Slab.ActualLength = length.Value;
            qs.DB.Slab.CalculatedLength = length.Value;
            qs.DB.Slab.ActualWidth = width.Value;
            qs.DB.Slab.CalculatedWidth = width.Value;
            qs.DB.Source.FullLength = length.Value;
            qs.DB.Source.FullWidth = width.Value;			
            // Row changes are submitted before the image and slab data are saved, and Save comes
            // last.
            qs.DB.SubmitChanges();
            qs.SaveImage();
            qs.SubmitSlabDataChanges();
            qs.Save();
            return qs;
        }

        /// <summary>
        /// Creates a quick slab that refers to an existing source by ID rather than holding its own
        /// bitmap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TemplateSlab CreateQuickSlab(SlabsmithDBDataContext database, Guid quickSlabSourceID, SlabtributeDefinitionSet definitions, Millimeter length, Millimeter width)
        {
            TemplateSlab qs = new TemplateSlab();
            qs.CreateSlabSchema(database, definitions);
            qs.DB.Slab.SlabSource = quickSlabSourceID;
            qs.DB.Slab.SlabType = (int)QuickSlabTypes.Quick;
            // The source is loaded through the new slab's DB, and its UniqueID is then copied, so
            // the quick slab shares the source's storage folder.
            TemplateSlab src = LoadQuickSlabSource(qs.DB, quickSlabSourceID);
            qs.DB.Slab.UniqueID = src.UniqueID;
            qs.DB.Slab.ActualLength = length.Value;
            qs.DB.Slab.CalculatedLength = length.Value;
            qs.DB.Slab.ActualWidth = width.Value;
            qs.DB.Slab.CalculatedWidth = width.Value;
            // With TemplateTypes.Source this copies the slab's actual and document sizes into the
            // source row and sets SlabSource again.
            qs.SetSharedSlabData(quickSlabSourceID, TemplateTypes.Source);
            qs.DB.SubmitChanges();
            qs.SaveImage();
            qs.SubmitSlabDataChanges();
            qs.Save();
            return qs;
        }

        /// <summary>
        /// Loads an existing quick slab through the given view, which is dbo.JobSlabView unless
        /// another is passed, then loads its image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TemplateSlab LoadQuickSlab(SlabsmithDBDataContext database, Guid uniqueID, SlabtributeDefinitionSet sds, string view = "dbo.JobSlabView")
        {
            TemplateSlab qs = new TemplateSlab();
            qs.LoadSlabSchema(database, sds, view);
            // SlabSource is set to the ID that was passed in before the image is loaded.
            qs.DB.Slab.SlabSource = uniqueID;
            qs.LoadImage();
            return qs;
        }

        /// <summary>
        /// Loads a source with the default schema; setting UniqueID before LoadImage decides which
        /// stored image is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TemplateSlab LoadQuickSlabSource(SlabsmithDBDataContext database, Guid uniqueID)
        {
            TemplateSlab qs = new TemplateSlab();
            qs.LoadSlabSchema(database);
            qs.DB.Slab.UniqueID = uniqueID;
            qs.LoadImage();
            return qs;
        }

        #region ********  1.1.14.126  ********

        #region Source bitmap helpers

        /// <summary>
        /// The bitmap is always 400 pixels high and keeps the slab's aspect ratio. For example,
        /// length 3000 mm gives a ratio of 7.5 mm per pixel, so a width of 1500 mm becomes 200
        /// pixels.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static EditableBitmap CreateBlankBitmap(Millimeter length, Millimeter width)
        {
            int height = 400;
            double ratio = length / height;
            // The cast truncates, so a very narrow slab can round down to a width of zero pixels.
            int pixelWidth = (int)(width / ratio);
            return new EditableBitmap(pixelWidth, height);
        }

        /// <summary>
        /// Sets the pixel size, a one-polygon trace, and the metric length, width and area from the
        /// millimetre sizes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EncodeSourceBitmap(EditableBitmap sourceBitmap, Millimeter length, Millimeter width)
        {
            // The bitmap spans the whole length; its outline is its frame.
            PixelSize = new ValtaVel.MillimetersPerPixel(length, sourceBitmap.Height);
            // The partial-resolution image uses the same scale as the full image.
            PartialResPixelSize = PixelSize;
            // Corners run clockwise from the top-left corner, using the bitmap's full pixel width
            // and height.
            var frame = new System.Collections.Generic.List<System.Drawing.Point> { new System.Drawing.Point(0, 0), new System.Drawing.Point(sourceBitmap.Width, 0),
                new System.Drawing.Point(sourceBitmap.Width, sourceBitmap.Height), new System.Drawing.Point(0, sourceBitmap.Height) };
            trace = BuildTrace(sourceBitmap.Height, PixelSize, new System.Collections.Generic.List<System.Collections.Generic.List<System.Drawing.Point>> { frame }, new System.Drawing.PointF(0, 0));
            // Millimetres become metres by dividing by 1000. For example, 3000 by 1500 mm gives 3
            // m, 1.5 m, and an area of 4.5 square metres, using the 1e6 divisor.
            Length = new Meter(length.Value / 1000);
            Width = new Meter(width.Value / 1000);
            Area = new UnitArea<Meter>(length.Value * width.Value / 1e6);
        }

        #endregion

        #endregion

        #endregion

        #region SHARED SLAB DATA METHODS

        /// <summary>
        /// Copies size data between the slab row and one template row picked by templateType, and
        /// sets that row's source link.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSharedSlabData(Guid source, TemplateSlab.TemplateTypes templateType)
        {
            // Template types that are not listed here leave the rows unchanged.
            switch (templateType)
            {
                // Here the slab row is the source of truth: its actual and document sizes are
                // written into the source row.
                case TemplateSlab.TemplateTypes.Source:
                    DB.Source.FullLength = DB.Slab.ActualLength;
                    DB.Source.FullWidth = DB.Slab.ActualWidth;
                    DB.Source.DocumentLength = DB.Slab.DocumentLength;
                    DB.Source.DocumentWidth = DB.Slab.DocumentWidth;
                    DB.Slab.SlabSource = source;
                    break;
                // Roll templates take their length and width from the source row's full sizes.
                case TemplateSlab.TemplateTypes.RollSlabTemplate:
                    DB.RollSlabTemplate.Length = DB.Source.FullLength;
                    DB.RollSlabTemplate.Width = DB.Source.FullWidth;
                    DB.RollSlabTemplate.RollSlabSource = source;
                    break;
                // Slabbed templates take the blade width and the calculated sizes from the slab
                // row.
                case TemplateSlab.TemplateTypes.SlabbedSlabTemplate:
                    DB.SlabbedSlabTemplate.BladeWidth = DB.Slab.BladeWidth;
                    DB.SlabbedSlabTemplate.Length = DB.Slab.CalculatedLength;
                    DB.SlabbedSlabTemplate.Width = DB.Slab.CalculatedWidth;
                    DB.SlabbedSlabTemplate.SlabbedSlabSource = source;
                    break;
                // Piece templates take only the document sizes from the source row.
                case TemplateSlab.TemplateTypes.SlabPieceTemplate:
                    DB.SlabPieceTemplate.DocumentLength = DB.Source.DocumentLength;
                    DB.SlabPieceTemplate.DocumentWidth = DB.Source.DocumentWidth;
                    DB.SlabPieceTemplate.SlabSource = source;
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TemplateSlab.TemplateTypes GetDefaultTemplateType()
        {
            return TemplateTypes.Source;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetStoragePathExtraData()
        {
            // The first element of DataBaseID, in hexadecimal, becomes an extra folder level above
            // the full database ID folder; UniqueID is the last level.
            string path = Path.Combine(ConfigurationSettings.LocalDataPath, DataBaseID.First().ToString("X"), DataBaseID.ToString());
            path = Path.Combine(path, UniqueID.ToString());
            return path;
        }

        #region BASE CLASS TEMPLATE METHODS

        // Protected Internal (Assembly) Overrides

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override bool SaveImage()
        {
            // Each save returns false if there is nothing to write or the folder could not be
            // made; otherwise it writes a PNG under a fixed file name.
            if (trimmedBitmap == null || !CreateStorage())
                return false;
            trimmedBitmap.Save(StorageFile("image.png"), System.Drawing.Imaging.ImageFormat.Png);
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override bool SavePartialRes()
        {
            if (partialResBitmap == null || !CreateStorage())
                return false;
            partialResBitmap.Save(StorageFile("partial.png"), System.Drawing.Imaging.ImageFormat.Png);
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override bool SaveThumbnail()
        {
            if (thumbnailBitmap == null || !CreateStorage())
                return false;
            thumbnailBitmap.Save(StorageFile("thumbnail.png"), System.Drawing.Imaging.ImageFormat.Png);
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal override bool SaveTrace()
        {
            // An empty trace is not written.
            if (trace.Count == 0 || !CreateStorage())
                return false;
            using (FileStream stream = File.Create(StorageFile("trace.xml")))
                traceXmlSerializer.Serialize(stream, trace);
            return true;
        }

        // Protected Overrides

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CreateStorage()
        {
            // CreateDirectory makes any missing parent folders and does nothing if the folder
            // already exists, so calling it before every save costs little.
            return Directory.CreateDirectory(GetStoragePathExtraData()).Exists;
        }

        /// <summary>
        /// Removes the slab's folder of pictures and outline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RemoveDataFiles()
        {
            // The recursive delete removes the files inside as well; the existence check avoids an
            // error when nothing was ever saved.
            if (Directory.Exists(GetStoragePathExtraData()))
                Directory.Delete(GetStoragePathExtraData(), true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool RestoreImage()
        {
            // Restores read through ImageOwnerFile while saves write through StorageFile; each
            // restore returns whether something was loaded.
            trimmedBitmap = LoadBitmap(ImageOwnerFile("image.png"));
            return trimmedBitmap != null;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool RestorePartialRes()
        {
            partialResBitmap = LoadBitmap(ImageOwnerFile("partial.png"));
            return partialResBitmap != null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool RestoreTrace()
        {
            // A missing trace file returns false and leaves the current trace unchanged.
            if (!File.Exists(ImageOwnerFile("trace.xml")))
                return false;
            using (FileStream stream = File.OpenRead(ImageOwnerFile("trace.xml")))
                trace = (System.Collections.Generic.List<System.Collections.Generic.List<BasicPoint>>)traceXmlSerializer.Deserialize(stream);
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool RestoreThumbnail()
        {
            EditableBitmap thumbnail = LoadBitmap(ImageOwnerFile("thumbnail.png"));
            // Only the inner Bitmap is kept, so a thumbnail that fails to load clears the field to
            // null.
            thumbnailBitmap = thumbnail == null ? null : thumbnail.Bitmap;
            return thumbnail != null;
        }

        #endregion
    }
}

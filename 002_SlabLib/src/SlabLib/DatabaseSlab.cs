/*
 * Persists a slab's slabtributes, images, trace, usable area and calibration in a database rather
 * than in files. It works through the data context's slabService and FENDETOSlabtributes, with
 * dbSlab holding the service record whose Uid keys every call. Constructors fetch or insert that
 * record, apply slabtribute values and save them at once. Save writes the image first and gates
 * the other resources on it, snapshotting checksums so it can roll back and rewrite only those
 * that changed. Binary resources pass through MemoryFileManager.ms under a temporary name while
 * filesAccessLocker is held, and the Restore methods read the column bytes back with GetFieldData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Data;
using System.IO;

using PelleVio;

using Imaging;

using Util.Data;
using Util.IO;

using GarviZo;
using PririRen;

using SlabLib.Database;
using SlabLib.Slabtributes;

using SlabsmithSecure;

namespace SlabLib
{
    public partial class DatabaseSlab : Slab
    {
        /// <summary>
        /// Load state of the slabtributes; in the code shown only RestoreSlabtributes changes it,
        /// setting Loaded on success, and the other values are set through SlabtributeState.
        /// </summary>
        public enum SlabtributeStates
        {
            Unloaded,
            LoadRequested,
            Loaded
        }
        /// <summary>
        /// Backing field for SlabtributeState.
        /// </summary>
        SlabtributeStates slabtributeState;
        /// <summary>
        /// Service record for this slab. Valid() returns false while it is null and Dispose(true)
        /// sets it to null; its Uid string is the key for every slabService and FENDETOSlabtributes
        /// call.
        /// </summary>
        private ServiceContracts.Slab dbSlab;
        /// <summary>
        /// Name of the data view. A name that starts with "_" makes the creating constructor search
        /// for an owner instead of granting "rw", and the name also appears in Title and in the
        /// storage updates during Save.
        /// </summary>
        private string dataViewName;

        /// <summary>
        /// Callable definitions taken at construction; RestoreSlabtributes returns false while this
        /// is null.
        /// </summary>
        private List<SlabtributeDef> defs;
        /// <summary>
        /// Custom definitions. When the constructor receives none, it derives them from defs,
        /// keeping entries with the Custom requirement apart from the two view uid keys.
        /// </summary>
        private List<SlabtributeDef> customDefs;

        /// <summary>
        /// Cached storage name. The constructor, Save(string, ...) and the StorageID setter assign
        /// it, and only the StorageID getter returns it.
        /// </summary>
        string storageExtraData;

        /// <summary>
        /// Shared by every instance and used by both SaveTrace and RestoreTrace, so the serializer
        /// for List&lt;List&lt;BasicPoint&gt;&gt; is built only once.
        /// </summary>
        protected static System.Xml.Serialization.XmlSerializer traceXmlSerializer = new System.Xml.Serialization.XmlSerializer(new List<List<BasicPoint>>().GetType());

        private bool editable;

        public string DataView { get { return dataViewName; } set { dataViewName = value; } }

        /// <summary>
        /// Stores the context and puts an empty record in dbSlab, so that Valid() can pass before
        /// the real record is fetched. Every constructor that reaches the database calls this
        /// before CheckStatus and Valid.
        /// </summary>
        internal void SetDbSlab(ServiceContracts.SlabsmithDBDataContext database) { this.database = database; dbSlab = new ServiceContracts.Slab(); }

        #region Slabtribute Methods
        public SlabtributeStates SlabtributeState { get { return slabtributeState; } set { slabtributeState = value; } }

        /// <summary>
        /// Manually set the slabtributes for this slab instance (in-place update). 
        /// First if a slabtribute with the same UID as the source slab exists, it is replaced otherwise slab sltributes are added to the slab.
        /// </summary>
        public override void SetSlabtributeList(SlabtributeDefinitionSet sds, Dictionary<string, object> slabtributes)
        {
            // Custom settings
            if (slabtributeCustom != null)
            {
                // First() throws InvalidOperationException if sds has no definition keyed by the
                // view uid.
                SlabtributeDef viewDefinition = (from definition in sds
                                                 where definition.Key == Slabtributes.Defaults.Defs.SlabtributeViewUid
                                                 select definition).First();
                // Places the view name in the definition set so that it is saved along with the
                // other values.
                viewDefinition.Value = dataViewName;
            }

            // Set standard slabtributes
            base.SetSlabtributeList(sds, slabtributes);
            // Writes the values straight to the database, so the in-place update does not stay
            // only in memory.
            SaveSlabtributes();
        }

        /// <summary>
        /// Builds a query for the CustomSlabtributesView rows whose slab guid matches uid.
        /// </summary>
        private void GetCustomSlabtributes(Guid uid)
        {
            var customSlabtributes = from css in FENDETOSlabtributes.CustomSlabtributesView
                                     where css.dbModel_SlabGuid == uid
                                     select css;
        }
        #endregion

        /// <summary>
        /// Keeps only Callable definitions and never creates a missing slab. Because the delegated
        /// constructor already saved the slabtributes, reading them back with RestoreSlabtributes
        /// runs after that save.
        /// </summary>
        public DatabaseSlab(ServiceContracts.SlabsmithDBDataContext database, string dataView, Guid uid, SlabtributeDefinitionSet definitions, bool loadSlabtributes) :
            this(database, dataView, uid, definitions.Where(x => x.Callable).ToList(), null, null, false)
        {
            if (loadSlabtributes)
                RestoreSlabtributes();
        }

        /// <summary>
        /// Also drops definitions flagged Immutable. It neither creates the slab nor restores its
        /// slabtributes.
        /// </summary>
        public DatabaseSlab(ServiceContracts.SlabsmithDBDataContext database, string dataView, Guid uid, SlabtributeDefinitionSet definitions) :
            this(database, dataView, uid, definitions.Where(x => x.Callable && (x.Flags & SlabtributeDef.SlabtributeDefFlags.Immutable) == 0).ToList(), null, null, false) { }

        /// <summary>
        /// Passes createIfMissing through, then applies the given values against the full
        /// definition set, which saves a second time.
        /// </summary>
        public DatabaseSlab(ServiceContracts.SlabsmithDBDataContext database, string dataView, Guid uid, SlabtributeDefinitionSet definitions, Dictionary<string, object> slabtributes, bool createIfMissing) :
            this(database, dataView, uid, definitions.Where(x => x.Callable).ToList(), null, null, createIfMissing)
        {
            if (slabtributes != null)
                SetSlabtributeList(definitions, slabtributes);
        }

        /// <summary>
        /// Builds a record from another slab's Uid and ID without inserting it into slabService.
        /// The source slab's values are cloned and then applied, which also saves them. A null slab
        /// leaves the empty record set by SetDbSlab.
        /// </summary>
        public DatabaseSlab(ServiceContracts.SlabsmithDBDataContext database, SlabtributeDefinitionSet allSlabtributes, Slab slab) : base(allSlabtributes)
        {
            // SetDbSlab has to come before Valid(), because Valid() checks that dbSlab is not
            // null.
            SetDbSlab(database); CheckStatus();
            if (!Valid()) return;

            if (slab == null)
            {
                return;
            }

            dbSlab = new ServiceContracts.Slab();
            dbSlab.Uid = slab.Uid.ToString();
            dbSlab.LocalID = slab.ID;
            this.defs = allSlabtributes.Where(x => x.Callable).ToList();
            // Takes the write-only clone before SetSlabtributeList applies the source values on
            // top of it.
            slabtributes = slab.GetSlabtributeWriteOnlyClone();
            SetSlabtributeList(allSlabtributes, slab.GetSlabtributes());
        }
        /// <summary>
        /// Main constructor: fetches the slab by uid, optionally inserts it, then applies values,
        /// fills customDefs, caches the storage name and saves.
        /// </summary>
        public DatabaseSlab(ServiceContracts.SlabsmithDBDataContext database, string dataView, Guid uid, List<SlabtributeDef> allSlabtributes, 
            List<SlabtributeDef> customSlabtributes, List<SlabtributeData> slabtributes, bool createIfMissing) :
            base(allSlabtributes)
        {
            // SetDbSlab has to come before Valid(), because Valid() checks that dbSlab is not
            // null.
            SetDbSlab(database); CheckStatus();
            if (!Valid()) return;

            this.dataViewName = dataView;
            this.UID = uid;
            this.defs = allSlabtributes;

            // Get basic slab from the database
            dbSlab = database.slabService.GetSlab(uid.ToString());
            // A null result means the service has no slab for this uid.
            if (dbSlab == null) // Slab likely doesn't exist...
            {
                // Without createIfMissing the instance is disposed and SlabtributesReadError is
                // added to ackStatus. dbSlab stays null, so Valid() returns false from then on.
                if (!createIfMissing)
                {
                    Dispose();
                    ackStatus |= AcknowledgementStatus.SlabtributesReadError;
                    return;
                }

                // Create a new basic slab in the database
                dbSlab = new ServiceContracts.Slab();
                dbSlab.Uid = uid.ToString();
                // LocalID comes from the base slab's ID.
                dbSlab.LocalID = ID;

                // A view without the "_" prefix gets "rw" permissions. For a prefixed view, the
                // owner is another prefixed schema component.
                if (!dataViewName.StartsWith("_"))
                    dbSlab.Permissions = "rw";
                else
                {
                    // Candidates are components whose names start with "_" and carry valid
                    // permissions. The slab's own view is skipped, and the first candidate with
                    // Insert authorized becomes the owner. For example, with view "_A" and
                    // components "_A", "_B" (no insert) and "_C" (insert), the owner is "_C".
                    foreach (var cmp in (from c in database.SchemaComponents
                                         where c.Name.StartsWith("_") && SchemaLib.Permissions.IsIdentifierValid(c.Permissions)
                                         select c))
                    {
                        if (this.dataViewName == cmp.Name)
                            continue;

                        if (new SchemaLib.Permissions(cmp.Permissions).Insert.Authorized)
                        {
                            dbSlab.Owner = cmp.Name;
                            break;
                        }
                    }

                    // When no candidate qualifies, nothing is inserted and InsufficientPermission
                    // is thrown.
                    if (dbSlab.Owner == null)
                        throw new SlabLibException(SlabLibException.SlabException.InsufficientPermission, null);
                }

                // The record is inserted before any slabtribute is applied, so the saves that
                // follow target a record that exists. The Created flag tells callers that a new
                // record was made.
                database.slabService.InsertSlab(dbSlab);
                ackStatus |= AcknowledgementStatus.Created;
            }

            // And add all slabtributes...
            SetSlabtributeList(allSlabtributes, slabtributes);
            customDefs = customSlabtributes;
            // The default list excludes the master view uid and the view uid.
            if (customDefs == null)
                customDefs = this.defs.Where(x => (x.Requirements & SlabtributeDef.CSRequirements.Custom) != 0 &&
                        x.Key != Slab.SlabtributeMasterViewUid && x.Key != Slab.SlabtributeViewUid).ToList();

            // Get storage name if it exists
            storageExtraData = this.GetStoragePathExtraData();

            // Save any new values (and set resLastAccessed)
            SaveSlabtributes();
        }

        #region Implementation of ICloneable

        public DatabaseSlab(DatabaseSlab slab)
            : base(slab.GetSlabtributeWriteOnlyClone())
        {
            throw new SlabLibException(SlabLibException.SlabException.NotImplemented, null);
        }

        public override Slab Clone(Guid clonedID)
        {
            throw new SlabLibException(SlabLibException.SlabException.NotImplemented, null);
        }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// Hook for subclasses to delete resources held outside the database. It does nothing here,
        /// and SelfDestruct calls it before touching any rows.
        /// </summary>
        protected virtual void RemoveDataFiles() { }

        /// <summary>
        /// Reports true only when the int overload returns a positive value, using the default
        /// "MasterSlabView".
        /// </summary>
        public override bool SelfDestruct(bool dispose)
        {
            return SelfDestruct(dispose, "MasterSlabView") > 0;
        }

        /// <summary>
        /// Removes the slab and its slabtributes from the database.
        /// </summary>
        public int SelfDestruct(bool dispose, string view = "MasterSlabView")
        {
            // Data files are removed first. If the slabtribute removal below reports no rows, the
            // method returns -1 after the files are already gone.
            RemoveDataFiles();

            // Remove our slabtributes
            if (database.FENDETOSlabtributes.RemoveSlabtributeValue(dbSlab.Uid) <= 0)
                return -1;

            // Remove the slab itself from the service
            database.slabService.RemoveFromViewByCondition(view, Slabtributes.Defaults.LocalID + " = " + dbSlab.LocalID);
            // The service record is removed only after the view rows matching this slab's LocalID.
            database.slabService.RemoveSlab(dbSlab.Uid);

            if (dispose)
                Dispose();

            // Returns 1 on success, and -1 when RemoveSlabtributeValue reports zero or fewer rows.
            return 1;
        }

        /// <summary>
        /// Only the managed path clears dbSlab, which makes Valid() return false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.dbSlab = null;
            }
        }
        #endregion

        #region Implementation of Slab
        /// <summary>
        /// The getter returns the cached name. The setter pushes the current slabtributes to the
        /// service and only then caches the value, which reaches the service at the next Save
        /// through SetStorage.
        /// </summary>
        public override string StorageID
        {
            get
            {
                return storageExtraData;
            }
            set
            {
                // If it doesn't exist in the database yet, add it!
                database.slabService.SetSlabtributes(dbSlab.Uid, this.GetSlabtributes());
                CheckStatus();
                storageExtraData = value;
            }
        }

        /// <summary>
        /// Remnants are neither stored nor deleted here, and CreateRemnantBase always returns null.
        /// </summary>
        public override void DeleteRemnants() { }

        public override Slab CreateRemnantBase(int remnantIndex) { return null; }

        /// <summary>
        /// Reads the value of the SlabtributeStoragePath slabtribute each time it is called.
        /// </summary>
        protected virtual string GetStoragePathExtraData()
        {
            string extraData = null;
            this.GetSlabtribute(Slab.SlabtributeStoragePath, out extraData);


            return extraData;
        }

        /// <summary>
        /// Recomputed from the slabtribute on each access; it does not read storageExtraData.
        /// </summary>
        public string StoragePathExtraData { get { return GetStoragePathExtraData(); } }

        /// <summary>
        /// Both branches cache storageName first. They then either save only the slabtributes or
        /// run the full Save.
        /// </summary>
        public override bool Save(string storageName, bool justSlabtributes, PelleVio.IProgressHandler iProgressHandler)
        {
            if (justSlabtributes)
            {
                storageExtraData = storageName;
                return SaveSlabtributes();
            }

            storageExtraData = storageName;
            return Save(iProgressHandler);
        }

        /// <summary>
        /// Create the necessary storage for the underlying slab.
        /// </summary>
        protected virtual bool CreateStorage() { return true; }

        /// <summary>
        /// Precondition: the storage path slabtribute must be set, or the method returns false
        /// before any write.
        /// </summary>
        public override bool Save(bool justSlabtributes, PelleVio.IProgressHandler iProgressHandler)
        {
            // Cannot save without an associated file path
            if (StoragePathExtraData == null)
                return false;

            // The slabtributes are authenticated before they are saved.
            if (justSlabtributes)
            {
                AuthenticateSlabtributes();
                return SaveSlabtributes();
            }

            // Create resources
            if (!CreateStorage())
                throw new SlabLibException(SlabLibException.SlabException.InsufficientPermission, database.Connection.Database);

            // And save everything...
            database.slabService.UpdateStorageExtraData(dbSlab.Uid, dataViewName, StoragePathExtraData, dbSlab.SpcTable);

            // Attempt to save all elements, set storage last!
            bool imageSaved = false;

            // The finally block always writes the calibration source pair, completes the progress
            // and calls SetStorage, even if an exception is thrown.
            try
            {
                if (iProgressHandler != null) iProgressHandler.Indeterminate = false;
                if (iProgressHandler != null) iProgressHandler.Description = "Saving slab file...";

                // Create new values for all
                ulong oldImgChecksum = ImgChecksum;
                ulong oldMarkupChecksum = ImgMarkupChecksum;
                // These snapshots serve both the rollback below and the final comparisons that
                // decide which checksum slabtributes are rewritten.
                ulong oldThumbChecksum = GetSlabtribute<ulong>(Slab.SlabtributeResThumbChecksum);
                ulong oldCalChecksum = GetSlabtribute<ulong>(Slab.SlabtributeResCalibrationChecksum);
                // When storage does not yet exist in the container, the auxiliary table entries of
                // resources that were not saved are removed.
                bool attemptRemoval = SlabtributeStorageState != SlabStorageState.ExistsInContainer;

                // Assigning this sentinel to a checksum or snapshot makes the later comparison
                // differ, which forces that checksum to be written.
                ulong cancelledChecksum = ulong.MaxValue; // Changing the checksum value for an extra update --> first used in cancellation
                bool saveCompleted = false;

                // Nothing else is saved unless the main image is.
                if ((imageSaved = SaveImage()))
                {
                    logger.Log("SaveImage: saved (" + dbSlab.ImgTable + ")...");

                    bool assigned = false;
                    // The first stored file with an Offset other than -1 supplies ImgChecksum, and
                    // every other file has its archive status reset. For example, offsets [-1, 40,
                    // 80] reset the first file, take the second and reset the third.
                    foreach (var storedFile in file.Files)
                    {
                        if (!assigned && storedFile.Offset != -1)
                        {
                            ImgChecksum = storedFile.ArchivedChecksum;
                            assigned = true;
                        }
                        else storedFile.ResetArchiveStatus();
                    }

                    // If no file was assigned, ImgChecksum becomes the sentinel and the trace is
                    // not saved.
                    if (!assigned) ImgChecksum = cancelledChecksum;
                    else if (SaveTrace()) logger.Log("SaveTrace: saved (" + dbSlab.TraceTable + ")...");
                    // If the markup is not saved but its checksum has drifted, the snapshot
                    // becomes the sentinel, which forces a rewrite below.
                    if (SaveMarkupImage()) logger.Log("SaveImageMarkup: saved (" + dbSlab.ImgAuxMarkupTable + ")");
                    else if (oldMarkupChecksum != ImgMarkupChecksum)
                        oldMarkupChecksum = cancelledChecksum;

                    // After each resource, its table entry is removed when storage is new.
                    if (attemptRemoval) database.FENDETOSlabtributes.RemoveSlabtribute(dbSlab.Uid, ImgAuxMarkupTable);
                    // When the thumbnail is not saved, its snapshot is reloaded from the current
                    // slabtribute value.
                    if (SaveThumbnail()) logger.Log("SaveThumbnail: saved (" + dbSlab.ImgPreviewTable + ")");
                    else GetSlabtribute(SlabtributeResThumbChecksum, out oldThumbChecksum);

                    if (attemptRemoval) database.FENDETOSlabtributes.RemoveSlabtribute(dbSlab.Uid, ImgPreviewTable);
                    if (SaveCalibration()) logger.Log("SaveCalibration: saved (" + dbSlab.CalMapTable + ")");
                    else GetSlabtribute(SlabtributeResCalibrationChecksum, out oldCalChecksum);
                    if (attemptRemoval) database.FENDETOSlabtributes.RemoveSlabtribute(dbSlab.Uid, CalMapTable);

                    // if any slabtributes change due to saving the above, we will want to resave since those are not notorious
                    // resLastAccessed/ResScheduledPictureLoad Saved a little later...

                    Authenticate();
                    // Only after the slabtributes save are the usable area and the trace unusable
                    // area written and saveCompleted set.
                    if (SaveSlabtributes())
                    {
                        logger.Log("SaveSlabtributes: saved (" + dbSlab.SlabView + ")");

                        if (SaveUsableArea())
                            logger.Log("SaveUsableArea: saved (" + dbSlab.ModelStateTable + ")");
                        // If SaveTraceUnusableArea returns false, the TraceModTable entry is
                        // removed.
                        if (SaveTraceUnusableArea())
                            logger.Log("SaveTraceUnusableArea: saved (" + dbSlab.TraceModTable + ")");
                        else database.FENDETOSlabtributes.RemoveSlabtribute(dbSlab.Uid, TraceModTable);
                        saveCompleted = true;
                    }
                    else
                    {
                        // Rollback: restores all four snapshot checksums, and drops the
                        // StorageName entry when storage is new.
                        ImgChecksum = oldImgChecksum;
                        ImgMarkupChecksum = oldMarkupChecksum;
                        SetSlabtribute(Slab.SlabtributeResThumbChecksum, oldThumbChecksum);
                        SetSlabtribute(Slab.SlabtributeResCalibrationChecksum, oldCalChecksum);
                        if (attemptRemoval) database.FENDETOSlabtributes.RemoveSlabtribute(dbSlab.Uid, StorageName);
                    }
                }
                else
                {
                    // Fail if the image did not save
                    ImgChecksum = oldImgChecksum;
                    ImgMarkupChecksum = oldMarkupChecksum;
                    SetSlabtribute(Slab.SlabtributeResThumbChecksum, oldThumbChecksum);
                    SetSlabtribute(Slab.SlabtributeResCalibrationChecksum, oldCalChecksum);
                    if (attemptRemoval) database.FENDETOSlabtributes.RemoveSlabtribute(dbSlab.Uid, StorageName);
                }

                // File and access timestamps are written only after a completed save.
                if (saveCompleted)
                {
                    // Update remaining caching
                    DateTime fileMod = DateTime.MinValue;
                    // If the file at StoragePath does not exist, DateTime.MinValue is used.
                    FileInfo fi = new FileInfo(StoragePath);
                    if (fi.Exists)
                        fileMod = fi.LastWriteTimeUtc;

                    // Rebuilding the value from its parts drops sub-second ticks and labels the
                    // result Utc, so for example 12:30:45.678 is stored as 12:30:45.
                    database.slabService.SetResFileModified(dbSlab.Uid, new DateTime(fileMod.Year, fileMod.Month, fileMod.Day, fileMod.Hour, fileMod.Minute, fileMod.Second, DateTimeKind.Utc).ToUniversalTime());
                    // resLastAccessed is truncated the same way, and its parts are labelled Utc
                    // without any conversion.
                    database.slabService.SetResLastAccessed(dbSlab.Uid, new DateTime(resLastAccessed.Year, resLastAccessed.Month, resLastAccessed.Day, resLastAccessed.Hour, resLastAccessed.Minute, resLastAccessed.Second, DateTimeKind.Utc).ToUniversalTime());
                }

                // No matter what, always update (unless the operation was cancelled)
                if (oldImgChecksum != ImgChecksum)
                    database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, ImgTable, ImgChecksum);
                // Each checksum slabtribute is written only when it differs from its snapshot; the
                // sentinel assignments above force such a write.
                if (oldMarkupChecksum != ImgMarkupChecksum)
                    database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, ImgAuxMarkupTable, ImgMarkupChecksum);
                if (oldCalChecksum != CalChecksum)
                    database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, CalMapTable, CalChecksum);
                if (oldThumbChecksum != ThumbChecksum)
                    database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, ImgPreviewTable, ThumbChecksum);

                // Make certain to set the storage last; otherwise - the ResLastAccess flag will be updated
                if (saveCompleted) SlabtributeStorageState = SlabStorageState.ExistsInContainer;
            }
            finally
            {
                // This runs whether the save succeeded, failed or threw.
                database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, Slab.CalSourceScalar, CalSourceBlueprint.Item1);
                database.FENDETOSlabtributes.SetSlabtribute(dbSlab.Uid, Slab.CalSourceScalarText, CalSourceBlueprint.Item2);
                if (iProgressHandler != null) iProgressHandler.Progress = 100;
                if (iProgressHandler != null) iProgressHandler.StepProgress = 100;
                // Storage is recorded last, after every other write.
                database.slabService.SetStorage(dbSlab.Uid, dataViewName, StoragePathExtraData);
            }
            // The result reflects only the main image save, not whether the whole save completed.
            return imageSaved;
        }

        /// <summary>
        /// Updates the checksum of the target resource.
        /// </summary>
        protected override void UpdateChecksum(string target, out ulong checksum)
        {
            // Update checksum
            checksum = 0;
            // Requests only the target column and reads it from the first row as bytes.
            DataTable dt = database.slabService.GetOpaqueSlabData(dbSlab.Uid, new string[] { target });

            byte[] checksumContent = (byte[])dt.Rows[0][target];
            checksum = GetChecksum(new MemoryStream(checksumContent));
        }

        /// <summary>
        /// Saves the source bitmap into the slab at the target column name.
        /// </summary>
        protected bool SaveImageJpgPng(string target, EditableBitmap source, out ulong checksum)
        {
            // Once the method returns, saved is always true.
            bool saved = true;
            checksum = 0;
            // The lock guards the shared MemoryFileManager.ms entries during the encode and the
            // hand-off.
            lock (filesAccessLocker)
            {
                // A fresh guid-based name gives each call its own temporary key.
                string tempResource = Guid.NewGuid().ToString() + ".dat";
                // Encodes the bitmap into a large writable stream preallocated for this call,
                // passing file.settings by ref.
                MemoryStream encoded = source.SaveToMemoryStream(ref file.settings, true,
                    new MemoryStream(new byte[58240840], true) { Capacity = 58240840 });
                // Wraps encoded's buffer read-only with its buffer publicly visible, and registers
                // it under the temporary name so that SetFieldData can read it.
                using (var bitmapRawData = MemoryFileManager.ms[tempResource] = new MemoryStream(encoded.GetBuffer(), 0, (int)encoded.Length, false, true))
                {
                    bitmapRawData.Position = 0;
                    int checksumProgress = 0;
                    // The checksum is the sum of 8-byte BitConverter words taken while offset <
                    // length - 8, then the remaining bytes one at a time; sums wrap in the default
                    // unchecked context. GetBuffer returns the whole underlying array, so length
                    // here means the array length. For a length of 20, words are read at 0 and 8
                    // and bytes at 16 to 19.
                    for (; checksumProgress < bitmapRawData.GetBuffer().Length - 8; checksumProgress += 8)
                    {
                        checksum += BitConverter.ToUInt64(bitmapRawData.GetBuffer(), checksumProgress);
                    }

                    for (; checksumProgress < bitmapRawData.GetBuffer().Length; checksumProgress++)
                        checksum += bitmapRawData.GetBuffer()[checksumProgress];

                    // Stores the temporary resource in the target column of the record.
                    dbSlab.SetFieldData(target, tempResource, true);
                    source.SetImageType(db: true);
                    saved = true;
                }
                // The temporary entry is removed after the using block has disposed the stream.
                MemoryFileManager.ms.Remove(tempResource);
            }
            return saved;
        }

        /// <summary>
        /// Reads the column bytes and decodes a Bitmap under the lock. The MemoryStream stays open,
        /// as GDI+ needs it for the bitmap's lifetime.
        /// </summary>
        private Bitmap ResourceBitmapLoad(string target, bool delete = false)
        {
            Bitmap returnImage = null;
            lock (filesAccessLocker)
            {
                byte[] image = GetFieldData(target);
                MemoryStream ms = new MemoryStream(image);
                returnImage = (Bitmap)Bitmap.FromStream(ms);
            }
            return returnImage;
        }

        #region Protected - Security Intended
        /// <summary>
        /// Returns false when there is no trimmed bitmap. Otherwise it writes the checksum into
        /// imageChecksum and records the bit depth.
        /// </summary>
        protected internal override bool SaveImage()
        {
            if (trimmedBitmap == null)
                return false;

            bool saved = SaveImageJpgPng(dbSlab.ImgTable, trimmedBitmap, out imageChecksum);
            imgBitDepth = trimmedBitmap.BitDepth;
            trimmedBitmap.SetImageType(db: true);
            return saved;
        }

        /// <summary>
        /// Same flow for the markup bitmap, with its checksum going into imgMarkupChecksum.
        /// </summary>
        protected internal override bool SaveMarkupImage()
        {
            if (markupBitmap == null)
                return false;

            bool saved = SaveImageJpgPng(dbSlab.ImgAuxMarkupTable, markupBitmap, out imgMarkupChecksum);
            markupBitmap.SetImageType(db: true);
            return saved;
        }

        /// <summary>
        /// Only resets partialResChecksum and reports true when a bitmap exists; it writes nothing
        /// to the service.
        /// </summary>
        protected internal override bool SavePartialRes()
        {
            if (partialResBitmap == null)
                return false;

            partialResChecksum = 0;
            return true;
        }

        /// <summary>
        /// XML-serializes the trace and stores it in TraceTable, with traceChecksum built by the
        /// same summing scheme as for images. An empty trace returns false.
        /// </summary>
        protected internal override bool SaveTrace()
        {
            if (trace.Count == 0)
                return false;

            lock (filesAccessLocker)
            {
                using (var ms = new MemoryStream())
                {
                    traceXmlSerializer.Serialize(ms, trace);

                    string tempResource = Guid.NewGuid().ToString() + ".dat";
                    var resource = MemoryFileManager.ms[tempResource] = new MemoryStream(ms.GetBuffer(), 0, (int)ms.Length, false, true);
                    traceChecksum = 0;
                    long checksumProgress = 0;
                    for (; checksumProgress < resource.GetBuffer().Length - 8; checksumProgress += 8)
                        traceChecksum += BitConverter.ToUInt64(resource.GetBuffer(), (int)checksumProgress);
                    for (; checksumProgress < resource.GetBuffer().Length; checksumProgress++)
                        traceChecksum += resource.GetBuffer()[checksumProgress];
                    dbSlab.SetFieldData(dbSlab.TraceTable, tempResource, true);
                    MemoryFileManager.ms.Remove(tempResource);
                    resource.Dispose();
                }

            }

            return true;
        }
        
        /// <summary>
        /// WriteToMeta runs before encoding so that the calibration metadata is encoded with the
        /// image.
        /// </summary>
        protected internal override bool SaveCalibration()
        {
            if (calibration == null)
                return false;

            calibration.WriteToMeta();
            calibration.SetImageType(db: true);
            return SaveImageJpgPng(dbSlab.CalMapTable, calibration, out calChecksum);
        }

        /// <summary>
        /// Serializes the usable areas into ModelStateTable with the same checksum scheme. An empty
        /// collection returns false.
        /// </summary>
        public override bool SaveUsableArea()
        {
            if (usableArea.Count == 0)
                return false;

            lock (filesAccessLocker)
            {
                using (var ms = new MemoryStream())
                {
                    usableAreaSerializer.Serialize(ms, usableArea);

                    string tempResource = Guid.NewGuid().ToString() + ".dat";
                    var resource = MemoryFileManager.ms[tempResource] = new MemoryStream(ms.GetBuffer(), 0, (int)ms.Length, false, true);
                    usableAreaChecksum = 0;
                    long checksumProgress = 0;
                    for (; checksumProgress < resource.GetBuffer().Length - 8; checksumProgress += 8)
                        usableAreaChecksum += BitConverter.ToUInt64(resource.GetBuffer(), (int)checksumProgress);
                    for (; checksumProgress < resource.GetBuffer().Length; checksumProgress++)
                        usableAreaChecksum += resource.GetBuffer()[checksumProgress];
                    dbSlab.SetFieldData(dbSlab.ModelStateTable, tempResource, true);
                    MemoryFileManager.ms.Remove(tempResource);
                    resource.Dispose();
                }
            }

            return true;
        }
        
        /// <summary>
        /// Saves every Callable definition from AllDefs.
        /// </summary>
        protected internal override bool SaveSlabtributes()
        {
            return SaveSlabtributes(new List<SlabtributeDef>(from sav in AllDefs() where sav.Callable select sav));
        }

        /// <summary>
        /// When the row's value converts to a null SQL literal, a slab row for FileUID is created
        /// in SlabView/MasterSlabView with the row's columns, and then the slabtribute is set.
        /// </summary>
        private void Attach(DataRow dr, SlabtributeDef def)
        {
            string processed = SqlMethods.VarToSql(dr[def.Name]);
            if (processed == null)
            {
                string masterView = "MasterSlabView";
                string slabView = "SlabView";
                string[] columnNames = new string[dr.Table.Columns.Count];
                for (int i = 0; i < columnNames.Length; i++)
                    columnNames[i] = dr.Table.Columns[i].ColumnName;

                // Create new row with a slab_Uid matching the current uid
                FENDETOSlabtributes.FENDETOSlabtributes_DBContext.CreateSlab(slabView, masterView, FileUID, columnNames);
                database.slabService.SetSlabtribute(FileUID, def.Name, def.CastAsType);
            }
        }

        /// <summary>
        /// Leaves {0} and {1} as placeholders for the column and the uid. For example, processed
        /// "5" gives "Update SlabView Set {0}=5 Where Slab_UID={1}".
        /// </summary>
        private string AlterQueryString(string processed)
        {
            string format = "Update {0} Set {1}={2} Where {3}={4}";
            return String.Format(format, "SlabView", "{0}", processed, "Slab_UID", "{1}");
        }

        private string AlterQueryString(DataRow dr, SlabtributeDef def)
        {
            string processed = SqlMethods.VarToSql(dr[def.Name]);
            return AlterQueryString(processed);
        }
        
        /// <summary>
        /// The first pass sets each definition's Value to its text when the key is in
        /// changedSlabtributes, and to null otherwise. Schema changes run only when GetSlabtribute
        /// reports a type mismatch.
        /// </summary>
        protected bool SaveSlabtributes(List<SlabtributeDef> slabtributeSaveList)
        {
            // Key is the table name. Value holds format strings, and the first of them adds a
            // column.
            KeyValuePair<string, string[]> attributes = FENDETOSlabtributes.SlabtributeTableNamesAndKeys;

            List<SlabtributeData> duplicatedSlabtributes = new List<SlabtributeData>();
            foreach (SlabtributeDef def in slabtributeSaveList) def.Value = changedSlabtributes.Contains(def.Key) ? GetSlabtributeAsText(def.Key) : null;
            string command = null;
            foreach (SlabtributeDef save in slabtributeSaveList)
            {
                string processed = SqlMethods.VarToSql(save.Value);

                bool exists = (from tableData in duplicatedSlabtributes
                               where save.Key == tableData.Key.Key
                               select tableData).Any();

                if (!exists)
                {
                    object oldValue;
                    bool typeEquals;
                    // typeEquals decides whether the stored column type must change before the
                    // value is saved.
                    GetSlabtribute(save.Key, out oldValue, out typeEquals);

                    // Change command if c has not been set
                    if (!typeEquals)
                    {
                        // For a null value every view format runs with the sanitized key, and the
                        // value is then skipped without being saved.
                        if (save.Value == null)
                        {
                            command = "";
                            foreach (var view in attributes.Value)
                            {
                                string viewQuery = String.Format(view, SqlMethods.SanitizeTableName(save.Key.ToString()));
                                database.FENDETOSlabtributes.QueryNonQuery(viewQuery, out command);
                            }
                            continue;
                        }
                        else
                        {
                            // The first format adds a typed column, which sp_rename then renames
                            // to the key. The other formats apply the value, quoting strings as
                            // NVarChar.
                            foreach (var view in attributes.Value)
                                if (view == attributes.Value[0])
                                {
                                    string viewColumn = SqlMethods.SanitizeTableName(FENDETOSlabtributes.Slabtribute_ViewColumn(save.Key, save.CastAsType.baseType));
                                    database.FENDETOSlabtributes.QueryNonQuery(String.Format(view, String.Format(FENDETOSlabtributes.ColumnExtensionTSQL, viewColumn)), out command);
                                    // Add a type extension
                                    command = "sp_rename " + attributes.Key + "." + attributes.Value[0] + SqlMethods.XTypeExtensionSeparator + viewColumn + ", " + save.Key;
                                    database.FENDETOSlabtributes.QueryNonQuery(String.Format(command, "{0}", "{1}"), out command);
                                }
                                else
                                {
                                    string viewQuery = String.Format(view, SqlMethods.SanitizeTableName(save.Key.ToString()));
                                    string alterQuery = String.Format(viewQuery, "{0}", processed);

                                    // Request an NVarChar always; as anything cast as a string show signal this
                                    if (save.Value is String)
                                        alterQuery = String.Format(viewQuery, "{0}", SqlMethods.EncaseInSingleQuotes(save.Value as String));
                                    database.FENDETOSlabtributes.QueryNonQuery(alterQuery);
                                }

                        }
                        // Refreshes the table once its schema has changed.
                        database.FENDETOSlabtributes.UpdateTable(attributes.Key);
                    }

                    // The master row is attached only for the savedAsSlabtribute key, and only
                    // after a schema command has run.
                    if (save.Key == savedAsSlabtribute && command != null)
                    {
                        DataRow sav = database.FENDETOSlabtributes.Query(Slab.SlabtributeMasterViewUid.ToString(), new List<string> { savedAsSlabtribute }).AsEnumerable().First();
                        Attach(sav, save);
                    }

                    // Persists the value and mirrors it in the local dictionary.
                    SaveSlabtribute(save.Key, save.Value, save.CastAsType);
                    slabtributes[save.Key.ToString()] = save.Value;
                }
            }

            // Clears every change, including keys skipped above, and always returns true.
            changedSlabtributes.Clear();
            return true;
        }

        /// <summary>
        /// Returns false when there is no thumbnail; otherwise it stores it in ImgPreviewTable with
        /// thumbnailChecksum.
        /// </summary>
        protected internal override bool SaveThumbnail()
        {
            if (thumb == null)
                return false;

            return SaveImageJpgPng(dbSlab.ImgPreviewTable, thumb, out thumbnailChecksum);
        }
        #endregion

        #region Public - Read Only
        /// <summary>
        /// Reflects only whether a markup bitmap is loaded in memory, not whether one is stored.
        /// </summary>
        public override bool MarkupAvailable { get { return markupBitmap != null; } }

        /// <summary>
        /// Each bitmap restore decodes its column through ResourceBitmapLoad and wraps the result
        /// in an EditableBitmap.
        /// </summary>
        protected override bool RestoreMarkupImage()
        {
            Bitmap bmp = ResourceBitmapLoad(dbSlab.ImgAuxMarkupTable);
            if (bmp == null) return false;

            markupBitmap = new EditableBitmap(bmp);
            return markupBitmap != null;
        }

        /// <summary>
        /// The image is marked as coming from the database, just as SaveImage marks it.
        /// </summary>
        protected override bool RestoreImage()
        {
            Bitmap bmp = ResourceBitmapLoad(dbSlab.ImgTable);
            if (bmp == null) return false;

            trimmedBitmap = new EditableBitmap(bmp);
            trimmedBitmap.SetImageType(db: true);
            return trimmedBitmap != null;
        }

        /// <summary>
        /// Decodes the partial-resolution column directly from its bytes and always returns true.
        /// </summary>
        protected override bool RestorePartialRes()
        {
            byte[] image = GetFieldData(dbSlab.ResPartialTable);
            MemoryStream ms = new MemoryStream(image);

            partialResBitmap = new EditableBitmap(ms);
            return true;
        }

        /// <summary>
        /// Copies the named columns from the row and parses the uid column, which must be a string,
        /// into a Guid.
        /// </summary>
        private static void RetrieveDatabaseSlabtributes(DataRow dr, List<string> columnNames, out Dictionary<string, object> values, out Guid uid)
        {
            values = new Dictionary<string, object>();
            foreach (string name in columnNames)
                values[name] = dr[name];

            uid = new Guid((string)values[Slab.SlabtributeUid]);
        }

        /// <summary>
        /// Requires a valid record and defs. The uid column is always requested, one row is read
        /// and merged into slabtributes, and the state then becomes Loaded.
        /// </summary>
        protected override bool RestoreSlabtributes()
        {
            if (!Valid() || defs == null)
                return false;

            List<string> columnNames = (from def in AllDefs() where def.Callable select def.Key.ToString()).ToList();
            if (!columnNames.Contains(Slab.SlabtributeUid))
                columnNames.Add(Slab.SlabtributeUid);

            DataTable dt = database.slabService.GetOpaqueSlabData(dbSlab.Uid, columnNames.ToArray());
            if (dt == null || dt.Rows.Count == 0)
                return false;

            Dictionary<string, object> values;
            Guid slabUid;
            RetrieveDatabaseSlabtributes(dt.Rows[0], columnNames, out values, out slabUid);
            foreach (var pair in values)
                slabtributes[pair.Key] = pair.Value;

            RestoreCustomSlabtributes();
            slabtributeState = SlabtributeStates.Loaded;
            return true;
        }

        protected void RestoreCustomSlabtributes()
        {
            GetCustomSlabtributes(UID);
        }

        /// <summary>
        /// The trace is cleared first, so a failed deserialize returns false and leaves it empty.
        /// </summary>
        protected override bool RestoreTrace()
        {
            lock (filesAccessLocker)
            {
                ClearTrace();
                List<List<BasicPoint>> archive;

                byte[] data = GetFieldData(dbSlab.TraceTable);
                using (MemoryStream stream = new MemoryStream(data))
                {
                    try
                    {
                        archive = (List<List<BasicPoint>>)traceXmlSerializer.Deserialize(stream);
                    }
                    catch (Exception) { return false; }
                }
                int shapeQuantity = archive.Count;
                for (int i = 0; i < shapeQuantity; i++)
                {
                    // Each shape is copied into a new list.
                    trace.Add(archive[i].ToArray().ToList());
                }
                NormalizeTraceShapes(false);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the modified polygons and always returns true.
        /// </summary>
        protected override bool RestoreTraceUnusableArea()
        {
            TraceModPolygons();
            return true;
        }

        /// <summary>
        /// When there is no data, usableArea is left as it is, and the method still returns true.
        /// </summary>
        protected override bool RestoreUsableArea()
        {
            byte[] data = GetFieldData(dbSlab.ModelStateTable);
            if (data != null)
                usableArea = (UsableAreas)usableAreaSerializer.Deserialize(new MemoryStream(data));
            return true;
        }

        protected override bool RestoreCalibration()
        {
            Bitmap bmp = ResourceBitmapLoad(dbSlab.CalMapTable);
            if (bmp == null) return false;

            calibration = new EditableBitmap(bmp);
            return true;
        }

        protected override bool RestoreThumbnail()
        {
            Bitmap bmp = ResourceBitmapLoad(dbSlab.ImgPreviewTable);
            if (bmp == null) return false;

            thumb = new EditableBitmap(bmp);
            return true;
        }

        /// <summary>
        /// The uid uses the "N" format, 32 hex digits with no hyphens, so for example view "Slabs"
        /// gives "Database (DBSlab)://Slabs/" followed by those digits.
        /// </summary>
        public override string Title { get { return "Database (DBSlab)://" + dataViewName + "/" + uid.ToString("N"); } }

        /// <summary>
        /// Valid() needs a record, a context and an open connection.
        /// </summary>
        public override bool Valid()
        {
            if (dbSlab == null || database == null || database.Connection.State != ConnectionState.Open)
                return false;
            return true;
        }

        /// <summary>
        /// Requires an open connection. With a null record, it returns true only when the uid
        /// slabtribute equals the string form of Guid.Empty.
        /// </summary>
        public override bool StorageAvailable()
        {
            if (database == null || database.Connection.State != ConnectionState.Open ||
                (dbSlab == null && slabtributes[Slab.SlabtributeUid] as string != Guid.Empty.ToString()))
                return false;
            return true;
        }

        /// <summary>
        /// Prefixes Title with the base slab's ID in parentheses.
        /// </summary>
        public override string ToString() { return "(" + ID + ") " + Title; }
        #endregion
    }
}
#endregion

using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using Xceed.Zip;
using Xceed.FileSystem;
using Xceed.Compression;
using ServiceContracts;
using System.Data.Linq;
using System.Diagnostics.Contracts;
using WW;

namespace SSAdmin
{
    /// <summary>
    /// Upgrades the stored jobs of the current database: each job item's archive (the zip named
    /// after the item in its folder) is backed up, upgraded and saved under the item's SQL title;
    /// the backup is deleted once the archive is upgraded.
    /// </summary>
    public class UpgradeDatabaseJobs
    {
        /// <summary>
        /// The characters a title may not keep in SQL and in a file name.
        /// </summary>
        static readonly char[] NotInSQLTitle = "'\\/:*?\"<>|".ToCharArray();

        const string ArchiveExtension = ".zip";
        const string BackupExtension = ".bak";

        static string ArchivePath(string directory, ServiceContracts.JobItem item)
        {
            return System.IO.Path.Combine(directory, item.Name + ArchiveExtension);
        }

        /// <summary>
        /// Gives the item its SQL title and moves its archive, in the item's directory, to the
        /// file of that title.
        /// </summary>
        private static void SaveAsSQLFilename(ServiceContracts.JobItem item, string directory)
        {
            string archive = ArchivePath(directory, item);
            item.Name = GetSQLTitle(item.Name);
            string sqlArchive = ArchivePath(directory, item);
            if (archive != sqlArchive && System.IO.File.Exists(archive))
                System.IO.File.Move(archive, sqlArchive);
        }

        static void UpdateJobSlabsAndRegenLocalContour(Xceed.Zip.ZipArchive archive, System.Data.Linq.EntitySet<JobSlab> jobSlabs)
        {
        }

        static void UpdateAdditionalContentFile(Xceed.Zip.ZipArchive archive)
        {
        }

        static void UpdateAdditionalContentFileData(Xceed.Zip.ZipArchive archive)
        {
        }

        static void SaveJobItem(ServiceContracts.SlabsmithDBDataContext db, ServiceContracts.JobItem item, bool ModifyOpenDate)
        {
            db.SubmitChanges();
        }

        /// <summary>
        /// The title with each character that SQL or a file name cannot keep as an underscore.
        /// </summary>
        static string GetSQLTitle(string title)
        {
            return string.Join("_", title.Split(NotInSQLTitle));
        }

        static void ReplaceXMinusYContourPoints(System.Xml.Linq.XElement root, string direction)
        {
        }

        static void UpdateEdgeGrindingContours(System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> points)
        {
        }

        static void UpdateNaturalCounterHeights(System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> naturalCounterHeight)
        {
        }

        static void ReplaceCenterContourSplitLines(System.Xml.Linq.XElement root, int index)
        {
        }

        static void AddToolToTransform(System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> transform)
        {
        }

        static void DeleteBackedUpJobData(Xceed.FileSystem.AbstractFile file)
        {
            if (file.Exists)
                file.Delete();
        }

        /// <summary>
        /// Reads each contour XML of the archive; one that is not well-formed stops the upgrade.
        /// </summary>
        public static void ProcessContours(ZipArchive archive)
        {
            foreach (Xceed.FileSystem.AbstractFile contour in archive.GetFiles("*.xml"))
                using (System.IO.Stream stream = contour.OpenRead())
                    XDocument.Load(stream);
        }

        /// <summary>
        /// Upgrades every job item's archive; false when one could not be upgraded (its backup is
        /// kept beside it, and it keeps its name).
        /// </summary>
        public static bool UpgradeJobs(bool convertUnits)
        {
            using (SlabsmithDBDataContext db = new SlabsmithDBDataContext(SlabLib.SlabtributeDefinitionSet.GetCurrentPrintConnectionString()))
            {
                foreach (JobItem item in db.JobItems.ToList())
                {
                    string directory = db.GetJobItemDirectory(item);
                    Xceed.FileSystem.DiskFile zipFile = new Xceed.FileSystem.DiskFile(ArchivePath(directory, item));
                    if (zipFile.Exists)
                    {
                        Xceed.FileSystem.AbstractFile backup = zipFile.CopyTo(new Xceed.FileSystem.DiskFile(zipFile.FullName + BackupExtension), true);
                        ZipArchive archive = new ZipArchive(zipFile);
                        try
                        {
                            EntitySet<JobSlab> jobSlabs = new EntitySet<JobSlab>();
                            jobSlabs.AddRange(db.JobSlabs.Where(s => s.JobUID == item.JobUID));
                            UpdateJobSlabsAndRegenLocalContour(archive, jobSlabs);
                            UpdateAdditionalContentFile(archive);
                            UpdateAdditionalContentFileData(archive);
                            ProcessContours(archive);
                        }
                        catch (XmlException exception)
                        {
                            DebugAssert.Show(DebugAssert.eIgnorable.IgnoreAllSimilar, "UpgradeJobs", item.Name + ": " + exception.Message);
                            return false;
                        }
                        DeleteBackedUpJobData(backup);
                    }
                    SaveAsSQLFilename(item, directory);
                    SaveJobItem(db, item, false);
                }
            }
            return true;
        }
    }
}

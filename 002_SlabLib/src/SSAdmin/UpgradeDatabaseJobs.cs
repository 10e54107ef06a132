using System.Collections.Generic;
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
    /// Job upgrade helpers: each method here has an empty body and every value-returning one
    /// returns a constant, so none reads or writes jobs or archives.
    /// </summary>
    public class UpgradeDatabaseJobs
    {
        private static void SaveAsSQLFilename(ServiceContracts.JobItem item)
        {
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
        }

        /// <summary>
        /// Returns null for any title.
        /// </summary>
        static string GetSQLTitle(string title)
        {
            return null;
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
        }

        public static void ProcessContours(ZipArchive archive)
        {
        }

        /// <summary>
        /// Returns true whatever convertUnits is.
        /// </summary>
        public static bool UpgradeJobs(bool convertUnits)
        {
            return true;
        }
    }
}

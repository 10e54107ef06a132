using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Slabsmith.Controls;
using Slabsmith.Controls.SlabDetail;
using RenveNex;
using RenveNex.MultiImageView;
using FENDETOData;
using ValtaVel;
using ServiceContracts;
using FENDETOMessageBox;
using FENDETOStats;
using ElveMex;
using SlabLib.Slabtributes;

namespace SlabLib
{
	/// <summary>
	/// Imports slabs and their slabtribute data from disk into the slab database, tracking
	/// conflicting slabs, missing slabtributes and the slabs that were imported.
	/// </summary>
	public class SlabImport
	{
		private System.Windows.Forms.Form ParentForm;
		/// <summary>
		/// Slabs whose imports conflict with existing slabs and are marked to replace them.
		/// </summary>
		private List<Slab> ReplaceConflictingSlabs = new List<Slab>();
		private bool MultipleFileTypes = false;
		private Security SecurityCheck;

		/// <summary>
		/// Static, so the list is shared by every SlabImport instance in the process.
		/// </summary>
		public static List<SlabtributeDef> AutoImportSlabtributes = new List<SlabtributeDef>();

		/// <summary>
		/// Slabtribute definitions found missing while checking slab data, as opposed to the shared
		/// auto-import list.
		/// </summary>
		private List<SlabtributeDef> MissingSlabtributes;
		private List<string> ImportSlabFileNames;
		private bool skipAuthenticationCheck;
		private bool autoImportMissingSlabtributes;
		private bool ignoreMissingSlabtributes;
		private List<DatabaseSlab> importedSlabs;

		/// <summary>
		/// Import a single slab during the capture process.
		/// </summary>
		/// <param name="parent">Parent form</param>
		/// <param name="hasp">Security module</param>
		/// <param name="database">Slabsmith Database context</param>
		/// <returns>If the slab was imported</returns>
		public static bool ImportSingleDiskSlab(Form parent, Security hasp, SlabsmithDBDataContext database, bool showAuthenticationPrompt = false)
		{
			return true;
		}

		private void ShowInvalidSlabDialogue()
		{
		}

		/// <summary>
		/// Three constructors take the slabs to import as image infos, a directory or a list of
		/// file names.
		/// </summary>
		public SlabImport(System.Windows.Forms.Form parent, Security hasp, SlabsmithDBDataContext database, List<IImageInfo> importSlabs)
		{
		}

		public SlabImport(System.Windows.Forms.Form parent, Security hasp, SlabsmithDBDataContext database, string importSlabDir)
		{
		}

		public SlabImport(System.Windows.Forms.Form parent, Security hasp, SlabsmithDBDataContext database, List<string> importSlabFileNames)
		{
		}

		/// <summary>
		/// Holds the state for one slab import run on its own thread. HaveSlab and ErrorMessage
		/// carry the outcome back to the caller.
		/// </summary>
		private class ImportThread
		{
			public Thread ImportThreadHandler;
			public SlabtributeDefinitionSet SlabtributeDefinition;
			public DBSlabDirectory DBSlabDirectory;
			public Slab Slab;
			public bool HaveSlab = false;
			public string ErrorMessage;

			public void ImportSlabThreadMethod()
			{
			}

			public bool IsAlive
			{
				get { return true; }
			}

			public bool HasExited
			{
				get { return true; }
			}

			public void StartImport()
			{
			}

			public static void ImportSlabThreadCleanup(object sender)
			{
			}
		}

		/// <summary>
		/// Works out how many import threads may run at once for the given thread list.
		/// </summary>
		private static int SlabImportThreadMaximum(List<ImportThread> importThreads)
		{
			return 0;
		}

		/// <summary>
		/// Picks an import thread from the list that can take the next slab.
		/// </summary>
		private ImportThread AvailableSlabImportThread(List<ImportThread> importThreads)
		{
			return null;
		}

		public bool SkipAuthenticationCheck
		{
			get { return skipAuthenticationCheck; }
			set { skipAuthenticationCheck = value; }
		}

		/// <summary>
		/// Both values are passed by reference, so the check can rewrite the old slab string ID and
		/// the decision to add.
		/// </summary>
		private void CheckIfSlabCanBeImported(ref string oldSlabStringID, ref bool shouldAdd)
		{
		}

		/// <summary>
		/// Both outputs start false and stay false unless the check finds a missing slabtribute or
		/// an auto-import match.
		/// </summary>
		private void CheckForMissingSlabtributes(SlabtributeData slabtributeData, out bool hasMissingSlabtributes, out bool foundAutoImport)
		{
			hasMissingSlabtributes = false;
			foundAutoImport = false;
		}

		private void CheckForDuplicateImages(Slab newSlab)
		{
		}

		public bool AutoImportMissingSlabtributes
		{
			get { return autoImportMissingSlabtributes; }
			set { autoImportMissingSlabtributes = value; }
		}

		public bool IgnoreMissingSlabtributes
		{
			get { return ignoreMissingSlabtributes; }
			set { ignoreMissingSlabtributes = value; }
		}

		private void ShowReplaceAllNotice()
		{
		}

		/// <summary>
		/// Slabs that were successfully imported from disk.
		/// </summary>
		public List<DatabaseSlab> ImportedSlabs
		{
			get { return importedSlabs; }
			private set { importedSlabs = value; }
		}

		/// <summary>
		/// Import the slabs to the slab data source.
		/// </summary>
		public bool ImportSlabsToDB(bool promptSlabAuthentication = false, int limitSlabImportCount = int.MaxValue)
		{
			return true;
		}

		/// <summary>
		/// Two overloads raise import alerts, one for an image and one for a slabtribute
		/// definition.
		/// </summary>
		private void AddSlabImportAlert(IImageInfo image)
		{
		}

		private void AddSlabImportAlert(SlabtributeDef slabtributeDef)
		{
		}
	}
}

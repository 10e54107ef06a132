/*
 * Imports slabs into the database, either from slab files on disk or from slab objects already in
 * memory. ImportSlabsToDB drives the whole import. It loads the slabtribute definitions, then
 * restores and authenticity-checks each slab. It collects the custom slabtributes the database
 * lacks and imports those allowed. It then saves each accepted slab through an ImportThread in two
 * passes, the second replacing slabs already in the database once the user agrees. Reasons for
 * skipping a slab or slabtribute collect in the alert list, shown in one box at the end when there
 * is a parent form.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
	public class SlabImport
	{
		private System.Windows.Forms.Form ParentForm;
		/// <summary>
		/// Slabs found already in the database during the first pass. After ShowReplaceAllNotice it
		/// keeps only those the user agreed to replace, and the second pass saves just these.
		/// </summary>
		private List<Slab> ReplaceConflictingSlabs = new List<Slab>();
		private bool MultipleFileTypes = false;
		private Security SecurityCheck;

		/// <summary>
		/// Shared by every SlabImport in the process. Definitions once chosen for import are added
		/// here, and later imports bring them in without asking again.
		/// </summary>
		public static List<SlabtributeDef> AutoImportSlabtributes = new List<SlabtributeDef>();

		private List<SlabtributeDef> MissingSlabtributes;
		private List<string> ImportSlabFileNames;
		private bool skipAuthenticationCheck;
		private bool autoImportMissingSlabtributes;
		private bool ignoreMissingSlabtributes;
		private List<DatabaseSlab> importedSlabs;
		private SlabsmithDBDataContext database;
		private List<Slab> importSlabs;
		private SlabtributeDefinitionSet definitions;
		private DBSlabDirectory directory;
		/// <summary>
		/// The slab being checked, read by CheckIfSlabCanBeImported, which gets only the slab's ID
		/// as an argument.
		/// </summary>
		private Slab currentSlab;
		private List<string> importAlerts = new List<string>();

		/// <summary>
		/// Import a single slab during the capture process.
		/// </summary>
		/// <param name="parent">Parent form</param>
		/// <param name="hasp">Security module</param>
		/// <param name="database">Slabsmith Database context</param>
		/// <returns>If the slab was imported</returns>
		public static bool ImportSingleDiskSlab(Form parent, Security hasp, SlabsmithDBDataContext database, bool showAuthenticationPrompt = false)
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Slab files (*" + Slab.Extension + ")|*" + Slab.Extension })
			{
				if (dialog.ShowDialog(parent) != DialogResult.OK)
					return false;
				SlabImport import = new SlabImport(parent, hasp, database, new List<string> { dialog.FileName });
				// The limit of 1 means at most one slab is taken, and the call succeeds only when
				// exactly that slab reached the database.
				return import.ImportSlabsToDB(showAuthenticationPrompt, 1) && import.ImportedSlabs.Count == 1;
			}
		}

		/// <summary>
		/// Shows the parent form what was not imported and why.
		/// </summary>
		private void ShowInvalidSlabDialogue()
		{
			if (ParentForm != null && importAlerts.Count > 0)
				MessageBox.Show(ParentForm, string.Join(Environment.NewLine, importAlerts), "Slab import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public SlabImport(System.Windows.Forms.Form parent, Security hasp, SlabsmithDBDataContext database, List<IImageInfo> importSlabs)
		{
			ParentForm = parent;
			SecurityCheck = hasp;
			this.database = database;
			// Items that are not Slab are dropped. With this constructor the file-name list stays
			// null, so ImportSlabsToDB does not restore these slabs or report file types.
			this.importSlabs = importSlabs.OfType<Slab>().ToList();
		}

		/// <summary>
		/// Every file in the folder matching the slab extension, sorted by path, goes to the
		/// file-name constructor.
		/// </summary>
		public SlabImport(System.Windows.Forms.Form parent, Security hasp, SlabsmithDBDataContext database, string importSlabDir)
			: this(parent, hasp, database, Directory.GetFiles(importSlabDir, "*" + Slab.Extension).OrderBy(f => f).ToList())
		{
		}

		public SlabImport(System.Windows.Forms.Form parent, Security hasp, SlabsmithDBDataContext database, List<string> importSlabFileNames)
		{
			ParentForm = parent;
			SecurityCheck = hasp;
			this.database = database;
			ImportSlabFileNames = importSlabFileNames;
			// True when the names carry more than one extension after lower-casing, so extensions
			// differing only in case count as one type. Only then do the non-slab files get an
			// alert.
			MultipleFileTypes = importSlabFileNames.Select(f => Path.GetExtension(f).ToLowerInvariant()).Distinct().Count() > 1;
		}

		/// <summary>
		/// Saves one slab to the database on a background thread. The caller reads HaveSlab and
		/// ErrorMessage only after joining the thread.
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
				try
				{
					// A false return and an exception both leave HaveSlab false, and ErrorMessage
					// then gives the text used in the alert line.
					HaveSlab = DBSlabDirectory.SaveSlab(Slab, false);
					if (!HaveSlab)
						ErrorMessage = "the database did not take it";
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
				}
			}

			public bool IsAlive
			{
				get { return ImportThreadHandler != null && ImportThreadHandler.IsAlive; }
			}

			public bool HasExited
			{
				// False for a thread never started, so this is not simply the opposite of IsAlive.
				get { return ImportThreadHandler != null && !ImportThreadHandler.IsAlive; }
			}

			public void StartImport()
			{
				// The last slab's result is cleared before the new thread starts, as the same
				// object is reused for slab after slab.
				HaveSlab = false;
				ErrorMessage = null;
				// A background thread does not keep the process running if the application closes
				// during an import.
				ImportThreadHandler = new Thread(ImportSlabThreadMethod) { IsBackground = true };
				ImportThreadHandler.Start();
			}

			/// <summary>
			/// Waits for the thread to end and lets go of its slab.
			/// </summary>
			public static void ImportSlabThreadCleanup(object sender)
			{
				ImportThread importThread = (ImportThread)sender;
				if (importThread.ImportThreadHandler != null)
					importThread.ImportThreadHandler.Join();
				// With the handler null, IsAlive is false, so AvailableSlabImportThread hands this
				// object out again.
				importThread.ImportThreadHandler = null;
				importThread.Slab = null;
			}
		}

		/// <summary>
		/// Works out how many import threads may run at once for the given thread list: one, as
		/// every thread writes through the same database context.
		/// </summary>
		private static int SlabImportThreadMaximum(List<ImportThread> importThreads)
		{
			return 1;
		}

		/// <summary>
		/// Picks an import thread from the list that can take the next slab: an idle one, a new
		/// one while there is room, else the first once it has ended.
		/// </summary>
		private ImportThread AvailableSlabImportThread(List<ImportThread> importThreads)
		{
			// Never-started and cleaned-up threads both count as idle here.
			ImportThread idle = importThreads.FirstOrDefault(t => !t.IsAlive);
			if (idle != null)
				return idle;
			if (importThreads.Count < SlabImportThreadMaximum(importThreads))
			{
				ImportThread created = new ImportThread { SlabtributeDefinition = definitions, DBSlabDirectory = directory };
				importThreads.Add(created);
				return created;
			}
			// All threads are busy and there is no room for another, so wait for the first one to
			// finish and reuse it.
			importThreads[0].ImportThreadHandler.Join();
			return importThreads[0];
		}

		public bool SkipAuthenticationCheck
		{
			get { return skipAuthenticationCheck; }
			set { skipAuthenticationCheck = value; }
		}

		private void CheckIfSlabCanBeImported(ref string oldSlabStringID, ref bool shouldAdd)
		{
			// The ID is parsed back to a Guid, and a slab with that ID already in the directory is
			// a conflict.
			Slab existing = directory.FindSlab(new Guid(oldSlabStringID));
			if (existing == null)
				return;
			// Second pass: the user agreed to replace, so the stored slab is deleted and shouldAdd
			// stays true.
			if (ReplaceConflictingSlabs.Contains(currentSlab))
			{
				directory.DeleteSlab(existing.UniqueID);
				return;
			}
			shouldAdd = false;
			// Recorded before the alert is written, so AddSlabImportAlert finds the slab in the
			// list and reports it as already in the database rather than unreadable.
			ReplaceConflictingSlabs.Add(currentSlab);
			AddSlabImportAlert(currentSlab);
		}

		private void CheckForMissingSlabtributes(SlabtributeData slabtributeData, out bool hasMissingSlabtributes, out bool foundAutoImport)
		{
			hasMissingSlabtributes = false;
			foundAutoImport = false;
			// Only custom slabtributes have definitions of their own to import; the others are
			// built in or the slab's own.
			if (!slabtributeData.Custom || definitions.GetSlabtributeDef(slabtributeData.Name) != null)
				return;
			// Definitions already in the shared auto-import list are brought in by
			// ImportMissingSlabtributes, so they are not offered again.
			if (AutoImportSlabtributes.Any(d => d.Name == slabtributeData.Name))
			{
				foundAutoImport = true;
				return;
			}
			hasMissingSlabtributes = true;
			// Each missing name is listed once, even when many slabs carry it. The first slab that
			// has it supplies the field type and flags.
			if (!MissingSlabtributes.Any(d => d.Name == slabtributeData.Name))
				MissingSlabtributes.Add(new SlabtributeDef(slabtributeData.Name, slabtributeData.FieldType, slabtributeData.OimInternal, slabtributeData.ReadOnly, true));
		}

		/// <summary>
		/// Alerts when the slab's image is one already imported in this run.
		/// </summary>
		private void CheckForDuplicateImages(Slab newSlab)
		{
			string checksum = newSlab.GetSlabtributeAsText(Slab.ImgTable);
			// Empty and "0" values are not compared. A match only adds an alert, and the slab is
			// still saved.
			if (!string.IsNullOrEmpty(checksum) && checksum != "0" && importedSlabs.Any(s => s.GetSlabtributeAsText(Slab.ImgTable) == checksum))
				importAlerts.Add(newSlab.Title + ": its image was already imported");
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

		/// <summary>
		/// Asks whether the conflicting slabs replace those in the database; without a parent form
		/// nothing is replaced.
		/// </summary>
		private void ShowReplaceAllNotice()
		{
			// The list is cleared when there is no form, no conflict, or any answer but Yes, and
			// the second pass then saves nothing.
			if (ParentForm == null || ReplaceConflictingSlabs.Count == 0
				|| MessageBox.Show(ParentForm, ReplaceConflictingSlabs.Count + " slabs are already in the database. Replace them all?", "Slab import", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				ReplaceConflictingSlabs.Clear();
		}

		/// <summary>
		/// Why slabs or slabtributes were not imported, one line each.
		/// </summary>
		public List<string> ImportAlerts
		{
			get { return importAlerts; }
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
			// Results and missing definitions start fresh on each call, but the alert list and the
			// conflict list do not.
			importedSlabs = new List<DatabaseSlab>();
			MissingSlabtributes = new List<SlabtributeDef>();
			// Definitions are loaded before any slabtribute is checked against them.
			LoadDefinitions();
			// Slab objects passed in are used as given. Otherwise each file whose extension
			// matches the slab extension, ignoring case, becomes a SlabFile.
			List<Slab> slabs = importSlabs ?? ImportSlabFileNames.Where(f => string.Equals(Path.GetExtension(f), Slab.Extension, StringComparison.OrdinalIgnoreCase)).Select(f => (Slab)new SlabFile(f)).ToList();
			if (MultipleFileTypes)
				importAlerts.AddRange(ImportSlabFileNames.Where(f => !string.Equals(Path.GetExtension(f), Slab.Extension, StringComparison.OrdinalIgnoreCase)).Select(f => f + ": not a slab file"));

			List<Slab> accepted = new List<Slab>();
			foreach (Slab slab in slabs)
			{
				// The limit counts accepted slabs, not saved ones. With a limit of 1, the loop
				// stops after the first slab that passes both checks.
				if (accepted.Count >= limitSlabImportCount)
					break;
				// Only slabs read from files need Restore. One that fails gets a "could not be
				// read" alert.
				if (importSlabs == null && !slab.Restore())
				{
					AddSlabImportAlert(slab);
					continue;
				}
				// Unless the check is skipped, a slab that is not authentic is refused. It is kept
				// only when prompting is on, there is a parent form, and the user answers Yes.
				if (!skipAuthenticationCheck && !slab.IsAuthentic() && (!promptSlabAuthentication || ParentForm == null
					|| MessageBox.Show(ParentForm, slab.Title + " is not authentic. Import it anyway?", "Slab import", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes))
				{
					importAlerts.Add(slab.Title + ": not authentic");
					continue;
				}
				accepted.Add(slab);
				foreach (SlabtributeData slabtribute in slab.SlabtributeList)
				{
					bool hasMissing, foundAutoImport;
					CheckForMissingSlabtributes(slabtribute, out hasMissing, out foundAutoImport);
				}
			}
			// Missing definitions go in before any slab is saved. The reload inside rebuilds the
			// directory that new import threads are given.
			ImportMissingSlabtributes();

			List<ImportThread> importThreads = new List<ImportThread>();
			// Pass 0 saves every accepted slab without a conflict. Pass 1 takes only the
			// conflicting slabs still listed after the user was asked.
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (Slab slab in accepted.Where(s => pass == 0 || ReplaceConflictingSlabs.Contains(s)).ToList())
				{
					currentSlab = slab;
					string slabID = slab.UniqueID.ToString();
					bool shouldAdd = true;
					CheckIfSlabCanBeImported(ref slabID, ref shouldAdd);
					if (!shouldAdd)
						continue;
					CheckForDuplicateImages(slab);
					ImportThread importThread = AvailableSlabImportThread(importThreads);
					importThread.Slab = slab;
					importThread.StartImport();
					// Joined at once, so slabs are saved one after another and the result fields
					// are final when read below.
					importThread.ImportThreadHandler.Join();
					if (importThread.HaveSlab)
						importedSlabs.Add((DatabaseSlab)directory.FindSlab(slab.UniqueID));
					else
						importAlerts.Add(slab.Title + ": " + importThread.ErrorMessage);
					ImportThread.ImportSlabThreadCleanup(importThread);
				}
				if (pass == 0)
					ShowReplaceAllNotice();
			}
			ShowInvalidSlabDialogue();
			// True only when every slab that could be taken was saved. For example, 5 slab files
			// with no limit and 4 saved compares 4 with 5 and gives false. With a limit of 1,
			// exactly 1 must be saved.
			return importedSlabs.Count == Math.Min(limitSlabImportCount, slabs.Count);
		}

		private void LoadDefinitions()
		{
			// A GallevanDBDataContext is used directly; any other context gets a new
			// GallevanDBDataContext on the same connection. The directory is built on these
			// definitions.
			definitions = new SlabtributeDefinitionSet(database as GallevanDBDataContext ?? new GallevanDBDataContext(database.Connection));
			directory = new DBSlabDirectory(database, definitions);
		}

		/// <summary>
		/// The definitions found missing go into the database as the properties say: all of them,
		/// none, or those the user checks; those of the shared auto-import list always.
		/// </summary>
		private void ImportMissingSlabtributes()
		{
			List<SlabtributeDef> import = new List<SlabtributeDef>(MissingSlabtributes);
			if (ignoreMissingSlabtributes)
				import.Clear();
			else if (!autoImportMissingSlabtributes && import.Count > 0)
				using (SlabImportForm form = new SlabImportForm(import))
					if (form.ShowDialog(ParentForm) != DialogResult.OK)
						import.Clear();
			// Each missing definition left out gets a "slabtribute not imported" alert.
			foreach (SlabtributeDef missing in MissingSlabtributes.Except(import))
				AddSlabImportAlert(missing);
			// Chosen definitions join the shared list by name without repeats, so later imports
			// take them without a prompt.
			AutoImportSlabtributes.AddRange(import.Where(d => !AutoImportSlabtributes.Any(a => a.Name == d.Name)));
			import.AddRange(AutoImportSlabtributes.Where(d => definitions.GetSlabtributeDef(d.Name) == null && !import.Contains(d)));
			if (import.Count == 0)
				return;
			using (GallevanDB insert = new GallevanDB(database.Connection.ConnectionString))
				insert.InsertUpdateSlabtributeDefinitions(import.Select(SlabtributeDefinitionSet.ConvertToData).ToList());
			// Reloaded so the definitions and directory used while saving include the new ones.
			LoadDefinitions();
		}

		private void AddSlabImportAlert(IImageInfo image)
		{
			// The message depends on whether the slab is a recorded conflict.
			importAlerts.Add(image.Title + (ReplaceConflictingSlabs.Contains(image as Slab) ? ": already in the database" : ": could not be read"));
		}

		private void AddSlabImportAlert(SlabtributeDef slabtributeDef)
		{
			importAlerts.Add(slabtributeDef.Name + ": slabtribute not imported");
		}
	}
}

/*
 * Brings stored slabs to format 2.1. UpgradeSlabsTo21 opens the current database, builds the
 * slabtribute definitions once, and upgrades each slab in turn. UpgradeSlabTo21 restores a slab,
 * renames its old slabtributes, and scales its sizes, angles, undercuts, trace and usable areas by
 * the slab's pixel size when units are to be converted. It then stamps brand and format, drops
 * legacy slabtribute columns and saves. A slab already marked 2.1 is returned untouched, so
 * running the upgrade again changes nothing for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceContracts;
using FENDETOMessageBox;
using GarviZo;
using FENDETOStats;

namespace SlabLib
{
	public class UpgradeSlab
	{
		/// <summary>
		/// The slabtribute that holds the format of a stored slab, and the brand of the slabs
		/// upgraded.
		/// </summary>
		public const string FormatVersion = "SLAB_FORMAT_VERSION", Format21 = "2.1", Brand = "BRAND";

		private static void UpgradeSlabtributeTo21(SlabtributeDefinitionSet slabtributeDefinition, ref DatabaseSlab slab, Ratio mmPerPixel)
		{
			// Values under old names move to the current ones.
			Dictionary<string, object> values = new Dictionary<string, object>();
			// Each value is keyed by its current name. When an old and a new name map to the same
			// key, the one enumerated later wins.
			foreach (KeyValuePair<string, object> pair in slab.SlabtributesDictionary)
				values[SlabtributeDefinitionSet.UpgradeSlabtributeName(pair.Key)] = pair.Value;
			slab.SetSlabtributeList(slabtributeDefinition, values);
			// Only width and length are scaled here. The caller handles angles, undercuts, trace
			// and areas.
			foreach (string name in new[] { slabtributeDefinition.Width.Name, slabtributeDefinition.Length.Name })
				Scale(slab, name, mmPerPixel);
		}

		private static void Scale(DatabaseSlab slab, string name, Ratio mmPerPixel)
		{
			// A slab without the slabtribute is skipped. For example, a width of 1200 at a ratio
			// of 0.5 becomes 600.
			if (slab.FindSlabtribute(name, false) != null)
				slab.SetSlabtributeAsDouble(name, slab.GetSlabtributeAsDouble(name) * (double)mmPerPixel, false, false);
		}

		private static void UpgradeAnglesTo21(DatabaseSlab slab, Ratio mmPerPixel)
		{
			// The names are listed first, because Scale changes the slabtributes being listed.
			foreach (string name in slab.SlabtributeList.Select(x => x.Name).Where(n => n.StartsWith("STD_ANGLE_")).ToList())
				Scale(slab, name, mmPerPixel);
		}

		private static void UpgradeUndercutsTo21(DatabaseSlab slab, Ratio mmPerPixel)
		{
			foreach (string name in slab.SlabtributeList.Select(x => x.Name).Where(n => n.Contains("UNDERCUT")).ToList())
				Scale(slab, name, mmPerPixel);
		}

		/// <summary>
		/// Upgrades one slab not yet at 2.1: its names, and with convertUnits its lengths, outline
		/// and usable areas from pixels to millimetres.
		/// </summary>
		private static bool UpgradeSlabTo21(SlabsmithDBDataContext db, SlabtributeDefinitionSet slabtributeDefinition, Guid slabID, bool convertUnits, int brand)
		{
			DatabaseSlab slab = new DatabaseSlab(db, "SlabView", slabID, slabtributeDefinition, false);
			if (!slab.Restore())
				return false;
			if (slab.GetSlabtributeAsText(FormatVersion) == Format21)
				return true;
			// Without conversion, or without a pixel size, a 1:1 ratio leaves the numbers as they
			// are, while names and format are still upgraded.
			Ratio mmPerPixel = convertUnits && slab.PixelSize != null ? slab.PixelSize : new Ratio(1, 1);
			UpgradeSlabtributeTo21(slabtributeDefinition, ref slab, mmPerPixel);
			UpgradeAnglesTo21(slab, mmPerPixel);
			UpgradeUndercutsTo21(slab, mmPerPixel);
			slab.Trace = Slab.ConvertTraceUnits(slab.Trace, (double)mmPerPixel);
			UsableAreas areas = new UsableAreas();
			areas.AddRange(slab.UsableArea.Select(a => a * mmPerPixel));
			slab.UsableArea = areas;
			slab.SetSlabtributeAsDouble(Brand, brand, false);
			slab.SetSlabtributeAsText(FormatVersion, Format21, false);
			// Every slabtribute column whose name changes under the upgrade rule is removed for
			// this slab.
			foreach (string legacy in db.FENDETOSlabtributes.Columns.Keys.Where(c => SlabtributeDefinitionSet.UpgradeSlabtributeName(c) != c).ToList())
				db.FENDETOSlabtributes.RemoveSlabtribute(slabID.ToString(), legacy);
			return slab.Save(slab.TrimmedBitmap == null, null);
		}

		/// <summary>
		/// Upgrades every slab of the current database; false if one could not be.
		/// </summary>
		public static bool UpgradeSlabsTo21(bool convertUnits, int brand)
		{
			string connection = SlabtributeDefinitionSet.GetCurrentPrintConnectionString();
			using (GallevanDBDataContext db = new GallevanDBDataContext(connection))
			{
				SlabtributeDefinitionSet definitions = new SlabtributeDefinitionSet(db);
				bool upgraded = true;
				// IDs are read into a list first. One failure does not stop the rest; it only
				// makes the result false.
				foreach (Guid id in db.Slabs.Select(s => s.SlabID).ToList())
					upgraded &= UpgradeSlabTo21(db, definitions, id, convertUnits, brand);
				return upgraded;
			}
		}
	}
}

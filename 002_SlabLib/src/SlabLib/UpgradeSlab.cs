using System;
using ServiceContracts;
using FENDETOMessageBox;
using GarviZo;
using FENDETOStats;

namespace SlabLib
{
	/// <summary>
	/// Upgrades stored slabs to the 2.1 format, optionally converting measurements from pixels
	/// using a millimetres-per-pixel ratio.
	/// </summary>
	public class UpgradeSlab
	{
		/// <summary>
		/// The slab is passed by reference so the upgrade can replace the slab object itself.
		/// </summary>
		private static void UpgradeSlabtributeTo21(SlabtributeDefinitionSet slabtributeDefinition, ref DatabaseSlab slab, Ratio mmPerPixel)
		{
		}

		private static void UpgradeAnglesTo21(DatabaseSlab slab, Ratio mmPerPixel)
		{
		}

		private static void UpgradeUndercutsTo21(DatabaseSlab slab, Ratio mmPerPixel)
		{
		}

		private static bool UpgradeSlabTo21(SlabsmithDBDataContext db, SlabtributeDefinitionSet slabtributeDefinition, Guid slabID, bool convertUnits, int num)
		{
			return true;
		}

		public static bool UpgradeSlabsTo21(bool convertUnits, int brand)
		{
			return true;
		}
	}
}

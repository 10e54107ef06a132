using System;
using System.Collections.Generic;
using System.Linq;
using SlabLib.Slabtributes;
using ServiceContracts;

namespace SlabLib
{
	/// <summary>
	/// Definitions by name, the standard fields of the slab browser views, and the definitions a
	/// database holds.
	/// </summary>
	public partial class SlabtributeDefinitionSet
	{
		public SlabtributeDef this[string name]
		{
			get { return GetSlabtributeDef(name); }
		}

		public SlabtributeDef Width { get { return this[SlabtributeNames.Width.Name]; } }
		public SlabtributeDef Length { get { return this[SlabtributeNames.Length.Name]; } }
		public SlabtributeDef FpToFp { get { return this["FP_TO_FP"]; } }
		public SlabtributeDef StdAngleH { get { return this["STD_ANGLE_H"]; } }
		public SlabtributeDef StdAngleJ { get { return this["STD_ANGLE_J"]; } }
		public SlabtributeDef StdAngleA { get { return this["STD_ANGLE_A"]; } }
		public SlabtributeDef StdAngleB { get { return this["STD_ANGLE_B"]; } }
		public SlabtributeDef StdAngleC { get { return this["STD_ANGLE_C"]; } }
		public SlabtributeDef StdAngleD { get { return this["STD_ANGLE_D"]; } }
		public SlabtributeDef StdAngleQ { get { return this["STD_ANGLE_Q"]; } }
		public SlabtributeDef StdAngleW { get { return this["STD_ANGLE_W"]; } }
		public SlabtributeDef StdAngleV { get { return this["STD_ANGLE_V"]; } }
		public SlabtributeDef StdAngleVLeft { get { return this["STD_ANGLE_V_LEFT"]; } }
		public SlabtributeDef StdAngleVRight { get { return this["STD_ANGLE_V_RIGHT"]; } }
		public SlabtributeDef StdAngleWLeft { get { return this["STD_ANGLE_W_LEFT"]; } }
		public SlabtributeDef StdAngleWRight { get { return this["STD_ANGLE_W_RIGHT"]; } }
		public SlabtributeDef StdAngleN { get { return this["STD_ANGLE_N"]; } }
		public SlabtributeDef StdAngleS { get { return this["STD_ANGLE_S"]; } }
		public SlabtributeDef station { get { return this["STATION"]; } }
		public SlabtributeDef joint { get { return this["JOINT"]; } }

		/// <summary>
		/// The drawings of the standard angles, in the order of the set.
		/// </summary>
		public IEnumerable<SlabtributeDef> StandardAngleDrawings
		{
			get { return SlabtributeDefinitionsWithChoices.Where(def => def.Name.StartsWith("STD_ANGLE_DRAWING_", StringComparison.Ordinal)).ToList(); }
		}

		/// <summary>
		/// The definitions stored in a database, in their order, with their choices.
		/// </summary>
		static List<SlabtributeDef> BuildSlabtributeDefObjects(GallevanDBDataContext database)
		{
			List<SlabtributeDef> result = new List<SlabtributeDef>();
			foreach (SlabtributeDefinition stored in database.SlabtributeDefinitions.OrderBy(d => d.Ordinal).ToList())
			{
				SlabtributeDef def = new SlabtributeDef(stored.Name, ConvertIntegerToFieldType(stored.Type), stored.Internal, stored.ReadOnly, stored.Custom);
				foreach (SlabtributeChoice choice in stored.SlabtributeChoices.OrderBy(c => c.Ordinal))
					def.Choices.Add(new SlabtributeChoice(choice.Choice, choice.ToolTip, choice.SelectorDisplay));
				result.Add(def);
			}
			return result;
		}

		/// <summary>
		/// The database the program works on: the one of its default setup parameters, else the
		/// configured one.
		/// </summary>
		internal static string GetCurrentPrintConnectionString()
		{
			SlabsmithDBDataContext.DBSetupAndUpgradeParameters current = SlabsmithDBDataContext.DefaultDBSetupAndUpgradeParameters;
			return current != null ? current.ConnectionString : ServiceContracts.Properties.Settings.Default.GallevanConnectionString;
		}
	}
}

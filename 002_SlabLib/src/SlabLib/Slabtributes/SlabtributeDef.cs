/*
 * Describes one slab attribute and builds its values. The initializer, which is NewData unless
 * replaced, picks the SlabtributeData subclass from FieldType, attaches this definition and
 * applies the default. Create makes a fresh database row for a new definition. SlabtributeNames
 * hands out a new definition for each built-in attribute on every read.
 */
using System;
using System.Collections.Generic;
using ServiceContracts;

namespace SlabLib.Slabtributes
{
	/// <summary>
	/// The definition of a slab attribute: the attribute itself (name, field type, flags and
	/// display settings of Slabtribute), its choices, and how a new value of it is made.
	/// </summary>
	public partial class SlabtributeDef : Slabtribute
	{
		/// <summary>
		/// Starts as NewData; after UpdateIntializer swaps it, Intializer returns the new function.
		/// </summary>
		Func<SlabData, SlabtributeData> intializer;

		public SlabtributeDef(string name, FieldTypes fieldType, bool oimInternal = false, bool readOnly = false, bool custom = false)
			: base(name, oimInternal, readOnly, custom)
		{
			FieldType = fieldType;
			DisplayName = name;
			// Every definition starts with its own empty choice list; the setter is private, so
			// callers change the list's contents, not the list itself.
			Choices = new List<SlabtributeChoice>();
			intializer = NewData;
		}

		public List<SlabtributeChoice> Choices { get; private set; }

		/// <summary>
		/// Set while the definition is a copy of another rather than read from a database.
		/// </summary>
		public bool IsCopy { get; set; }

		public object CodeType { get; set; }

		/// <summary>
		/// Makes a value of this attribute for a slab.
		/// </summary>
		public Func<SlabData, SlabtributeData> Intializer
		{
			get { return intializer; }
		}

		/// <summary>
		/// Replaces the value maker for every later read of Intializer, and a null passed here
		/// makes Intializer return null.
		/// </summary>
		public void UpdateIntializer(Func<SlabData, SlabtributeData> newIntializer)
		{
			intializer = newIntializer;
		}

		/// <summary>
		/// A value of the kind the field type holds, carrying this definition and its default.
		/// </summary>
		SlabtributeData NewData(SlabData slab)
		{
			SlabtributeData data;
			// Choice, Text32, TextBlob and any type not tested here fall through to
			// SlabtributeText, while FieldTypes.L gets SlabtributeL. Example: CUSTOMER_NOTES, a
			// TextBlob, becomes a SlabtributeText.
			if (FieldType == FieldTypes.Numeric)
				data = new SlabtributeNumeric();
			else if (FieldType == FieldTypes.Boolean)
				data = new SlabtributeBoolean();
			else if (FieldType == FieldTypes.Date)
				data = new SlabtributeDate();
			else if (FieldType == FieldTypes.L)
				data = new SlabtributeL();
			else
				data = new SlabtributeText();
			// The definition is attached first, then any default is applied through the value's
			// own SetData. For a date field, a default in neither accepted text form makes SetData
			// throw, and the initializer with it.
			data.SetDefinitionByFieldType(this);
			if (DefaultValue != null)
				data.SetData(DefaultValue);
			return data;
		}

		/// <summary>
		/// A new database row for a definition; its type code is unknown ("0") until set.
		/// </summary>
		public static SlabtributeDefinition Create(string name, bool internalOnly, bool readOnly, bool custom)
		{
			// Each call gets a new Guid, so two calls with the same name give two distinct rows.
			return new SlabtributeDefinition { DefinitionID = Guid.NewGuid(), Name = name, Type = "0", Internal = internalOnly, ReadOnly = readOnly, Custom = custom };
		}
	}

	/// <summary>
	/// The built-in definitions; each call gives a new definition.
	/// </summary>
	public static class SlabtributeNames
	{
		/// <summary>
		/// Each getter builds a new SlabtributeDef, so choices added to one read are not seen by
		/// the next, and two reads are never the same reference.
		/// </summary>
		public static SlabtributeDef TemplatePart { get { return new SlabtributeDef("TEMPLATE_PART", Slabtribute.FieldTypes.Text32); } }
		/// <summary>
		/// Choice fields have no value class of their own: NewData gives them SlabtributeText, and
		/// their choice list starts empty.
		/// </summary>
		public static SlabtributeDef Color { get { return new SlabtributeDef("COLOR", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef CoatThickness { get { return new SlabtributeDef("COAT_THICKNESS", Slabtribute.FieldTypes.Numeric); } }
		public static SlabtributeDef BorderText { get { return new SlabtributeDef("BORDER_TEXT", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef CoatBaking { get { return new SlabtributeDef("COAT_BAKING", Slabtribute.FieldTypes.Boolean); } }
		public static SlabtributeDef InspectionDate { get { return new SlabtributeDef("INSPECTION_DATE", Slabtribute.FieldTypes.Date); } }
		public static SlabtributeDef InspectorName { get { return new SlabtributeDef("INSPECTOR_NAME", Slabtribute.FieldTypes.Text32); } }
		/// <summary>
		/// The definition named Notes is stored as CUSTOMER_NOTES.
		/// </summary>
		public static SlabtributeDef Notes { get { return new SlabtributeDef("CUSTOMER_NOTES", Slabtribute.FieldTypes.TextBlob); } }
		public static SlabtributeDef ProcessingDate { get { return new SlabtributeDef("PROCESSING_DATE", Slabtribute.FieldTypes.Date); } }
		public static SlabtributeDef QualityCode { get { return new SlabtributeDef("QUALITY_CODE", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef SurfaceProfile { get { return new SlabtributeDef("SURFACE_PROFILE", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef SurfaceType { get { return new SlabtributeDef("SURFACE_TYPE", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef MaterialCoating { get { return new SlabtributeDef("MATERIAL_COATING", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef CustomerAlias { get { return new SlabtributeDef("CUSTOMER_ALIAS", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef CustomerOrder { get { return new SlabtributeDef("CUSTOMER_PURCHASE_ORDER", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef CustomerPart { get { return new SlabtributeDef("CUSTOMER_PART", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef CustomerLotNum { get { return new SlabtributeDef("CUSTOMER_LOT_NUM", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef MaterialThickness { get { return new SlabtributeDef("MATERIAL_THICKNESS", Slabtribute.FieldTypes.Numeric); } }
		public static SlabtributeDef MaterialGrade { get { return new SlabtributeDef("MATERIAL_GRADE", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef MaterialType { get { return new SlabtributeDef("MATERIAL_TYPE", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef MaterialFinish { get { return new SlabtributeDef("MATERIAL_FINISH", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef MaterialSheetNum { get { return new SlabtributeDef("MATERIAL_SHEET_NUM", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef MaterialHeatNum { get { return new SlabtributeDef("MATERIAL_HEAT_NUM", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef MaterialMillNum { get { return new SlabtributeDef("MATERIAL_MILL_NUM", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef MaterialFlute { get { return new SlabtributeDef("MATERIAL_FLUTE", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef MaterialVendor { get { return new SlabtributeDef("MATERIAL_VENDOR", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef MaterialLotNum { get { return new SlabtributeDef("MATERIAL_LOT_NUM", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef OperatorInitials { get { return new SlabtributeDef("OPERATOR_INITIALS", Slabtribute.FieldTypes.Text32); } }
		/// <summary>
		/// The third argument sets oimInternal, and only the OIM_ definitions pass true.
		/// </summary>
		public static SlabtributeDef OimName { get { return new SlabtributeDef("OIM_NAME", Slabtribute.FieldTypes.Text32, true); } }
		public static SlabtributeDef OimOperatorID { get { return new SlabtributeDef("OIM_OPERATOR_ID", Slabtribute.FieldTypes.Text32, true); } }
		public static SlabtributeDef OimPassword { get { return new SlabtributeDef("OIM_PASSWORD", Slabtribute.FieldTypes.Text32, true); } }
		public static SlabtributeDef OimStation { get { return new SlabtributeDef("OIM_STATION", Slabtribute.FieldTypes.Text32, true); } }
		public static SlabtributeDef OimIPAddress { get { return new SlabtributeDef("OIM_IP_ADDRESS", Slabtribute.FieldTypes.Text32, true); } }
		public static SlabtributeDef OimMacAddress { get { return new SlabtributeDef("OIM_MAC_ADDRESS", Slabtribute.FieldTypes.Text32, true); } }
		public static SlabtributeDef OimTimestamp { get { return new SlabtributeDef("OIM_TIMESTAMP", Slabtribute.FieldTypes.Date, true); } }
		/// <summary>
		/// The fourth argument is readOnly, so PRINT_ID is read-only but neither internal nor
		/// custom.
		/// </summary>
		public static SlabtributeDef PrintID { get { return new SlabtributeDef("PRINT_ID", Slabtribute.FieldTypes.Text32, false, true); } }
		/// <summary>
		/// Length and Width are stored as PRODUCT_LENGTH and PRODUCT_WIDTH, numeric fields whose
		/// values NewData makes as SlabtributeNumeric.
		/// </summary>
		public static SlabtributeDef Length { get { return new SlabtributeDef("PRODUCT_LENGTH", Slabtribute.FieldTypes.Numeric); } }
		public static SlabtributeDef Width { get { return new SlabtributeDef("PRODUCT_WIDTH", Slabtribute.FieldTypes.Numeric); } }
		public static SlabtributeDef LaserName { get { return new SlabtributeDef("LASER_NAME", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef LaserManufacturer { get { return new SlabtributeDef("LASER_MANUFACTURER", Slabtribute.FieldTypes.Text32); } }
		public static SlabtributeDef LaserGasLevel { get { return new SlabtributeDef("LASER_GAS_LEVEL", Slabtribute.FieldTypes.Numeric); } }
		public static SlabtributeDef LaserVelocity { get { return new SlabtributeDef("LASER_VELOCITY", Slabtribute.FieldTypes.Numeric); } }
		public static SlabtributeDef LaserVelocityUnits { get { return new SlabtributeDef("LASER_VELOCITY_UNITS", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef LaserAirASD { get { return new SlabtributeDef("LASER_AIR_ASD", Slabtribute.FieldTypes.Numeric); } }
		public static SlabtributeDef LaserAssistGas { get { return new SlabtributeDef("LASER_ASSIST_GAS", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef MarkingInnerFinish { get { return new SlabtributeDef("MARKING_INNER_FINISH", Slabtribute.FieldTypes.Choice); } }
		public static SlabtributeDef MarkingOuterFinish { get { return new SlabtributeDef("MARKING_OUTER_FINISH", Slabtribute.FieldTypes.Choice); } }
	}
}

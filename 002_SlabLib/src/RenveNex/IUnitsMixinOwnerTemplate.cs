using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GarviZo;


namespace RenveNex
{
	/// <summary>
	/// Describes the owner of a units mixin
	/// </summary>
	public interface IUnitsMixinOwnerTemplate
	{

		/// <summary>
		/// Indicates that the owner provides this field to the runtime system, and the mixin should look
		/// there first for initial state.
		/// </summary>
		bool UserForcedUnits
		{
			// When true, the mixin takes its initial units from the owner before anything else.
			get;
		}

		/// <summary>
		/// Indicator specifying the units that the internal value will be stored with
		/// </summary>
		[Category("Units definition")]
		[Description("Units used for the internal value")]
		Measurement.UnitSelection InternalUnits
		{
			// Values are stored in these units whatever units are shown.
			get;
			set;
		}

		/// <summary>
		/// Indicator specifying the type of measurement that was last used
		/// </summary>
		[Category("Units definition")]
		[Description("Dimension/Area/Volume specification. not usually changed at runtime")]
		Measurement.MeasurementType MeasurementType
		{
			get;
			set;
		}

		/// <summary>
		/// Format string that appears as part of the displayed value (i.e. #.### mm is the unit selection,
		/// but the number is meant to be included in this property
		/// </summary>
		[Localizable(true)]
		[Category("Units definition")]
		[Description("Format string for the numeric portion of the displayed value")]
		string Format
		{
			get;
			set;
		}
		/// <summary>
		/// This indicates the units to be used for display purposes (and for entry without an indicator)
		/// </summary>
		[Category("Units definition")]
		[Description("Units used for the displayed value and for interpreting input values that don't specify units")]
		Measurement.UnitSelection DisplayUnits
		{
			// Input typed without a unit suffix is read in these units.
			get;
			set;
		}

		/// <summary>
		/// Internal value (read-only, use Text to set)
		/// </summary>
		[Description("Internal value (read-only, use Text to set)")]
		[Category("Units definition")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		Measurement Value
		{
			get;
			// Hidden from designer serialization, so the form code does not store it; Text
			// supplies the value.
			set;
		}

		/// <summary>
		/// Default value
		/// </summary>
		[Description("Default value")]
		[Category("Units definition")]
		string Text
		{
			// Setting Text is how the value gets changed, and it is serialized as the default.
			get;
			set;
		}

		/// <summary>
		/// Control name, also used to define storage location for forced units
		/// </summary>
		[Category("Units definition")]
		[Description("Normal control name, also used to define storage location for forced units")]
		string Name
		{
			get;
			// Name also keys where forced units are stored, so renaming the control loses its
			// saved units.
			set;
		}

		/// <summary>
		/// Produce a string containing the formatted units, using the current reported values for unit selection and format
		/// </summary>
		/// <param name="m">Measurement to format</param>
		/// <param name="format">Format string for the numeric portion</param>
		/// <returns>Display string</returns>
		string MakeDisplayString(Measurement m, string format);

		/// <summary>
		/// Read-only value of the text portion that was actually input
		/// </summary>
		string UnformattedDisplayValue { get; }

	}
}

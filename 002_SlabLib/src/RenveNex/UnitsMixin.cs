using System;
using System.Globalization;
using System.Text.RegularExpressions;
using GarviZo;
using UnitSelection = GarviZo.Measurement.UnitSelection;
using MeasurementType = GarviZo.Measurement.MeasurementType;

namespace RenveNex
{
	public delegate void ValueChangedHandler(object sender, EventArgs e);

	/// <summary>
	/// The units state and behaviour that TextBoxUnits and ComboBoxUnits share: the measurement,
	/// its internal and display units, parsing of typed text and the display string.
	/// </summary>
	public class UnitsMixin
	{
		readonly IUnitsMixinOwnerTemplate owner;
		UnitSelection internalUnits = UnitSelection.FeetDecimal;
		UnitSelection displayUnits = UnitSelection.EnglishArchitectural;
		MeasurementType measurementType = MeasurementType.Length;
		string format = "0.###";
		Measurement value;
		string unformatted = "";

		public event ValueChangedHandler ValueChanged;

		public UnitsMixin(IUnitsMixinOwnerTemplate owner)
		{
			this.owner = owner;
			value = new Measurement(internalUnits, measurementType);
		}

		public UnitSelection InternalUnits { get { return internalUnits; } set { internalUnits = value; } }

		public MeasurementType MeasurementType { get { return measurementType; } set { measurementType = value; ShowValue(); } }

		public string Format { get { return format; } set { format = value; ShowValue(); } }

		public UnitSelection DisplayUnits { get { return displayUnits; } set { displayUnits = value; ShowValue(); } }

		public string Name { get; set; }

		/// <summary>
		/// The measurement; setting it shows it in the owner and raises ValueChanged.
		/// </summary>
		public Measurement Value
		{
			get { return value; }
			set { SetValue(value, true); }
		}

		public string UnformattedDisplayValue { get { return unformatted; } }

		void SetValue(Measurement m, bool show)
		{
			value = m ?? new Measurement(internalUnits, measurementType);
			if (show)
				ShowValue();
			if (ValueChanged != null && !EventSuspender.IsSuspended(owner))
				ValueChanged(this, EventArgs.Empty);
		}

		void ShowValue()
		{
			using (new ChangeEventSuspender(owner))
				RawText = MakeDisplayString(value, format);
		}

		string RawText
		{
			get { return owner is TextBoxUnits t ? t.RawText : ((ComboBoxUnits)owner).RawText; }
			set
			{
				if (owner is TextBoxUnits t) t.RawText = value;
				else if (owner is ComboBoxUnits c) c.RawText = value;
			}
		}

		/// <summary>
		/// The typed text, parsed as the owner's Text setter does; the text itself is left as typed.
		/// </summary>
		public void TextBox_TextChanged(object sender, EventArgs e)
		{
			if (EventSuspender.IsSuspended(owner))
				return;
			unformatted = RawText ?? "";
			SetValue(ParseMeasurement(unformatted), false);
		}

		/// <summary>
		/// The measurement a text gives, EnglishArchitectural kept in decimal feet; an empty
		/// measurement in the internal units when the text does not parse.
		/// </summary>
		public Measurement ParseMeasurement(string text)
		{
			return Parse(text, displayUnits, internalUnits, measurementType);
		}

		public static Measurement Parse(string text, UnitSelection display, UnitSelection intern, MeasurementType type)
		{
			double d;
			if (!TryParse(text, display, intern, type, out d))
				return new Measurement(intern, type);
			return intern == UnitSelection.EnglishArchitectural
				? new Measurement(d / 12.0, UnitSelection.FeetDecimal, type)
				: new Measurement(d, intern, type);
		}

		public string MakeDisplayString(Measurement m, string format)
		{
			return Display(m, displayUnits, format);
		}

		public bool TryParseMeasurementStringBase(string text, out double d)
		{
			return TryParse(text, displayUnits, internalUnits, measurementType, out d);
		}

		/// <summary>
		/// Applies the display units saved for this name in the unit settings, if any.
		/// </summary>
		public void forceDisplayUnits(string name, MeasurementType type)
		{
			UnitSelection saved;
			if (name != null && TryGetForcedUnits(name + "." + type, out saved))
				DisplayUnits = saved;
		}

		/// <summary>
		/// Shows the value in the display units again and keeps those units for this name in the
		/// unit settings.
		/// </summary>
		public void releaseUnitsForce(string name)
		{
			ShowValue();
			if (name == null)
				return;
			string key = name + "." + measurementType;
			var settings = TelbeRo.Properties.Settings.Default;
			string kept = "";
			foreach (string entry in (settings.ForcedUnits ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				if (!entry.StartsWith(key + "=", StringComparison.Ordinal))
					kept += entry + ";";
			settings.ForcedUnits = kept + key + "=" + displayUnits + ";";
		}

		static bool TryGetForcedUnits(string key, out UnitSelection units)
		{
			units = default(UnitSelection);
			foreach (string entry in (TelbeRo.Properties.Settings.Default.ForcedUnits ?? "").Split(';'))
				if (entry.StartsWith(key + "=", StringComparison.Ordinal))
					return Enum.TryParse(entry.Substring(key.Length + 1), out units);
			return false;
		}

		/// <summary>
		/// Millimetres in one unit of a length; an EnglishArchitectural value counts in feet.
		/// </summary>
		static double MillimetersPer(UnitSelection units)
		{
			switch (units)
			{
				case UnitSelection.InchesDecimal: return 25.4;
				case UnitSelection.Millimeters: return 1;
				case UnitSelection.Meters: return 1000;
				default: return 304.8;
			}
		}

		static double Factor(UnitSelection units, MeasurementType type)
		{
			double f = MillimetersPer(units);
			return type == MeasurementType.Area ? f * f : f;
		}

		/// <summary>
		/// The measurement's number expressed in other units.
		/// </summary>
		public static double Convert(Measurement m, UnitSelection units)
		{
			return m.Value * Factor(m.Units, m.Type) / Factor(units, m.Type);
		}

		static readonly string[] LengthSuffixes = { "", "ft", "in", "mm", "m" };
		static readonly string[] AreaSuffixes = { "sq ft", "sq ft", "sq in", "mm²", "m²" };

		/// <summary>
		/// The measurement in the display units with the unit name, e.g. 2' 6" or 762 mm; never null.
		/// </summary>
		public static string Display(Measurement m, UnitSelection units, string format)
		{
			if (m == null)
				return "";
			format = string.IsNullOrEmpty(format) ? "0.###" : format;
			double v = Convert(m, units);
			if (units == UnitSelection.EnglishArchitectural && m.Type == MeasurementType.Length)
			{
				double inches = System.Math.Abs(v) * 12;
				int feet = (int)System.Math.Floor(System.Math.Round(inches, 3) / 12);
				string sign = v < 0 ? "-" : "";
				return sign + feet + "' " + (inches - feet * 12).ToString(format, CultureInfo.InvariantCulture) + "\"";
			}
			string[] suffixes = m.Type == MeasurementType.Area ? AreaSuffixes : LengthSuffixes;
			return v.ToString(format, CultureInfo.InvariantCulture) + " " + suffixes[(int)units];
		}

		static readonly Regex FeetInches = new Regex("^(-?)(?:(\\d+(?:\\.\\d*)?)\\s*(?:'|ft|feet))?\\s*(?:(\\d+(?:\\.\\d*)?)\\s*(?:\"|in|inch|inches)?)?$", RegexOptions.IgnoreCase);
		static readonly Regex NumberUnit = new Regex("^(-?\\d*\\.?\\d+)\\s*(mm|m|sq ft|sq in|mm²|m²|ft²|in²)?$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Parses a number with optional units (feet and inches as 2' 6", or in, ft, mm, m); a number
		/// without units is in the display units, inches for EnglishArchitectural. The result is in
		/// the internal units, inches when those are EnglishArchitectural.
		/// </summary>
		public static bool TryParse(string text, UnitSelection display, UnitSelection intern, MeasurementType type, out double d)
		{
			d = 0;
			text = (text ?? "").Trim();
			if (text.Length == 0)
				return false;
			double mm;
			Match n = NumberUnit.Match(text);
			Match f = FeetInches.Match(text);
			if (n.Success)
			{
				double number = double.Parse(n.Groups[1].Value, CultureInfo.InvariantCulture);
				UnitSelection units = display;
				string unit = n.Groups[2].Value.ToLowerInvariant();
				if (unit.StartsWith("mm")) units = UnitSelection.Millimeters;
				else if (unit.StartsWith("m")) units = UnitSelection.Meters;
				else if (unit.Contains("ft")) units = UnitSelection.FeetDecimal;
				else if (unit.Contains("in")) units = UnitSelection.InchesDecimal;
				else if (units == UnitSelection.EnglishArchitectural) units = UnitSelection.InchesDecimal;
				mm = number * Factor(units, type);
			}
			else if (f.Success && (f.Groups[2].Success || f.Groups[3].Success) && type == MeasurementType.Length)
			{
				double feet = f.Groups[2].Success ? double.Parse(f.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
				double inches = f.Groups[3].Success ? double.Parse(f.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
				mm = (feet * 12 + inches) * 25.4 * (f.Groups[1].Value == "-" ? -1 : 1);
			}
			else
				return false;
			d = mm / Factor(intern == UnitSelection.EnglishArchitectural ? UnitSelection.InchesDecimal : intern, type);
			return true;
		}
	}
}

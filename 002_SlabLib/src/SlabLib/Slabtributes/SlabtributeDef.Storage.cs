using System;

namespace SlabLib.Slabtributes
{
	/// <summary>
	/// A definition as a stored slab uses it: its column name, the value it carries to the store,
	/// its flags and the type its values are stored as.
	/// </summary>
	public partial class SlabtributeDef
	{
		[Flags]
		public enum SlabtributeDefFlags { None = 0, Immutable = 1 }

		[Flags]
		public enum CSRequirements { None = 0, Custom = 1 }

		/// <summary>
		/// The type a value of the definition is stored as.
		/// </summary>
		public class CastType
		{
			public Type baseType;
		}

		public string Key
		{
			get { return Name; }
		}

		/// <summary>
		/// The value being stored for a slab.
		/// </summary>
		public object Value { get; set; }

		/// <summary>
		/// True when a slab may hold a value of it.
		/// </summary>
		public bool Callable
		{
			get { return !string.IsNullOrEmpty(Name); }
		}

		public SlabtributeDefFlags Flags
		{
			get { return ReadOnly ? SlabtributeDefFlags.Immutable : SlabtributeDefFlags.None; }
		}

		public CSRequirements Requirements
		{
			get { return Custom ? CSRequirements.Custom : CSRequirements.None; }
		}

		public CastType CastAsType
		{
			get
			{
				Type type = FieldType == FieldTypes.Numeric ? typeof(double) : FieldType == FieldTypes.Boolean ? typeof(bool) : FieldType == FieldTypes.Date ? typeof(DateTime) : typeof(string);
				return new CastType { baseType = type };
			}
		}
	}

	/// <summary>
	/// Names of the slabtributes a stored slab keeps beside its definitions.
	/// </summary>
	public static class Defaults
	{
		/// <summary>
		/// The slab's number in its database.
		/// </summary>
		public const string LocalID = "LOCAL_ID";

		public static class Defs
		{
			public const string SlabtributeViewUid = Slab.SlabtributeViewUid;
		}
	}
}

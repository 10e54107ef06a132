namespace SlabLib {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using SlabLib.Slabtributes;

	/// <summary>
	/// What a slab store needs of a slab: the slabtributes it keeps for the store, the slab's
	/// identities, its values by name and the slabtributes changed since they were last stored.
	/// </summary>
	public abstract partial class Slab {

		/// <summary>
		/// The slabtributes a store keeps for itself.
		/// </summary>
		public const string SlabtributeUid = "SLAB_UID", SlabtributeMasterViewUid = "MASTER_VIEW_UID", SlabtributeViewUid = "VIEW_UID",
			SlabtributeStoragePath = "STORAGE_PATH", SlabtributeResThumbChecksum = ImgPreviewTable, SlabtributeResCalibrationChecksum = "CAL_MAP_CHECKSUM",
			CalSourceScalar = "CAL_SOURCE_SCALAR", CalSourceScalarText = "CAL_SOURCE_SCALAR_TEXT", ResFileModified = "RES_FILE_MODIFIED", ResLastAccessed = "RES_LAST_ACCESSED",
			ImgAuxMarkupTable = "IMG_AUX_MARKUP_CHECKSUM", CalMapTable = SlabtributeResCalibrationChecksum, TraceModTable = "TRACE_MOD_CHECKSUM";

		/// <summary>
		/// Slabtributes that the store writes itself; the authentication leaves them out.
		/// </summary>
		protected static readonly HashSet<string> StorageSlabtributes = new HashSet<string> { AuthenticDigitalSlabName, SlabtributeUid, SlabtributeMasterViewUid,
			SlabtributeViewUid, SlabtributeStoragePath, CalSourceScalar, CalSourceScalarText, ResFileModified, ResLastAccessed, Defaults.LocalID,
			ImgAuxMarkupTable, CalMapTable, TraceModTable };

		/// <summary>
		/// Names of the slabtributes set since the slab was last stored.
		/// </summary>
		protected readonly HashSet<string> changedSlabtributes = new HashSet<string>();

		protected Slab(List<SlabtributeDef> definitions) : this() {
			slabtributeList = definitions.Select(SlabtributeDefinitionSet.ConvertToData).ToList();
		}

		protected Slab(SlabtributeDefinitionSet definitions) : this() {
			slabtributeList = definitions.BuildSlabtributeList();
		}

		protected Slab(Dictionary<string, object> values) : this() {
			slabtributes = values;
		}

		public bool Save(PelleVio.IProgressHandler iProgressHandler) {
			return Save(false, iProgressHandler);
		}

		public Guid Uid {
			get {
				return UniqueID;
			}
		}

		/// <summary>
		/// The slab's number in its store; 0 until the store gives it one.
		/// </summary>
		public int ID {
			get {
				return (int)GetSlabtributeAsDouble(Defaults.LocalID);
			}
		}

		public Dictionary<string, object> GetSlabtributes() {
			return SlabtributesDictionary;
		}

		public Dictionary<string, object> GetSlabtributeWriteOnlyClone() {
			return SlabtributesDictionary;
		}

		/// <summary>
		/// The slab's values by name. Setting it sets each value given.
		/// </summary>
		protected SlabtributeValues slabtributes {
			get {
				return new SlabtributeValues(this);
			}
			set {
				foreach (KeyValuePair<string, object> pair in value.Detached)
					SetSlabtribute(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Values by name, of a slab or on their own.
		/// </summary>
		public class SlabtributeValues {
			private readonly Slab slab;

			internal readonly Dictionary<string, object> Detached;

			internal SlabtributeValues(Slab slab) {
				this.slab = slab;
			}

			private SlabtributeValues(Dictionary<string, object> values) {
				Detached = values;
			}

			public object this[string name] {
				get {
					if (slab == null)
						return Detached[name];
					SlabtributeData slabtribute = slab.FindSlabtribute(name, false);
					return slabtribute == null ? null : slabtribute.GetData();
				}
				set {
					if (slab == null)
						Detached[name] = value;
					else
						slab.SetSlabtribute(name, value);
				}
			}

			public static implicit operator SlabtributeValues(Dictionary<string, object> values) {
				return new SlabtributeValues(values);
			}
		}

		/// <summary>
		/// Sets a slabtribute to a value of any type, adding it as text when it is missing; a
		/// missing value (null or a database null) is left out.
		/// </summary>
		protected void SetSlabtribute(string name, object value) {
			if (value == null || value is DBNull)
				return;
			SlabtributeData slabtribute = FindSlabtribute(name, false);
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (slabtribute != null && slabtribute.DataAsText() == text)
				return;
			SetSlabtribute(name, value, true, () => new SlabtributeText(name, text, false, true));
		}

		protected bool GetSlabtribute(string name, out string value) {
			value = GetSlabtributeAsText(name);
			return value != null;
		}

		protected T GetSlabtribute<T>(string name) {
			T value;
			GetSlabtribute(name, out value);
			return value;
		}

		protected bool GetSlabtribute<T>(string name, out T value) {
			value = default(T);
			string text = GetSlabtributeAsText(name);
			try {
				value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// The value of a slabtribute, and whether the slab has it.
		/// </summary>
		protected void GetSlabtribute(string name, out object value, out bool typeEquals) {
			SlabtributeData slabtribute = FindSlabtribute(name, false);
			value = slabtribute == null ? null : slabtribute.GetData();
			typeEquals = slabtribute != null;
		}

		/// <summary>
		/// Sets the slabtributes to the definitions' defaults and then to the given values.
		/// </summary>
		public void SetSlabtributeList(List<SlabtributeDef> definitions, List<SlabtributeData> values) {
			foreach (SlabtributeDef definition in definitions)
				if (FindSlabtribute(definition.Name, false) == null)
					slabtributeList.Add(SlabtributeDefinitionSet.ConvertToData(definition));
			if (values != null)
				foreach (SlabtributeData value in values)
					SetSlabtribute(value.Name, value.DataAsText());
		}

		/// <summary>
		/// The stored checksum of an image.
		/// </summary>
		protected ulong GetChecksumSlabtribute(string name) {
			ulong value;
			return ulong.TryParse(GetSlabtributeAsText(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}
	}
}

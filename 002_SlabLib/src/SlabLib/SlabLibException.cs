using System;

namespace SlabLib
{
	/// <summary>
	/// A slab operation that may not or cannot be done, with what it concerned.
	/// </summary>
	public class SlabLibException : Exception
	{
		public enum SlabException { InsufficientPermission, NotImplemented }

		public SlabLibException(SlabException code, string detail)
			: base(code + (detail == null ? "" : ": " + detail))
		{
			Code = code;
		}

		public SlabException Code { get; private set; }
	}

	/// <summary>
	/// What happened when a stored slab was opened.
	/// </summary>
	[Flags]
	public enum AcknowledgementStatus { None = 0, Created = 1, SlabtributesReadError = 2 }

	/// <summary>
	/// Whether a slab's data is in its store yet.
	/// </summary>
	public enum SlabStorageState { None, ExistsInContainer }
}

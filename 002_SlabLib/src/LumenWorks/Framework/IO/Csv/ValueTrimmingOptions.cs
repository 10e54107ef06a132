using System;

namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>
	/// How values should be left trimmed
	/// </summary>
	[Flags]
	public enum ValueTrimmingOptions :int
	{
		/// <summary>
		/// Don't trim 
		/// </summary>
		None = 0x0000,

		/// <summary>
		/// Trim unquoted values
		/// </summary>
		UnquotedOnly = 0x0001,

		/// <summary>
		/// Trim quoted values
		/// </summary>
		QuotedOnly = 0x0002,

		/// <summary>
		/// Trim all values
		/// </summary>
		All = UnquotedOnly | QuotedOnly
	}
}

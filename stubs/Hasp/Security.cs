// Stand-in for the HASP hardware licence key (a device that is not rebuilt here): a machine on
// which no key is ever plugged in. Nothing can make a key appear, so every licence check refuses.
namespace ElveMex
{
	/// <summary>
	/// The hardware licence key. No key is ever present on this stand-in.
	/// </summary>
	public sealed class Security
	{
		/// <summary>
		/// Whether a key answers; never.
		/// </summary>
		public bool KeyPresent
		{
			get { return false; }
		}

		/// <summary>
		/// The hardware id of the key plugged in; none.
		/// </summary>
		public string HardwareID
		{
			get { return null; }
		}
	}
}

// Stand-in for the Xceed libraries' licensers: the key is only held, nothing is checked.
namespace Xceed.Zip
{
	public static class Licenser
	{
		public static string LicenseKey { get; set; }
	}
}

namespace Xceed.FileSystem
{
	public static class Licenser
	{
		public static string LicenseKey { get; set; }
	}
}

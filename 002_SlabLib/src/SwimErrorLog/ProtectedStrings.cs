// The hidden-string table and runtime guard of code that hides its own strings. The table's
// contents are not part of these sources and nothing here decodes them: the table holds no
// entry, so Get gives null for every id.
namespace ProtectedStrings
{
	public static class StringTable
	{
		static bool initialized;

		/// <summary>
		/// Sets the table up; IsAvailable answers for a table that is set up.
		/// </summary>
		public static void Initialize()
		{
			initialized = true;
		}

		public static bool IsAvailable(int id)
		{
			return initialized;
		}

		public static string Get(int id)
		{
			return null;
		}
	}
}

namespace RuntimeSupport
{
	public static class RuntimeGuard
	{
		public static void Initialize()
		{
		}
	}
}

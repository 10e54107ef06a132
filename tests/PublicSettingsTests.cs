/*
 * Checks PublicSettings, the library's static program settings, both across processes and within
 * one. The first test runs two csharp script processes against the same XDG_CONFIG_HOME folder:
 * one changes the settings and saves them, and the next prints what it loads. That round trip goes
 * through the saved settings file rather than memory. The second test changes the static settings
 * in this process directly and checks how the current connection is ordered and how the pick
 * tolerance is kept in range.
 */
using System.Collections.Generic;
using System.IO;
using SlabLib;
using Xunit;
using ConnectionParameters = ServiceContracts.SlabsmithDBDataContext.ConnectionParameters;

namespace Tests
{
	/// <summary>
	/// The program settings: connections and pick tolerance, saved by one process and read by the
	/// next (each a csharp script process on the built library, settings under XDG_CONFIG_HOME).
	/// </summary>
	public class PublicSettingsTests
	{
		static string Script(string config, string code)
		{
			// The library and the Xceed zip assembly are referenced at their built locations so
			// the script uses the same assemblies as this process, along with System.Data and
			// System.Data.Linq.
			var run = ProgramRunner.Run(new Dictionary<string, string> { ["XDG_CONFIG_HOME"] = config }, "", "csharp",
				"-r:" + typeof(PublicSettings).Assembly.Location, "-r:" + typeof(Xceed.Zip.Licenser).Assembly.Location, "-r:System.Data", "-r:System.Data.Linq", "-e", code);
			// A failing script fails the test with everything it printed as the message. The
			// returned text is trimmed of the trailing newline.
			Assert.True(run.ExitCode == 0, run.Output);
			return run.Output.Trim();
		}

		[Fact]
		public void Settings_SavedByOneProcess_AreReadByTheNext()
		{
			string config = ProgramRunner.NewFolder();
			Script(config, "var p = SlabLib.PublicSettings.SavedConnections; p.Add(new ServiceContracts.SlabsmithDBDataContext.ConnectionParameters { dbServer = \"old\", dbName = \"A\" });"
				+ "SlabLib.PublicSettings.CurrentConnection = new ServiceContracts.SlabsmithDBDataContext.ConnectionParameters { dbServer = \"127.0.0.1,1433\", dbName = \"Slabs\" };"
				+ "SlabLib.PublicSettings.SetLogin(\"ann\", \"pw\"); SlabLib.PublicSettings.PickToleranceMultiplier = 900; SlabLib.PublicSettings.Save();");
			Assert.True(File.Exists(Path.Combine(config, "SlabSmith", "PublicSettings.xml")));
			string read = Script(config, "var s = SlabLib.PublicSettings.SavedConnections; print(s.Count + \" \" + (s[0] == SlabLib.PublicSettings.CurrentConnection) + \" \" + s[0].Connection.ConnectionString + \" \" + s[1].dbServer"
				+ " + \" \" + SlabLib.PublicSettings.PickToleranceMultiplier + \" \" + SlabLib.PublicSettings.CurrentPickTolerance + \" \" + Xceed.Zip.Licenser.LicenseKey.Length + \" \" + Xceed.FileSystem.Licenser.LicenseKey.Length);");
			// Read back are two connections with the current one first and the login inside its
			// connection string, then the older one. The multiplier saved as 900 reads 800, and
			// the tolerance is 800 × 96 / 72 / 100 ≈ 10.6667. The last two numbers are the lengths
			// of the two Xceed license keys.
			Assert.Equal("2 True Data Source=127.0.0.1,1433;Initial Catalog=Slabs;User ID=ann;Password=pw old 800 10.6666666666667 21 28", read);
		}

		[Fact]
		public void Settings_KeepTheCurrentConnectionFirst_AndThePickToleranceWithin1To800()
		{
			ConnectionParameters a = new ConnectionParameters { dbName = "A" }, b = new ConnectionParameters { dbName = "B" };
			PublicSettings.SavedConnections = new List<ConnectionParameters> { a, b };
			// With no current connection, SetLogin has nothing to change and returns false.
			Assert.Null(PublicSettings.CurrentConnection);
			Assert.False(PublicSettings.SetLogin("ann", "pw"));
			PublicSettings.CurrentConnection = b;
			// Making b current moves it to the front of the saved list.
			Assert.Equal(new[] { b, a }, PublicSettings.SavedConnections);
			// SetSingleConnection leaves a alone in the list and makes it current.
			PublicSettings.SetSingleConnection(a);
			Assert.Equal(new[] { a }, PublicSettings.SavedConnections);
			Assert.Same(a, PublicSettings.CurrentConnection);

			// 0 is raised to the lower limit 1. The tolerance is multiplier × 96 / 72 / 100, so 1
			// gives about 0.0133 and 100 gives 96 / 72 ≈ 1.3333.
			PublicSettings.PickToleranceMultiplier = 0;
			Assert.Equal(1, PublicSettings.PickToleranceMultiplier);
			Assert.Equal(96.0 / 72 / 100, PublicSettings.CurrentPickTolerance, 9);
			PublicSettings.PickToleranceMultiplier = 100;
			Assert.Equal(96.0 / 72, PublicSettings.CurrentPickTolerance, 9);
		}
	}
}

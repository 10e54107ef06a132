/*
 * Runs PrivilegeUtility.exe under mono as a child process and checks its three numbered modes from
 * the outside: mode 1 writes registry values, mode 0 records firewall rules for a running SQL
 * Server instance, and mode 2 creates a network share. Each test goes through Run, which points
 * ADVAPI32_REGISTRY and STUBS_STATE at two temporary folders. It then reads back what the program
 * left there, either registry keys through RegistryHelper or the text files that the tools on the
 * stubs/bin PATH write under STUBS_STATE. xUnit makes a new instance for every test, so those
 * folders are fresh for each one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PelleVio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PrivilegeUtility run as the README starts it, against the registry, CMD.exe and net.exe stand-ins.
    /// </summary>
    public class PrivilegeUtilityTests
    {
        /// <summary>
        /// The built program, in the Debug net48 output folder under the repository root.
        /// </summary>
        static readonly string Exe = Path.Combine(ProgramRunner.RepoRoot, "006_PelleVio", "bin", "Debug", "net48", "PrivilegeUtility.exe");
        /// <summary>
        /// Per-test folders: registry is where the program keeps its registry keys, and state is
        /// where the tools it calls record what they were asked to do.
        /// </summary>
        readonly string registry = ProgramRunner.NewFolder();
        readonly string state = ProgramRunner.NewFolder();

        (int ExitCode, string Output) Run(string stdin, params string[] args)
        {
            // Both variables are set for the child only. The exe path goes first because mono is
            // the file started and the program is its first argument.
            var env = new Dictionary<string, string> { ["ADVAPI32_REGISTRY"] = registry, ["STUBS_STATE"] = state };
            var all = new List<string> { Exe };
            all.AddRange(args);
            return ProgramRunner.Run(env, stdin, "mono", all.ToArray());
        }

        [Fact]
        public void Mode1WritesValuesUnderSoftwareAndSwitchesSubkey()
        {
            // The pairs split at the first equals sign only, so B gets x=y. Sub2 has no equals
            // sign, so the pairs after it go to Software\Sub2, while the earlier ones stay under
            // Software\Vendor\App. One empty line of input is supplied.
            var (code, output) = Run("\n", "1", "Vendor\\App", "A=1", "B=x=y", "Sub2", "C=3");

            Assert.Equal(0, code);
            Assert.DoesNotContain("Error", output);
            // RegistryHelper runs in this test process, so it is pointed at the same folder
            // through this process's own environment before reading.
            Environment.SetEnvironmentVariable("ADVAPI32_REGISTRY", registry);
            Assert.Equal("1", RegistryHelper.GetLocalMachineKeyValue("Software\\Vendor\\App", "A"));
            Assert.Equal("x=y", RegistryHelper.GetLocalMachineKeyValue("Software\\Vendor\\App", "B"));
            Assert.Equal(new Dictionary<string, string> { ["C"] = "3" }, RegistryHelper.GetLocalMachineKeyValues("Software\\Sub2"));
            // A key that was never written reads as an empty set of values rather than an error.
            Assert.Empty(RegistryHelper.GetLocalMachineKeyValues("Software\\Missing"));
        }

        [Fact]
        public void TooFewArgumentsAreInvalid()
        {
            // Each of these is rejected: mode 1 with a key and no pairs, mode 0 with no instance
            // name, and mode 2 with two of its three arguments.
            Assert.Contains("Invalid command", Run("\n", "1", "Vendor\\App").Output);
            Assert.Contains("Invalid command", Run("\n", "0").Output);
            Assert.Contains("Invalid command", Run("\n", "2", "/srv", "Name").Output);
        }

        [Fact]
        public void NoModeOrNonNumericModeDoesNothing()
        {
            // Without a mode, or with one that is not a number, the program exits 0, prints
            // nothing and creates no HKEY_LOCAL_MACHINE folder under the registry folder.
            Assert.Equal((0, ""), Run("", new string[0]));
            Assert.Equal((0, ""), Run("", "x", "Vendor", "A=1"));
            Assert.False(Directory.Exists(Path.Combine(registry, "HKEY_LOCAL_MACHINE")));
        }

        [Fact]
        public void Mode0RecordsInboundAndOutboundRulesForTheInstance()
        {
            // A folder name ending in a backslash, made outside this process since MONO_IOMAP
            // would turn the backslash into a separator.
            string server = ProgramRunner.NewFolder() + "/MSSQL15.SQLEXPRESS\\/sqlservr";
            // install -D creates the missing folders and copies /bin/sleep there under the
            // sqlservr name, giving the program a process with that path to find.
            ProgramRunner.Run(new Dictionary<string, string>(), "", "install", "-D", "/bin/sleep", server);
            // The shell execs that copy with the path itself as $0 and 60 as its argument. The
            // process's command line then starts with server, and it sleeps 60 seconds unless
            // killed.
            using (var sqlservr = Process.Start(new ProcessStartInfo("sh", "-c 'exec \"$0\" 60' '" + server + "'") { UseShellExecute = false }))
            {
                try
                {
                    // Waits at most 100 × 100 ms, about 10 seconds, for /proc to show that the
                    // exec has happened; before it, the command line is still the shell's.
                    for (int i = 0; i < 100 && !File.ReadAllText($"/proc/{sqlservr.Id}/cmdline").StartsWith(server); i++)
                        Thread.Sleep(100);
                    // An unknown profile ("Private") is asked again; "private" is taken.
                    var (code, output) = Run("Private\nprivate\n\n", "0", "SQLEXPRESS");
                    Assert.Contains("found sqlservr at: " + server, output);
                    Assert.Contains("successful", output);

                    string rules = Path.Combine(state, "firewall-rules.txt");
                    // Polled for up to about 10 seconds until the file exists and holds both
                    // rules.
                    for (int i = 0; i < 100 && (!File.Exists(rules) || File.ReadAllLines(rules).Length < 2); i++)
                        Thread.Sleep(100);
                    var lines = File.ReadAllLines(rules);
                    // Sorted so the comparison does not depend on the order the rules were
                    // written; dir=in sorts before dir=out.
                    Array.Sort(lines);
                    Assert.Equal(new[]
                    {
                        $"name=SQL Server (SQLEXPRESS) dir=in action=allow program={server} enable=yes profile=private",
                        $"name=SQL Server (SQLEXPRESS) dir=out action=allow program={server} enable=yes profile=private",
                    }, lines);
                }
                finally
                {
                    // Killed in finally so the sleeping copy does not outlive a failed assertion.
                    sqlservr.Kill();
                }
            }
        }

        [Fact]
        public void Mode0TellsANonAdministrator()
        {
            // Switching to another user with setpriv needs root, so for any other user the test
            // returns at once and passes without checking anything.
            if (Environment.UserName != "root")
                return;
            // That user may not enter the checkout's folder: the program runs from a copy it can read.
            string copy = ProgramRunner.NewFolder();
            // Copies every file of the build folder flat into the new folder, so the program's
            // libraries sit beside it.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Exe)))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            // No ADVAPI32_REGISTRY is passed here, and HOME is /tmp for the unprivileged run.
            var env = new Dictionary<string, string> { ["HOME"] = "/tmp", ["STUBS_STATE"] = state };
            // setpriv runs mono as user and group 65534 with no supplementary groups. The input
            // answers the profile question with private and then gives an empty line.
            var (code, output) = ProgramRunner.Run(env, "private\n\n", "setpriv", "--reuid=65534", "--regid=65534", "--clear-groups", "mono", Path.Combine(copy, Path.GetFileName(Exe)), "0", "SQLEXPRESS");
            Assert.Contains("You need admin rights", output);
            // Refused, the program records no firewall rule.
            Assert.False(File.Exists(Path.Combine(state, "firewall-rules.txt")));
        }

        [Fact]
        public void Mode2TrueCreatesAReadWriteShareThroughNet()
        {
            // Only the exact argument True selects read/write.
            var (code, output) = Run("\n", "2", "/srv/slabs", "Slabs", "True");

            Assert.Contains("as read/write", output);
            Assert.Contains("The network share was successfully created", output);
            // The net.exe on PATH records the share name, folder and everyone,full grant as one
            // line in shares.txt under STUBS_STATE.
            Assert.Equal(new[] { "Slabs=/srv/slabs /grant:everyone,full" }, File.ReadAllLines(Path.Combine(state, "shares.txt")));

            // A net.exe that refuses the share, as Windows' does a name already shared.
            string refusing = ProgramRunner.NewFolder();
            // The script prints its refusal on standard error and exits with 2.
            File.WriteAllText(Path.Combine(refusing, "net.exe"), "#!/bin/sh\necho The name has already been shared. >&2\nexit 2\n");
            // chmod runs as its own process and is waited for, so the script is executable before
            // the program looks for it.
            Process.Start("chmod", "+x " + Path.Combine(refusing, "net.exe")).WaitForExit();
            // ProgramRunner applies these variables after setting its own PATH. This PATH
            // therefore replaces the one starting with stubs/bin, and the refusing net.exe is
            // found first. ADVAPI32_REGISTRY is not set for this run.
            var env = new Dictionary<string, string> { ["STUBS_STATE"] = state, ["PATH"] = refusing + ":" + Environment.GetEnvironmentVariable("PATH") };
            output = ProgramRunner.Run(env, "\n", "mono", Exe, "2", "/srv/slabs", "Slabs", "True").Output;
            Assert.Contains("The network share failed to be created", output);
        }

        [Fact]
        public void Mode2OtherThanTrueTakesTheWmiPath()
        {
            // Only "True" gives read/write; anything else asks WMI (Win32_Share.Create), which
            // Mono does not implement, so the program prints the stack trace of that call.
            var (code, output) = Run("\n", "2", "/srv/slabs", "Slabs", "true");

            // The output carries the frame of the failed WMI call, and shares.txt is never written
            // on this path.
            Assert.Contains("as read only", output);
            Assert.Contains("ROOT.CIMV2.Win32.Share.Create", output);
            Assert.False(File.Exists(Path.Combine(state, "shares.txt")));
        }
    }
}

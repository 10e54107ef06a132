/*
 * Starts a program as a child process with a given environment and standard input, and collects
 * everything it prints. RepoRoot is found once, by walking up from the test assembly's folder to
 * the one holding SlabLib.sln. Both the executable paths in the tests and the stubs/bin folder put
 * first on PATH are built from it. NewFolder gives each caller its own empty temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Starts a built program under mono the way the README does, with standard input supplied.
    /// </summary>
    internal static class ProgramRunner
    {
        public static readonly string RepoRoot = FindRepoRoot();

        static string FindRepoRoot()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(ProgramRunner).Assembly.Location));
            // If no folder up the chain holds SlabLib.sln, dir becomes null past the file system
            // root and the loop throws.
            while (!File.Exists(Path.Combine(dir.FullName, "SlabLib.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public static string NewFolder()
        {
            // The GUID in N format is 32 hex digits without dashes, so each call gets a distinct
            // name with no separators. The folders are not removed afterwards.
            string path = Path.Combine(Path.GetTempPath(), "slabtests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Runs a program with the arguments; returns the exit code and what it printed.</summary>
        public static (int ExitCode, string Output) Run(IDictionary<string, string> env, string stdin, string file, params string[] args)
        {
            var info = new ProcessStartInfo(file)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Each argument is wrapped in double quotes, with backslashes doubled and quotes
            // escaped. For example, Vendor\App becomes "Vendor\\App", and an argument with spaces
            // stays one argument.
            info.Arguments = string.Join(" ", Array.ConvertAll(args, a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
            // MONO_IOMAP=all lets Windows-style paths, with backslashes and any letter case,
            // resolve on this file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // stubs/bin comes first so its tools are found before system ones. The caller's env is
            // applied afterwards and can replace PATH entirely.
            info.EnvironmentVariables["PATH"] = Path.Combine(RepoRoot, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            foreach (var kv in env)
                info.EnvironmentVariables[kv.Key] = kv.Value;
            using (var process = Process.Start(info))
            {
                // Input is written whole and then closed, so the program reaches end of input
                // after the supplied lines instead of waiting for more.
                process.StandardInput.Write(stdin);
                process.StandardInput.Close();
                // Standard error drains in the background while standard output is read to the
                // end, so neither pipe can fill up and stall the child.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                // After 60 seconds the child is killed. The returned text is all of standard
                // output followed by all of standard error, not interleaved.
                if (!process.WaitForExit(60000))
                    process.Kill();
                return (process.ExitCode, output + error.Result);
            }
        }
    }
}

/*
 * Console helper that performs one privileged setup task chosen by a numeric first argument: 0
 * adds Windows Firewall rules for a SQL Server instance and the SQL Browser, 1 writes string
 * values under HKEY_LOCAL_MACHINE\Software, and 2 creates a network share through
 * NetworkSharing.AddShare. Surrounding double quotes are trimmed from each argument before use.
 * Mode 0 checks the administrator role, asks for a network profile, finds running executables,
 * then starts netsh commands. Any exception in a mode prints its stack trace and waits for Enter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Security.Principal;
using PelleVio;

namespace PrivilegeUtility
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            // No arguments, or a first argument that is not an integer, ends the program without
            // output; an integer other than 0, 1 or 2 matches no case and also exits quietly.
            if(args.Length == 0) return;
            if (!int.TryParse(args[0], out int mode)) return;
            try
            {
                switch (mode)
                {
                    case 0: // firewall to allow communication on specified instance
                        if (args.Length != 2)
                        {
                            Console.WriteLine("Invalid command");
                            Console.ReadLine();
                            return;
                        }
                        OpenFireWall(args[1].Trim('\"'));
                        break;

                    case 1: // add registry key
                        if (args.Length < 3)
                        {
                            Console.WriteLine("Invalid command");
                            Console.ReadLine();
                            return;
                        }
                        string loc = args[1].Trim('\"');
                        // Each later argument is either a new location, if it has no '=', or a
                        // name=value pair written to the current location; for `1 A x=1 B y=2`,
                        // x=1 goes to Software\A and y=2 to Software\B.
                        for (int i = 2; i < args.Length; i++)
                        {
                            string key = args[i].Trim('\"');
                            int idx = key.IndexOf('=');
                            if (idx == -1)
                            {
                                loc = key;
                                continue;
                            }
                            // The split happens at the first '=', so "a=b=c" writes name "a" with
                            // value "b=c".
                            string kName = key.Substring(0,idx);
                            string val = key.Substring(idx + 1, key.Length - idx - 1);
                            WriteToLocalMachineRegistry(loc, kName, val);
                        }
                        break;
                    case 2: // create network share
                        if (args.Length < 4)
                        {
                            Console.WriteLine("Invalid command");
                            Console.ReadLine();
                            return;
                        }
                        string path = args[1].Trim('\"');
                        string name = args[2].Trim('\"');
                        // bool.ToString() yields "True" and the comparison is case-sensitive, so
                        // only exactly "True" gives read/write; "true" or "1" gives read only.
                        bool rw = args[3].Trim('\"') == true.ToString();
                        Console.WriteLine($"Creating network share: \\\\{Environment.MachineName}\\{name}\nfrom {path}");
                        Console.WriteLine("as " + (rw?"read/write":"read only"));
                        if (NetworkSharing.AddShare(path,name, rw))
                        {
                            Console.WriteLine();
                            Console.WriteLine("The network share was successfully created");
                        }
                        else
                        {
                            Console.WriteLine("The network share failed to be created");
                        }

                        Console.WriteLine("Press enter to close this window.");
                        Console.ReadLine();
                        break;
                }
            }
            catch (Exception e)
            {
                // Only the stack trace is printed, not the exception message.
                Console.WriteLine(e.StackTrace);
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Returns early, before any prompt, when the current identity is not in the Administrators
        /// role; otherwise collects executable paths keyed by rule name and passes them to
        /// ExecuteFireWallCommands.
        /// </summary>
        private static void OpenFireWall(string instanceName)
        {
            // make sure we are admin
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                Console.WriteLine("You need admin rights to run this.\nPress enter to continue...");
                Console.ReadLine();
                return;
            }

            Console.WriteLine("Opening firewall for instance " + instanceName);

            // get the network type (domain, private, public)
            if (!GetNetworkType(out string networkType))
            {
                Console.WriteLine("Invalid network type");
                Console.WriteLine("Press enter to exit...");
                Console.ReadLine();
                return;
            }

            // get paths for sqlbrowser and instance sqlservr
            var paths = new Dictionary<string, string>();
            var processes = Process.GetProcesses();
            foreach (var p in processes)
            {
                // Modules[0] is the process's main module, so FileName is the executable path; any
                // exception reading it ends the mode through Main's catch.
                if (p.ProcessName == "sqlbrowser")
                {
                    string path = p.Modules[0].FileName;
                    Console.WriteLine("found sqlbrowser at: " + path);
                    paths.Add("SQL Browser Service", p.Modules[0].FileName);
                }
                else if (p.ProcessName == "sqlservr")
                {
                    string path = p.Modules[0].FileName;
                    Console.WriteLine("found sqlservr at: " + path);
                    // Case-insensitive match on the instance name followed by a backslash:
                    // instance "SQLEXPRESS" matches a path containing "MSSQL15.SQLEXPRESS\",
                    // because it contains "sqlexpress\".
                    if (path.ToLower().Contains(instanceName.ToLower() + "\\"))
                    {
                        string pName = $"SQL Server ({instanceName})";
                        // Only the first matching sqlservr path is kept for the rule name.
                        if (!paths.ContainsKey(pName))
                        {
                            paths.Add(pName, path);
                        }
                    }
                }
            }

            Console.WriteLine("--------- Executing Commands ---------");
            // execute firewall commands
            ExecuteFireWallCommands(paths, networkType);
            Console.WriteLine("Allowing SQL through your firewall was successful!\nPress enter to continue...");
            Console.ReadLine();
        }

        /// <summary>
        /// Prompts until the input is exactly one of the accepted or cancel words; returns true
        /// with the profile on an accepted word, false with an empty string on a cancel word.
        /// </summary>
        private static bool GetNetworkType(out string networkType)
        {
            string[] acceptWords = new [] { "public", "private", "domain" };
            string[] denyWords = new [] { "", "q", "exit" };
            // Starting at " ", which is in neither list, forces the prompt to show at least once;
            // an empty line, "q" or "exit" cancels.
            string read = " ";
            while (!acceptWords.Contains(read) && !denyWords.Contains(read))
            {
                Console.WriteLine("Open the instance on which network type: [public|private|domain]");
                read = Console.ReadLine();
            }

            if (acceptWords.Contains(read))
            {
                networkType = read;
            }
            else
            {
                networkType = "";
            }
            return !string.IsNullOrEmpty(networkType);
        }

        /// <summary>
        /// Writes the value under Software\location, then reads it back and reports an error if the
        /// stored value differs.
        /// </summary>
        private static void WriteToLocalMachineRegistry(string location, string key, string value)
        {
            Console.WriteLine("--------- Setting Registry Key ---------");
            Console.WriteLine($"HKEY_LOCAL_MACHINE\\Software\\{location} {key}={value}");

            RegistryHelper.SetLocalMachineKeyValue("Software\\"+location, key, value);
            if (RegistryHelper.GetLocalMachineKeyValue("Software\\"+location, key, false) != value)
            {
                Console.WriteLine("Error setting registry value.\nPress enter to continue...");
                Console.ReadLine();
            }
        }

        /// <summary>
        /// Adds an inbound and an outbound allow rule per program, each named after the dictionary
        /// key, such as "SQL Server (SQLEXPRESS)", for the chosen profile.
        /// </summary>
        private static void ExecuteFireWallCommands(Dictionary<string, string> paths, string networkType)
        {
            foreach (var kv in paths)
            {
                string command = $"/c netsh advfirewall firewall add rule name=\"{kv.Key}\" dir=in action=allow program=\"{kv.Value}\" enable=yes profile={networkType}";
                Console.WriteLine(command);
                // Process.Start returns without waiting for cmd to finish, so netsh exit codes are
                // not read here.
                Process.Start("CMD.exe", command);
                command = $"/c netsh advfirewall firewall add rule name=\"{kv.Key}\" dir=out action=allow program=\"{kv.Value}\" enable=yes profile={networkType}";
                Console.WriteLine(command);
                Process.Start("CMD.exe", command);
            }

            Console.WriteLine();
            Console.WriteLine();
        }
    }
}

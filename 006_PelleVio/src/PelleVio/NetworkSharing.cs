/*
 * Creates and removes Windows file shares. The first AddShare overload, and the second when
 * readWrite is false, create the share through a Win32_Share WMI wrapper and treat a zero result
 * as success. When readWrite is true, the second overload runs net.exe share and grants Everyone
 * full access. RemoveShare binds to the share by name and invokes its WMI delete method.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using Microsoft.Win32.SafeHandles;

namespace PelleVio
{
    public static class NetworkSharing
    {
        private const string SDDL_EVERYONE = "WD";

        private const uint FILE_READ_DATA = 0x0000;
        private const uint FILE_WRITE_DATA = 0x0001;
        private const uint FILE_APPEND_DATA = 0x0004;
        private const uint DELETE = 0x00010000;

        public static bool AddShare(string sharePath, string shareName, string shareDescription = null, string server = null)
        {
            var result = ROOT.CIMV2.Win32.Share.Create(null, shareDescription, uint.MaxValue, shareName, null, sharePath, 0u);
            return result == 0;
        }

        public static bool AddShare(string sharePath, string shareName, bool readWrite, string shareDescription = null, string server = null )
        {
            if (readWrite)
            {
                // Name and path are each wrapped in double quotes here, so any quotes inside them
                // are removed first; My"Share would otherwise end the quoted argument early.
                string args = String.Format("share \"{0}\"=\"{1}\" /grant:everyone,full", StripQuotes(shareName), StripQuotes(sharePath));
                var process = Process.Start("net.exe", args);
                // Process.Start can return null, which makes the comparison below null == 0 and so
                // false. The wait is needed because ExitCode cannot be read before the process
                // exits.
                process?.WaitForExit();

                // Success is net.exe's exit code zero.
                return process?.ExitCode == 0;
            }
            else
            {
                var result = ROOT.CIMV2.Win32.Share.Create(null, shareDescription, uint.MaxValue, shareName, null, sharePath, 0u);
                if (result != 0) { 
                    return false;
                }
            }

            return true;
        }

        public static bool RemoveShare(string shareName, string server = null)
        {
            if (server == null) server = "localhost";
            using (var share = new ManagementObject(@"root\cimv2", $@"Win32_Share.Name='{EscapeWmiValue(shareName)}'", null))
            {
                var result = (uint)(share.InvokeMethod("delete", null, null)).Properties["ReturnValue"].Value;
                return result == 0;
            }
        }

        private static string StripQuotes(string value)
        {
            return value?.Replace("\"", string.Empty);
        }

        private static string EscapeWmiValue(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the added backslashes are not
            // doubled again: a\b'c becomes a\\b\'c. A null value stays null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}

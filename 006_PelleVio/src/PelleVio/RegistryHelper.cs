/*
 * Reads and writes string values under HKEY_LOCAL_MACHINE by calling the advapi32 registry
 * functions directly. GetLocalMachineKeyValue opens the subkey in the 32-bit or 64-bit registry
 * view and queries one value into a fixed buffer. GetLocalMachineKeyValues enumerates value names
 * and calls GetLocalMachineKeyValue once per name, reopening the subkey each time.
 * SetLocalMachineKeyValue opens or creates the subkey and writes a REG_SZ value.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using M = Microsoft.Win32;

namespace PelleVio
{
    public static class RegistryHelper
    {
        #region Imports
        [DllImport("advapi32.dll")]
        internal static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult);

        #region NEW
        [DllImport("advapi32.dll")]
        internal static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, int lpReserved, out uint lpType, StringBuilder lpData, ref uint lpcbData);

        [DllImport("advapi32.dll")]
        internal static extern int RegCreateKeyEx(UIntPtr hKey, string lpSubKey, uint dwReserved, string lpClass, uint dwOptions, int samDesired, IntPtr lpSecurityAttributes, out UIntPtr phkResult, out RegistryDispositionValue lpdwDisposition);

        [Flags]
        public enum RegistryDispositionValue : uint
        {
            REG_CREATED_NEW_KEY = 0x01,
            REG_OPENED_EXISTING_KEY = 0x02
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern uint RegSetValueEx(UIntPtr hKey, [MarshalAs(UnmanagedType.LPStr)] string lpValueName, int Reserved, M.RegistryValueKind dwType, [MarshalAs(UnmanagedType.LPStr)] string lpData, int cbData);

        /// <summary>
        /// RegEnumValue returns this Win32 code once the index passes the last value, which ends
        /// the enumeration loop.
        /// </summary>
        private const long ERROR_NO_MORE_ITEMS = 259L;
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern uint RegEnumValue(UIntPtr hKey, uint dwIndex, System.Text.StringBuilder lpValueName,  ref uint lpcValueName, IntPtr lpReserved, IntPtr lpType, IntPtr lpData, IntPtr lpcbData);

        #endregion NEW

        #endregion Imports

        public static string GetLocalMachineKeyValue(string strSubKey, string strKey, bool search64BitRegistry = false)
        {
            UIntPtr hHKEY = (UIntPtr)0x80000002; //HKEY_LOCAL_MACHINE
            UIntPtr subKey;
            uint regType, bufferSize;
            const int KEY_READ = 0x000001;
            const int KEY_WOW64_32KEY = 0x000200;
            const int KEY_WOW64_64KEY = 0x000100; // Search 64-bit key if the Windows build is 32-bit
            var buffer = new StringBuilder(16384);
            string result = string.Empty;

            try
            {                
                // When the flag is false, the 32-bit view is searched even from a 64-bit process;
                // true selects the 64-bit view.
                int rtn = RegOpenKeyEx(hHKEY, strSubKey, 0, KEY_READ | (search64BitRegistry ? KEY_WOW64_64KEY : KEY_WOW64_32KEY), out subKey);
                // bufferSize is in/out: it gives the space available, and the query overwrites it
                // with the size written.
                bufferSize = 16384;
                rtn = RegQueryValueEx(subKey, strKey, 0, out regType, buffer, ref bufferSize);
                result = buffer.ToString();
            }
            catch
            {
                // Rethrows with the original stack, so the try block changes no behaviour.
                throw;
            }

            return result;
        }

        public static System.Collections.Generic.Dictionary<string, string> GetLocalMachineKeyValues(string strSubKey, bool search64BitRegistry = false)
        {
            UIntPtr hHKEY = (UIntPtr)0x80000002; //HKEY_LOCAL_MACHINE
            UIntPtr subKey;
            const int KEY_READ = 0x000001;
            const int KEY_WOW64_32KEY = 0x000200;
            const int KEY_WOW64_64KEY = 0x000100; // Search 64-bit key if the Windows build is 32-bit
            int rtn;
            System.Collections.Generic.Dictionary<string, string> result = new System.Collections.Generic.Dictionary<string, string>();

            try
            {
                rtn = RegOpenKeyEx(hHKEY, strSubKey, 0, KEY_READ | (search64BitRegistry ? KEY_WOW64_64KEY : KEY_WOW64_32KEY), out subKey);
                // A subkey that cannot be opened gives an empty dictionary, the same result as a
                // subkey with no values.
                if (rtn != 0)
                {
                    return result;
                }

                uint n = 0;
                StringBuilder key = new StringBuilder(2048);
                do
                {
                    // Reset on every pass because RegEnumValue overwrites it with the length of
                    // the name just read.
                    uint size = 2048;

                    // Only the name is fetched: the type and data pointers are zero, and the data
                    // is read separately below.
                    rtn = (int)RegEnumValue(subKey, n, key, ref size, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    // Every code other than ERROR_NO_MORE_ITEMS records an entry and moves on to
                    // the next index. With values A and B, indexes 0 and 1 are stored and index 2
                    // ends the loop.
                    if (rtn != ERROR_NO_MORE_ITEMS)
                    {
                        var s = key.ToString();
                        var v = GetLocalMachineKeyValue(strSubKey, s, search64BitRegistry);
                        // The indexer overwrites an existing entry instead of throwing as Add
                        // would.
                        result[s] = v;
                        ++n;
                    }
                } while (rtn != ERROR_NO_MORE_ITEMS);
            }
            catch
            {
                throw;
            }

            return result;
        }

        public static bool SetLocalMachineKeyValue(string strSubKey, string strKey, string value)
        {
            UIntPtr hHKEY = (UIntPtr)0x80000002; //HKEY_LOCAL_MACHINE
            const int KEY_WRITE = 0x000006;
            const int KEY_CREATE_SUB_KEY = 0x000004;
            const int KEY_WOW64_32KEY = 0x000200;
            
            try
            {
                int rtn;
                UIntPtr subKey = UIntPtr.Zero;

                // rtn starts at -1, so the block below always runs.
                rtn = -1;
                if (rtn != 0)
                {
                    RegistryDispositionValue disp;
                    rtn = RegCreateKeyEx(hHKEY, strSubKey, 0, null, 0, KEY_WRITE | KEY_WOW64_32KEY, IntPtr.Zero, out subKey, out disp);
                    if (rtn != 0)
                    {
                        // The retry asks only for KEY_CREATE_SUB_KEY and drops the WOW64 flag, so
                        // it uses the process's default registry view.
                        rtn = RegCreateKeyEx(hHKEY, strSubKey, 0, null, 0, KEY_CREATE_SUB_KEY, IntPtr.Zero, out subKey, out disp);
                    }
                }

                if (rtn == 0)
                {
                    // value must not be null, since its Length is read. Both strings are marshaled
                    // as ANSI, so cbData counts one byte per character with no terminator: "abc"
                    // is written with cbData 3.
                    RegSetValueEx(subKey, strKey, 0, M.RegistryValueKind.String, value, value.Length);
                    return true;
                }
            }
            catch
            {
                throw;
            }

            // Reached when both RegCreateKeyEx calls fail.
            return false;
        }
    }
}

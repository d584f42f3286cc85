/*
 * Gives folder paths matched to a module's target platform and ends the Windows session.
 * getFolderPath remaps only Program Files, picking the 32-bit or 64-bit folder by the given
 * platform. ExitSystem writes a log line and, on NT-based systems, enables the shutdown privilege
 * on the process's own token. It then calls ExitWindowsEx and logs the Win32 error if that call
 * fails.
 */
using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Folders per target platform and the system restart.
    /// </summary>
    public static class CNative
    {
        private const uint TOKEN_ADJUST_PRIVILEGES = 0x20;
        private const uint TOKEN_QUERY = 0x8;
        private const uint SE_PRIVILEGE_ENABLED = 0x2;

        /// <summary>
        /// Pack = 4 puts Luid at offset 4, right after the count, as in the native TOKEN_PRIVILEGES
        /// with its one LUID_AND_ATTRIBUTES entry; default packing would align the long to offset
        /// 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TOKEN_PRIVILEGES
        {
            public uint PrivilegeCount;
            public long Luid;
            public uint Attributes;
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr a_hProcess, uint a_nDesiredAccess, out IntPtr a_hToken);
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string a_strSystemName, string a_strName, out long a_nLuid);
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr a_hToken, bool a_bDisableAll, ref TOKEN_PRIVILEGES a_newState, uint a_nBufferLength, IntPtr a_previousState, IntPtr a_returnLength);
        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr a_hObject);
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why ExitWindowsEx failed.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(uint a_nFlags, uint a_nReason);

        /// <summary>
        /// Program Files of the platform a module is built for: on a 64-bit system x86 modules go to
        /// "Program Files (x86)" and x64 modules to the 64-bit "Program Files"; other folders as the system
        /// gives them.
        /// </summary>
        public static string getFolderPath(Environment.SpecialFolder a_folder, TPlatform a_platform)
        {
            if (a_folder == Environment.SpecialFolder.ProgramFiles)
            {
                // On a 32-bit system an x86 module falls through to the plain Program Files, the
                // only one there.
                if (a_platform == TPlatform.x86 && Environment.Is64BitOperatingSystem)
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                }
                if (a_platform == TPlatform.x64)
                {
                    // A 32-bit process asking for SpecialFolder.ProgramFiles on a 64-bit system
                    // gets the x86 folder, so the 64-bit path is read from this variable; when it
                    // is missing or empty, the normal folder is returned.
                    string strProgramFiles64 = Environment.GetEnvironmentVariable("ProgramW6432");
                    if (!string.IsNullOrEmpty(strProgramFiles64))
                    {
                        return strProgramFiles64;
                    }
                }
            }
            return Environment.GetFolderPath(a_folder);
        }

        /// <summary>
        /// Ends the Windows session (ExitWindowsEx); on NT the process first enables SeShutdownPrivilege.
        /// </summary>
        public static void ExitSystem(uint a_nFlags, uint a_nReason)
        {
            CInstallLog.writeLogLine("CNative::ExitSystem flags=" + a_nFlags.ToString() + " reason=0x" + a_nReason.ToString("X"));
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                IntPtr hToken;
                // If the token cannot be opened, the privilege step is skipped and ExitWindowsEx
                // is still tried.
                if (OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out hToken))
                {
                    TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES();
                    tp.PrivilegeCount = 1;
                    tp.Attributes = SE_PRIVILEGE_ENABLED;
                    // A null system name looks the privilege up on the local machine, and the LUID
                    // is written straight into the struct.
                    if (LookupPrivilegeValue(null, "SeShutdownPrivilege", out tp.Luid))
                    {
                        AdjustTokenPrivileges(hToken, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
                    }
                    // The handle is closed whether or not the lookup succeeded.
                    CloseHandle(hToken);
                }
            }
            if (!ExitWindowsEx(a_nFlags, a_nReason))
            {
                CInstallLog.writeLogLine("CNative::ExitWindowsEx failed, error " + Marshal.GetLastWin32Error().ToString());
            }
        }
    }
}

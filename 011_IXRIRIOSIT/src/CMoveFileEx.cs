using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// File operations that wait for the next restart (MoveFileEx with MOVEFILE_DELAY_UNTIL_REBOOT). The
    /// system keeps them as pairs "\??\source", "" (delete) or "!\??\destination" (replace) in the
    /// registry value PendingFileRenameOperations; without kernel32 (not NT) the pair is written there
    /// directly in the same form.
    /// </summary>
    public static class CMoveFileEx
    {
        private const string SESSION_MANAGER_KEY = "SYSTEM\\CurrentControlSet\\Control\\Session Manager";
        private const string PENDING_VALUE = "PendingFileRenameOperations";
        private const uint MOVEFILE_REPLACE_EXISTING = 0x1;
        private const uint MOVEFILE_DELAY_UNTIL_REBOOT = 0x4;

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "MoveFileExW")]
        private static extern bool MoveFileExNative(string a_strExistingFileName, string a_strNewFileName, uint a_nFlags);

        /// <summary>
        /// Deletes a file or an empty directory at the next restart.
        /// </summary>
        public static void DeleteFile(string a_strPath)
        {
            CInstallLog.writeLogLine("CMoveFileEx: delete at restart:" + a_strPath);
            scheduleOperation(a_strPath, null, MOVEFILE_DELAY_UNTIL_REBOOT);
        }

        /// <summary>
        /// Moves a file over the destination at the next restart.
        /// </summary>
        public static void MoveFileEx(string a_strSource, string a_strDestination)
        {
            CInstallLog.writeLogLine("CMoveFileEx: move at restart:" + a_strSource + " -> " + a_strDestination);
            scheduleOperation(a_strSource, a_strDestination, MOVEFILE_DELAY_UNTIL_REBOOT | MOVEFILE_REPLACE_EXISTING);
        }

        private static void scheduleOperation(string a_strSource, string a_strDestination, uint a_nFlags)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                if (!MoveFileExNative(a_strSource, a_strDestination, a_nFlags))
                {
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
                return;
            }
            List<string> operations = readOperations();
            operations.Add("\\??\\" + a_strSource);
            if (a_strDestination == null)
            {
                operations.Add("");
            }
            else
            {
                operations.Add(((a_nFlags & MOVEFILE_REPLACE_EXISTING) != 0 ? "!" : "") + "\\??\\" + a_strDestination);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SESSION_MANAGER_KEY))
            {
                key.SetValue(PENDING_VALUE, operations.ToArray(), RegistryValueKind.MultiString);
            }
        }

        private static List<string> readOperations()
        {
            List<string> operations = new List<string>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SESSION_MANAGER_KEY))
            {
                if (key != null)
                {
                    string[] astrValue = key.GetValue(PENDING_VALUE) as string[];
                    if (astrValue != null)
                    {
                        foreach (string strValue in astrValue)
                        {
                            // an empty string can come back as null
                            operations.Add(strValue ?? "");
                        }
                    }
                }
            }
            // Windows drops the empty last string of a multi-string, so a delete at the end has no
            // partner: the pairs are completed here.
            if (operations.Count % 2 != 0)
            {
                operations.Add("");
            }
            return operations;
        }

        public static bool isRestartPending()
        {
            return readOperations().Count > 0;
        }

        /// <summary>
        /// True when a delete of the file or directory is waiting for the restart ('/' and '\' count
        /// alike).
        /// </summary>
        public static bool willBeDeleted(string a_strPath)
        {
            List<string> operations = readOperations();
            string strEntry = ("\\??\\" + a_strPath).Replace('/', '\\');
            for (int i = 0; i + 1 < operations.Count; i += 2)
            {
                if (operations[i + 1] == "" && string.Equals(operations[i].Replace('/', '\\'), strEntry, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

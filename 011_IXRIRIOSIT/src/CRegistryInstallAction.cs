/*
 * Writes one registry value for a module and deletes it again on uninstall. The constructor splits
 * the full path at its last backslash into a key and a value name. setInstallPath or
 * setUninstallPath replace path tokens in the value. install walks the key path below the hive,
 * creating each missing key and recording it for removal, then writes the value with the given
 * type. openHive is shared with CRegistryKeyCreatedAction, so both open keys in the same platform
 * view.
 */
using System;
using Microsoft.Win32;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// One registry value of a module: a_strKey is "HIVE\path\ValueName" (hive HKLM, HKCU, HKCR, HKU or
    /// the long names), the type REG_SZ, REG_EXPAND_SZ or REG_DWORD (decimal or 0x hex). Install creates the
    /// missing keys (each remembered as a CRegistryKeyCreatedAction) and writes the value; uninstall deletes
    /// the value. The registry view follows the module's platform.
    /// </summary>
    public class CRegistryInstallAction : IInstallAction, IUninstallAction
    {
        private string m_strKey;
        private string m_strValueName;
        private string m_strValue;
        private string m_strType;
        private TPlatform m_platform;
        /// <summary>
        /// Appears only in the install log line.
        /// </summary>
        private int m_nModuleVersion;
        private CLanguageResourceManager m_rm;

        public CRegistryInstallAction(string a_strKey, string a_strValue, string a_strType, TPlatform a_platform, int a_nModuleVersion, CLanguageResourceManager a_rm)
        {
            // Example: HKLM\SOFTWARE\A\Name gives key HKLM\SOFTWARE\A and value name Name; a
            // trailing backslash gives an empty value name, which addresses the key's default
            // value.
            int nLastIndex = a_strKey.LastIndexOf("\\");
            if (nLastIndex < 0)
            {
                throw new ArgumentException("Registry key without value name: " + a_strKey);
            }
            m_strKey = a_strKey.Substring(0, nLastIndex);
            m_strValueName = a_strKey.Substring(nLastIndex + 1);
            m_strValue = a_strValue;
            m_strType = a_strType;
            m_platform = a_platform;
            m_nModuleVersion = a_nModuleVersion;
            m_rm = a_rm;
        }

        /// <summary>
        /// Opens the hive named at the start of a_strKey in the view of the platform; a_strSubKey gets the
        /// rest of the path ("" for the hive itself).
        /// </summary>
        internal static RegistryKey openHive(string a_strKey, TPlatform a_platform, out string a_strSubKey)
        {
            // Hive names are matched case-insensitively; HKLM alone gives an empty subkey, so
            // callers then work on the hive key itself.
            int nIndex = a_strKey.IndexOf("\\");
            string strHive = (nIndex < 0) ? a_strKey : a_strKey.Substring(0, nIndex);
            a_strSubKey = (nIndex < 0) ? "" : a_strKey.Substring(nIndex + 1);
            RegistryHive hive;
            switch (strHive.ToUpperInvariant())
            {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    hive = RegistryHive.LocalMachine;
                    break;
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    hive = RegistryHive.CurrentUser;
                    break;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    hive = RegistryHive.ClassesRoot;
                    break;
                case "HKU":
                case "HKEY_USERS":
                    hive = RegistryHive.Users;
                    break;
                default:
                    throw new ArgumentException("Unknown registry hive: " + strHive);
            }
            // A platform other than x86 or x64 uses the view of the running process.
            RegistryView view = RegistryView.Default;
            if (a_platform == TPlatform.x86)
                view = RegistryView.Registry32;
            else if (a_platform == TPlatform.x64)
                view = RegistryView.Registry64;
            return RegistryKey.OpenBaseKey(hive, view);
        }

        private string replaceTokens(string a_strPath, string a_strText)
        {
            // One trailing backslash is dropped, so %INSTALL_PATH%\bin with C:\App\ gives
            // C:\App\bin rather than a doubled separator.
            if (a_strPath.EndsWith("\\"))
            {
                a_strPath = a_strPath.Substring(0, a_strPath.Length - 1);
            }
            return a_strText.Replace("%INSTALL_PATH%", a_strPath).Replace(
                "%PROGRAM_FILES%", CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, m_platform)).Replace(
                "%COMMON_PROGRAMM_FILES%", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)).Replace(
                "%SYSTEM%", Environment.GetFolderPath(Environment.SpecialFolder.System));
        }

        public void setInstallPath(string a_strInstallPath)
        {
            // The value is overwritten in place, so the tokens are gone after the first call and
            // have to be replaced before install runs.
            m_strValue = replaceTokens(a_strInstallPath, m_strValue);
        }

        public void setUninstallPath(string a_strUninstallPath)
        {
            m_strValue = replaceTokens(a_strUninstallPath, m_strValue);
        }

        public void install(CIUninstallActionCollection a_addUninstallActions)
        {
            string strSubKey;
            RegistryKey key = openHive(m_strKey, m_platform, out strSubKey);
            // The hive part of the path: HKLM\SOFTWARE\A minus SOFTWARE\A is HKLM\, trimmed to
            // HKLM. It grows by one part per loop step and names the parent in each recorded
            // created key.
            string strPath = m_strKey.Substring(0, m_strKey.Length - strSubKey.Length).TrimEnd('\\');
            foreach (string strPart in strSubKey.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each part is opened writable so the last one can take the value; the parent is
                // closed once the child is open, so only one key is held at a time.
                RegistryKey subKey = key.OpenSubKey(strPart, true);
                if (subKey == null)
                {
                    subKey = key.CreateSubKey(strPart);
                    // Only keys created here are recorded: with SOFTWARE present and A missing,
                    // one action for A below HKLM\SOFTWARE is added.
                    a_addUninstallActions.Add(new CRegistryKeyCreatedAction(strPath, strPart, m_rm, m_platform));
                    CInstallLog.writeLogLine("creating registry key:" + strPath + "\\" + strPart);
                }
                key.Close();
                key = subKey;
                strPath = strPath + "\\" + strPart;
            }
            CInstallLog.writeLogLine("writing registry value:" + m_strKey + "\\" + m_strValueName + "=" + m_strValue + " (" + m_strType + ", module version " + m_nModuleVersion.ToString() + ")");
            switch (m_strType.ToUpperInvariant())
            {
                case "REG_SZ":
                    key.SetValue(m_strValueName, m_strValue, RegistryValueKind.String);
                    break;
                case "REG_EXPAND_SZ":
                    key.SetValue(m_strValueName, m_strValue, RegistryValueKind.ExpandString);
                    break;
                case "REG_DWORD":
                    key.SetValue(m_strValueName, parseDWord(m_strValue), RegistryValueKind.DWord);
                    break;
                default:
                    key.Close();
                    throw new Exception("Unknown registry type: " + m_strType);
            }
            key.Close();
        }

        private static int parseDWord(string a_strValue)
        {
            // Hex input is parsed unsigned and reinterpreted, so 0xFFFFFFFF stores -1, whose bits
            // are FFFFFFFF; more than eight hex digits overflow and throw.
            if (a_strValue.StartsWith("0x") || a_strValue.StartsWith("0X"))
            {
                return unchecked((int)Convert.ToUInt32(a_strValue.Substring(2), 16));
            }
            // Decimal input keeps only its low 32 bits: 4294967295 and -1 both become -1.
            return unchecked((int)long.Parse(a_strValue));
        }

        /// <summary>
        /// Deletes only the value; keys created by install are removed by their own
        /// CRegistryKeyCreatedAction. Returns true even when the key or the value is already gone.
        /// </summary>
        public bool uninstall()
        {
            string strSubKey;
            using (RegistryKey hive = openHive(m_strKey, m_platform, out strSubKey))
            {
                using (RegistryKey key = (strSubKey == "") ? hive : hive.OpenSubKey(strSubKey, true))
                {
                    if (key != null && key.GetValue(m_strValueName) != null)
                    {
                        CInstallLog.writeLogLine("deleting registry value:" + m_strKey + "\\" + m_strValueName);
                        key.DeleteValue(m_strValueName, false);
                    }
                }
            }
            return true;
        }

        public string getInstallText()
        {
            // $key$ in the resource text is replaced by the full path with the value name.
            return m_rm.getString("strInstallRegistry").Replace("$key$", m_strKey + "\\" + m_strValueName);
        }

        public string getUninstallText()
        {
            return m_rm.getString("strUninstallRegistry").Replace("$key$", m_strKey + "\\" + m_strValueName);
        }

        /// <summary>
        /// Written after the files (1) and before the start menu (300); deleted after the start menu
        /// entries (500) and before the files (1000).
        /// </summary>
        public int installSortId
        {
            get
            {
                return 200;
            }
        }

        public int uninstallSortId
        {
            get
            {
                return 600;
            }
        }
    }
}

/*
 * Removes, on uninstall, a registry key that CRegistryInstallAction created, but only while that
 * key is empty. The key is kept as a parent path plus one child name. It is opened through the
 * same hive and platform view the install used.
 */
using System;
using Microsoft.Win32;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// A registry key that an install created: a_strNewKey (one name) below a_strBaseKey ("HIVE\path").
    /// Uninstall deletes it once it holds no values and no subkeys.
    /// </summary>
    public class CRegistryKeyCreatedAction : IUninstallAction
    {
        private string m_strBaseKey;
        private string m_strNewKey;
        private CLanguageResourceManager m_rm;
        private TPlatform m_platform;

        public CRegistryKeyCreatedAction(string a_strBaseKey, string a_strNewKey, CLanguageResourceManager a_rm, TPlatform a_platform)
        {
            // Trailing backslashes are cut so the base and the name join with exactly one
            // separator.
            m_strBaseKey = a_strBaseKey.TrimEnd('\\');
            m_strNewKey = a_strNewKey;
            m_rm = a_rm;
            m_platform = a_platform;
            if (m_strNewKey.IndexOf("\\") >= 0)
            {
                throw new ArgumentException("The new key must not contain \\.");
            }
        }

        public string baseKey
        {
            get
            {
                return m_strBaseKey;
            }
        }

        public string newKey
        {
            get
            {
                return m_strNewKey;
            }
        }

        public TPlatform platform
        {
            get
            {
                return m_platform;
            }
        }

        public int uninstallSortId
        {
            get
            {
                // Above the 600 of the registry values, so a key is only tried after the values
                // written into it are deleted.
                return 11000;
            }
        }

        /// <summary>
        /// Returns true when the key is gone afterwards, false when it still holds values or subkeys (it
        /// stays remembered).
        /// </summary>
        public bool uninstall()
        {
            string strSubKey;
            using (RegistryKey hive = CRegistryInstallAction.openHive(m_strBaseKey, m_platform, out strSubKey))
            {
                // The base is opened writable because deleting a subkey needs write access to its
                // parent.
                using (RegistryKey baseKey = (strSubKey == "") ? hive : hive.OpenSubKey(strSubKey, true))
                {
                    // A missing base or key counts as already removed.
                    if (baseKey == null)
                    {
                        return true;
                    }
                    // The key itself is opened read-only just for the emptiness check and is
                    // closed before the delete.
                    using (RegistryKey key = baseKey.OpenSubKey(m_strNewKey))
                    {
                        if (key == null)
                        {
                            return true;
                        }
                        if (key.SubKeyCount > 0 || key.ValueCount > 0)
                        {
                            CInstallLog.writeLogLine("unable to delete registry key:" + m_strBaseKey + "\\" + m_strNewKey + ". It is not empty.");
                            return false;
                        }
                    }
                    CInstallLog.writeLogLine("deleting registry key:" + m_strBaseKey + "\\" + m_strNewKey);
                    baseKey.DeleteSubKey(m_strNewKey, false);
                    return true;
                }
            }
        }

        /// <summary>
        /// Key paths carry no path tokens, so there is nothing to replace.
        /// </summary>
        public void setUninstallPath(string a_strUninstallPath)
        {
        }

        public string getUninstallText()
        {
            return m_rm.getString("strDeleteRegistryKey").Replace("$key$", m_strBaseKey + "\\" + m_strNewKey);
        }
    }
}

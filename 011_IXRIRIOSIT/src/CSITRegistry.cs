using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Reads what an install registers for each module (32-bit view, as the module's registry values are
    /// written with TPlatform.x86): HKLM\SOFTWARE\IXRIRIO AG\SIT\&lt;project&gt;\&lt;module&gt; with the values
    /// VERSION (DWORD, 0 or missing = not installed), INSTALL_PATH, HIDDEN (DWORD, 1 = not shown in the
    /// module tree), ID (DWORD, order in the tree), TREE_POS (group path in the tree, groups separated by
    /// '\', empty = below the root) and LANGUAGE (ISO 639-2 code); DEBUG (DWORD) on the SIT key itself.
    /// </summary>
    public static class CSITRegistry
    {
        internal const string SIT_KEY = "SOFTWARE\\IXRIRIO AG\\SIT";

        private static RegistryKey openKey(string a_strSubKey)
        {
            using (RegistryKey hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                return hive.OpenSubKey(a_strSubKey);
            }
        }

        public static bool anyProjectsInstalled()
        {
            using (RegistryKey sitKey = openKey(SIT_KEY))
            {
                if (sitKey == null)
                {
                    return false;
                }
                foreach (string strProject in sitKey.GetSubKeyNames())
                {
                    if (getInstalledModules(strProject).Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Names of the modules of a project with a VERSION other than 0.
        /// </summary>
        internal static string[] getInstalledModules(string a_strProject)
        {
            List<string> modules = new List<string>();
            using (RegistryKey projectKey = openKey(SIT_KEY + "\\" + a_strProject))
            {
                if (projectKey != null)
                {
                    foreach (string strModule in projectKey.GetSubKeyNames())
                    {
                        using (RegistryKey moduleKey = projectKey.OpenSubKey(strModule))
                        {
                            object version = (moduleKey != null) ? moduleKey.GetValue("VERSION") : null;
                            if (version != null && Convert.ToInt64(version) != 0)
                            {
                                modules.Add(strModule);
                            }
                        }
                    }
                }
            }
            return modules.ToArray();
        }

        /// <summary>
        /// A value of the module's key, or null when the key or the value is missing.
        /// </summary>
        internal static object getModuleValue(string a_strProject, string a_strModule, string a_strValueName)
        {
            using (RegistryKey moduleKey = openKey(SIT_KEY + "\\" + a_strProject + "\\" + a_strModule))
            {
                return (moduleKey != null) ? moduleKey.GetValue(a_strValueName) : null;
            }
        }

        /// <summary>
        /// The language the module was installed in, or null when none is stored.
        /// </summary>
        public static string getModuleInstallLanguage(string a_strProject, string a_strModule)
        {
            string strLanguage = getModuleValue(a_strProject, a_strModule, "LANGUAGE") as string;
            if (strLanguage == "")
            {
                return null;
            }
            return strLanguage;
        }

        /// <summary>
        /// The module's install folder; "" when none is stored.
        /// </summary>
        public static string getInstalledPath(string a_strProject, string a_strModule)
        {
            string strPath = getModuleValue(a_strProject, a_strModule, "INSTALL_PATH") as string;
            return strPath ?? "";
        }

        public static bool getDebugMode()
        {
            using (RegistryKey sitKey = openKey(SIT_KEY))
            {
                object debug = (sitKey != null) ? sitKey.GetValue("DEBUG") : null;
                return debug != null && Convert.ToInt64(debug) != 0;
            }
        }
    }
}

// Stand-in for System.GACManagedAccess, the managed wrapper of the Windows global assembly cache API
// (fusion.dll), which no registry serves and which has no counterpart under Mono. The stand-in keeps its
// cache as folders in the layout the code reads (CSIT.deleteIfNoReferences):
// <Windows folder>\Assembly\GAC\<name>\<version>_<culture>_<token>\ holding the assembly file and
// "__AssemblyInfo__.ini" ([AssemblyInfo] DisplayName=...); the install references of a version are the
// lines "{scheme guid}|identifier|description" of "__References__.ini" in the same folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace System.GACManagedAccess
{
    public static class AssemblyCache
    {
        internal const string INFO_FILE = "__AssemblyInfo__.ini";
        internal const string REFERENCES_FILE = "__References__.ini";

        /// <summary>
        /// Root of the cache: the Windows folder derived from the system folder, as CSIT does.
        /// </summary>
        internal static string getCachePath()
        {
            string strWinFolder = Environment.SystemDirectory;
            if (strWinFolder.EndsWith("\\"))
                strWinFolder = strWinFolder.Substring(0, strWinFolder.Length - 1);
            if (strWinFolder.ToLowerInvariant().EndsWith("system32"))
                strWinFolder = strWinFolder.Substring(0, strWinFolder.Length - 8);
            else if (strWinFolder.ToLowerInvariant().EndsWith("system"))
                strWinFolder = strWinFolder.Substring(0, strWinFolder.Length - 6);
            if (strWinFolder.EndsWith("\\"))
                strWinFolder = strWinFolder.Substring(0, strWinFolder.Length - 1);
            return strWinFolder + "\\Assembly\\GAC";
        }

        /// <summary>
        /// Every version folder of the cache with the display name from its info file.
        /// </summary>
        internal static List<KeyValuePair<string, string>> getEntries()
        {
            List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
            string strCache = getCachePath();
            if (!Directory.Exists(strCache))
            {
                return entries;
            }
            foreach (string strNameDir in Directory.GetDirectories(strCache))
            {
                foreach (string strVersionDir in Directory.GetDirectories(strNameDir))
                {
                    string strDisplayName = readDisplayName(strVersionDir);
                    if (strDisplayName != null)
                    {
                        entries.Add(new KeyValuePair<string, string>(strDisplayName, strVersionDir));
                    }
                }
            }
            return entries;
        }

        internal static string findVersionPath(string a_strDisplayName)
        {
            foreach (KeyValuePair<string, string> entry in getEntries())
            {
                if (string.Equals(entry.Key, a_strDisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Value;
                }
            }
            return null;
        }

        private static string readDisplayName(string a_strVersionDir)
        {
            string strFile = Path.Combine(a_strVersionDir, INFO_FILE);
            if (!File.Exists(strFile))
            {
                return null;
            }
            foreach (string strLine in File.ReadAllLines(strFile))
            {
                if (strLine.Trim().ToLowerInvariant().StartsWith("displayname"))
                {
                    return strLine.Substring(strLine.IndexOf('=') + 1).Trim();
                }
            }
            return null;
        }

        internal static List<InstallReference> readReferences(string a_strVersionDir)
        {
            List<InstallReference> references = new List<InstallReference>();
            string strFile = Path.Combine(a_strVersionDir, REFERENCES_FILE);
            if (File.Exists(strFile))
            {
                foreach (string strLine in File.ReadAllLines(strFile))
                {
                    string[] astrParts = strLine.Split('|');
                    if (astrParts.Length == 3)
                    {
                        references.Add(new InstallReference(new Guid(astrParts[0]), astrParts[1], astrParts[2]));
                    }
                }
            }
            return references;
        }

        private static void writeReferences(string a_strVersionDir, List<InstallReference> a_references)
        {
            StringBuilder sb = new StringBuilder();
            foreach (InstallReference reference in a_references)
            {
                sb.Append(reference.GuidScheme.ToString("B") + "|" + reference.Identifier + "|" + reference.Description + "\r\n");
            }
            File.WriteAllText(Path.Combine(a_strVersionDir, REFERENCES_FILE), sb.ToString());
        }

        private static bool sameReference(InstallReference a_ref1, InstallReference a_ref2)
        {
            return a_ref1.GuidScheme == a_ref2.GuidScheme && a_ref1.Identifier == a_ref2.Identifier;
        }

        /// <summary>
        /// Copies a strong-named assembly into the cache and adds the reference to it.
        /// </summary>
        public static void InstallAssembly(string a_strAssemblyPath, InstallReference a_reference, AssemblyCommitFlags a_flags)
        {
            AssemblyName name = AssemblyName.GetAssemblyName(a_strAssemblyPath);
            byte[] abToken = name.GetPublicKeyToken();
            // Only the presence of a public key token is checked here, whereas Windows also
            // verifies the strong-name signature and refuses a file whose signature does not
            // match.
            if (abToken == null || abToken.Length == 0)
            {
                throw new ArgumentException("Only assemblies with a strong name can be installed in the global assembly cache: " + a_strAssemblyPath);
            }
            string strToken = BitConverter.ToString(abToken).Replace("-", "").ToLowerInvariant();
            string strCulture = string.IsNullOrEmpty(name.CultureName) ? "neutral" : name.CultureName;
            string strDisplayName = name.Name + ", Version=" + name.Version + ", Culture=" + strCulture + ", PublicKeyToken=" + strToken;
            string strVersionDir = getCachePath() + "\\" + name.Name + "\\" + name.Version + "_" + (strCulture == "neutral" ? "" : strCulture) + "_" + strToken;
            Directory.CreateDirectory(strVersionDir);
            string strTarget = Path.Combine(strVersionDir, Path.GetFileName(a_strAssemblyPath));
            // Force replaces an assembly of the same version; Default keeps the one in the cache.
            if (!File.Exists(strTarget) || (a_flags & AssemblyCommitFlags.Force) != 0)
            {
                // Under Windows the Default flag still replaces a cached file when the new file
                // version is the same or later; this stub copies only when the file is missing or
                // Force is set.
                File.Copy(a_strAssemblyPath, strTarget, true);
            }
            File.WriteAllText(Path.Combine(strVersionDir, INFO_FILE), "[AssemblyInfo]\r\nDisplayName=" + strDisplayName + "\r\n");
            List<InstallReference> references = readReferences(strVersionDir);
            if (a_reference != null && !references.Exists(r => sameReference(r, a_reference)))
            {
                references.Add(a_reference);
            }
            writeReferences(strVersionDir, references);
        }

        /// <summary>
        /// Removes the reference from an assembly of the cache; the assembly itself goes with its last
        /// reference.
        /// </summary>
        public static void UninstallAssembly(string a_strAssemblyName, InstallReference a_reference, out AssemblyCacheUninstallDisposition a_disposition)
        {
            string strVersionDir = findVersionPath(a_strAssemblyName);
            if (strVersionDir == null)
            {
                a_disposition = AssemblyCacheUninstallDisposition.AlreadyUninstalled;
                return;
            }
            List<InstallReference> references = readReferences(strVersionDir);
            if (a_reference != null)
            {
                if (references.RemoveAll(r => sameReference(r, a_reference)) == 0)
                {
                    a_disposition = AssemblyCacheUninstallDisposition.ReferenceNotFound;
                    return;
                }
                writeReferences(strVersionDir, references);
            }
            if (references.Count > 0)
            {
                a_disposition = AssemblyCacheUninstallDisposition.HasInstallReferences;
                return;
            }
            // The folder is removed at once without regard to open files, so this stub never
            // reports StillInUse or DeletePending, which Windows gives while a file of the
            // assembly is in use.
            Directory.Delete(strVersionDir, true);
            string strNameDir = Path.GetDirectoryName(strVersionDir);
            if (Directory.GetFileSystemEntries(strNameDir).Length == 0)
            {
                Directory.Delete(strNameDir);
            }
            a_disposition = AssemblyCacheUninstallDisposition.Uninstalled;
        }
    }
}

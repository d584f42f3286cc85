using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.ResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Reads the install package (Main.dat, or the file named by datFileName). The package is a
    /// zip: every entry "&lt;module&gt;.xml" at its root is the TurboDataSet of one module, and
    /// the module's files are the entries "&lt;module&gt;/&lt;file name&gt;".
    /// </summary>
    public static class CLoadFile
    {
        private static string m_strDatFileName = "Main.dat";
        private static string m_strAlternateSearchPath = null;
        private static CLanguageResourceManager m_rm;

        public static string datFileName
        {
            set
            {
                m_strDatFileName = value;
            }
        }

        public static void setLanguageManager(CLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
        }

        /// <summary>
        /// A search path set here is the only place the package is looked for.
        /// </summary>
        public static void setAlternateSearchPath(string a_strPath)
        {
            m_strAlternateSearchPath = a_strPath;
        }

        /// <summary>
        /// Without an alternate search path the package is looked for in the SIT folder under the
        /// common program files (where CSIT removes Main.dat at the end), then beside SIT.EXE.
        /// </summary>
        public static string getPackagePath()
        {
            if (m_strAlternateSearchPath != null)
            {
                return Path.Combine(m_strAlternateSearchPath, m_strDatFileName);
            }
            string strSitDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT";
            if (File.Exists(strSitDir + "\\" + m_strDatFileName))
            {
                return strSitDir + "\\" + m_strDatFileName;
            }
            string strExePath = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            return Path.Combine(Path.GetDirectoryName(strExePath), m_strDatFileName);
        }

        public static Stream loadFile(string a_strFileName, string a_strModuleName, out DateTime a_date)
        {
            return loadEntry(a_strModuleName + "/" + a_strFileName, out a_date);
        }

        /// <summary>
        /// Names of the modules in the package, in the order of their entries.
        /// </summary>
        public static string[] getModuleNames()
        {
            List<string> modules = new List<string>();
            using (ZipFile zip = openPackage())
            {
                foreach (ZipEntry entry in zip)
                {
                    if (entry.IsFile && entry.Name.IndexOf('/') < 0 && entry.Name.ToLowerInvariant().EndsWith(".xml"))
                    {
                        modules.Add(entry.Name.Substring(0, entry.Name.Length - 4));
                    }
                }
            }
            return modules.ToArray();
        }

        /// <summary>
        /// Reads the TurboDataSet of one module; it goes through a temporary file because the data
        /// set reads files only.
        /// </summary>
        public static CTurboDataSet loadDataSet(string a_strModuleName)
        {
            DateTime date;
            string strTempFile = Path.GetTempFileName();
            try
            {
                using (Stream stream = loadEntry(a_strModuleName + ".xml", out date))
                using (FileStream file = File.Create(strTempFile))
                {
                    stream.CopyTo(file);
                }
                CTurboDataSet dataSet = new CTurboDataSet();
                dataSet.readXml(strTempFile);
                return dataSet;
            }
            finally
            {
                File.Delete(strTempFile);
            }
        }

        private static ZipFile openPackage()
        {
            string strPackage = getPackagePath();
            if (!File.Exists(strPackage))
            {
                throw new FileNotFoundException(getText("strPackageNotFound").Replace("$fileName$", strPackage), strPackage);
            }
            return new ZipFile(strPackage);
        }

        private static Stream loadEntry(string a_strEntryName, out DateTime a_date)
        {
            CInstallLog.writeLogLine("loading from package:" + a_strEntryName);
            using (ZipFile zip = openPackage())
            {
                ZipEntry entry = zip.GetEntry(a_strEntryName);
                if (entry == null)
                {
                    throw new FileNotFoundException(getText("strPackageFileNotFound").Replace("$fileName$", a_strEntryName), a_strEntryName);
                }
                a_date = entry.DateTime;
                MemoryStream memory = new MemoryStream((int)entry.Size);
                using (Stream stream = zip.GetInputStream(entry))
                {
                    stream.CopyTo(memory);
                }
                memory.Position = 0;
                return memory;
            }
        }

        private static string getText(string a_strKey)
        {
            return m_rm.getString(a_strKey);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.ResourceManager;
using IXRIRIO.SIT;
using Microsoft.Win32;
using Xunit;

namespace IXRIRIO.Tests.SITInstall
{
    /// <summary>
    /// Install engine of the setup tool on the sample package (011_IXRIRIOSIT/SamplePackage). The
    /// tool writes to the machine's registry and to the folders Mono gives for the Windows ones, so
    /// every test starts and ends with the sample project removed.
    /// </summary>
    [Collection("SIT")]
    public class CSITInstallTests : IDisposable
    {
        private const string PROJECT = "SITSample";
        private static readonly string s_strCommon = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
        private static readonly string s_strInstallDir = CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, TPlatform.msil) + "\\IXRIRIO AG\\SITSample";
        private readonly string m_strPackageDir = Path.Combine(Path.GetTempPath(), "SITInstallTests");
        private readonly CLanguageResourceManager m_rm;

        public CSITInstallTests()
        {
            cleanUp();
            Directory.CreateDirectory(m_strPackageDir);
            m_rm = new CLanguageResourceManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SIT_Languages.xml"));
            m_rm.setLanguage("eng");
            CLoadFile.setLanguageManager(m_rm);
            pack("Main.dat", "SampleTools", "SampleApp");
            CLoadFile.datFileName = "Main.dat";
            CLoadFile.setAlternateSearchPath(m_strPackageDir);
        }

        public void Dispose()
        {
            cleanUp();
        }

        private void cleanUp()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG", true))
            {
                if (key != null)
                {
                    key.DeleteSubKeyTree("SIT\\" + PROJECT, false);
                    key.DeleteSubKeyTree(PROJECT, false);
                }
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager", true))
            {
                if (key != null)
                {
                    key.DeleteValue("PendingFileRenameOperations", false);
                }
            }
            foreach (string strDir in new string[] { s_strInstallDir, s_strCommon + "\\SIT\\" + PROJECT, Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PROJECT, m_strPackageDir })
            {
                if (Directory.Exists(strDir))
                {
                    Directory.Delete(strDir, true);
                }
            }
        }

        /// <summary>
        /// Packs the sample the way the README's zip command does, the module data sets and folders
        /// in the given order.
        /// </summary>
        private void pack(string a_strName, params string[] a_astrModules)
        {
            string strSource = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(strSource, "011_IXRIRIOSIT")))
            {
                strSource = Path.GetDirectoryName(strSource);
            }
            strSource = Path.Combine(strSource, "011_IXRIRIOSIT", "SamplePackage");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(m_strPackageDir, a_strName))))
            {
                foreach (string strModule in a_astrModules)
                {
                    List<string> files = new List<string> { Path.Combine(strSource, strModule + ".xml") };
                    files.AddRange(Directory.GetFiles(Path.Combine(strSource, strModule)));
                    foreach (string strFile in files)
                    {
                        string strEntry = strFile.Substring(strSource.Length + 1).Replace('\\', '/');
                        zip.PutNextEntry(new ZipEntry(strEntry) { DateTime = new DateTime(2020, 1, 2, 3, 4, 6) });
                        byte[] data = File.ReadAllBytes(strFile);
                        zip.Write(data, 0, data.Length);
                    }
                }
            }
        }

        private static object moduleValue(string a_strModule, string a_strValue)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\SIT\\" + PROJECT + "\\" + a_strModule))
            {
                return key == null ? null : key.GetValue(a_strValue);
            }
        }

        [Fact]
        public void silentInstall_installsTheSamplePackage_andTheUninstallRemovesIt()
        {
            int nResult = new CNoGuiInstallation().install(new string[] { "/noGui" }, m_rm, true, false);

            Assert.Equal(0, nResult);
            Assert.True(File.Exists(s_strInstallDir + "\\readme.txt"));
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 6), File.GetLastWriteTime(s_strInstallDir + "\\SampleApp.cfg"));
            Assert.True(File.Exists(s_strInstallDir + "\\Tools\\tool.txt"));
            Assert.Equal(2, Convert.ToInt32(moduleValue("SampleApp", "VERSION")));
            Assert.Equal(s_strInstallDir, moduleValue("SampleApp", "INSTALL_PATH"));
            Assert.Equal("Extras", moduleValue("SampleTools", "TREE_POS"));
            Assert.Equal("eng", moduleValue("SampleTools", "LANGUAGE"));
            Assert.Equal("Hello", Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\SITSample\\Settings").GetValue("Greeting"));
            Assert.True(File.Exists(s_strCommon + "\\SIT\\" + PROJECT + "\\SampleTools.xml"));
            Assert.True(File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PROJECT + "\\Read me.lnk"));

            CMainUninstallation uninstallation = new CMainUninstallation(null, PROJECT, m_rm);
            uninstallation.selectAll();
            uninstallation.uninstall();

            Assert.False(File.Exists(s_strInstallDir + "\\readme.txt"));
            Assert.False(File.Exists(s_strInstallDir + "\\Tools\\tool.txt"));
            Assert.Null(moduleValue("SampleApp", "VERSION"));
            Assert.Null(Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\SITSample\\Settings"));
            Assert.False(File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PROJECT + "\\Read me.lnk"));
            Assert.Null(moduleValue("SampleTools", "VERSION"));
        }
    }
}

/*
 * Exercises the setup tool's install and uninstall engine against a sample package that is zipped
 * into a temporary folder for each test. The constructor first removes leftovers, then loads the
 * English language resources, packs SampleTools and SampleApp into Main.dat, and points
 * CLoadFile's static data file name and search path at that folder. Every engine object a test
 * builds afterwards reads that package unless the test repacks or repoints it. The tests run
 * silent, shared-project, wizard and locked-file installs and inspect the results on disk and
 * under the local machine registry, mostly through moduleValue. CLoadFile's settings are static
 * and the registry is machine-wide, so the class sits in the "SIT" xUnit collection, whose tests
 * do not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Divelements.WizardFramework;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.ResourceManager;
using IXRIRIO.SIT;
using IXRIRIO.Tests.SIT;
using IXRIRIO.TriStateTreeView;
using IXRIRIO.TurboDataSet;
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
        /// <summary>
        /// Project name shared by the SIT bookkeeping key, the project's own settings key, the
        /// common SIT folder and the start menu folder, all of which cleanUp removes.
        /// </summary>
        private const string PROJECT = "SITSample";
        private static readonly string s_strCommon = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
        /// <summary>
        /// Expected install folder, joined with backslashes; the silent-install test compares this
        /// exact string with the registered INSTALL_PATH, so its form must match what the tool
        /// writes.
        /// </summary>
        private static readonly string s_strInstallDir = CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, TPlatform.msil) + "\\IXRIRIO AG\\SITSample";
        /// <summary>
        /// Folder holding the packed .dat files; cleanUp deletes it and the constructor recreates
        /// it empty.
        /// </summary>
        private readonly string m_strPackageDir = Path.Combine(Path.GetTempPath(), "SITInstallTests");
        private readonly CLanguageResourceManager m_rm;

        public CSITInstallTests()
        {
            // Runs before setup so that a test aborted earlier cannot leave a registered project
            // behind, which would change which modules count as already installed.
            cleanUp();
            Directory.CreateDirectory(m_strPackageDir);
            m_rm = new CLanguageResourceManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SIT_Languages.xml"));
            m_rm.setLanguage("eng");
            // The language manager is set on CLoadFile statically, while each engine call below
            // also receives m_rm directly.
            CLoadFile.setLanguageManager(m_rm);
            // SampleTools is packed before SampleApp, so the engine test can show that the install
            // order follows dependencies rather than package order.
            pack("Main.dat", "SampleTools", "SampleApp");
            CLoadFile.datFileName = "Main.dat";
            // A test that packs under another name must reset datFileName and this path itself, as
            // the shared-project test does.
            CLoadFile.setAlternateSearchPath(m_strPackageDir);
        }

        public void Dispose()
        {
            cleanUp();
        }

        private void cleanUp()
        {
            // Opened writable because DeleteSubKeyTree needs write access; the key is null when
            // the tool has never registered anything.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG", true))
            {
                if (key != null)
                {
                    // Passing false for throwOnMissingSubKey makes these deletes no-ops when the
                    // keys are absent.
                    key.DeleteSubKeyTree("SIT\\" + PROJECT, false);
                    key.DeleteSubKeyTree(PROJECT, false);
                }
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager", true))
            {
                if (key != null)
                {
                    // Removes the rename list left by the locked-file test, so that test always
                    // starts from an empty list and finds exactly its own two entries.
                    key.DeleteValue("PendingFileRenameOperations", false);
                }
            }
            // Install folder, common SIT folder of copied module data sets, start menu program
            // folder, and the temporary package folder; each is deleted recursively when present.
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
            // Climbs from the test binary folder until a parent contains 011_IXRIRIOSIT; if no
            // parent does, GetDirectoryName eventually returns null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(strSource, "011_IXRIRIOSIT")))
            {
                strSource = Path.GetDirectoryName(strSource);
            }
            strSource = Path.Combine(strSource, "011_IXRIRIOSIT", "SamplePackage");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(m_strPackageDir, a_strName))))
            {
                foreach (string strModule in a_astrModules)
                {
                    // Each module contributes its data set XML followed by every file directly
                    // inside its folder of the same name; subfolders are not packed.
                    List<string> files = new List<string> { Path.Combine(strSource, strModule + ".xml") };
                    files.AddRange(Directory.GetFiles(Path.Combine(strSource, strModule)));
                    foreach (string strFile in files)
                    {
                        // Entry names are made relative to SamplePackage with forward slashes,
                        // e.g. SamplePackage\SampleApp.xml becomes SampleApp.xml.
                        string strEntry = strFile.Substring(strSource.Length + 1).Replace('\\', '/');
                        // Every entry gets the same fixed time stamp; the silent-install test
                        // checks that a copied file's last write time equals it.
                        zip.PutNextEntry(new ZipEntry(strEntry) { DateTime = new DateTime(2020, 1, 2, 3, 4, 6) });
                        byte[] data = File.ReadAllBytes(strFile);
                        zip.Write(data, 0, data.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one value from a module's SIT bookkeeping key and returns null when either the key
        /// or the value is absent, which the uninstall assertions rely on.
        /// </summary>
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
            // A result of 0 is success here; the locked-file test expects 3 from the same call.
            int nResult = new CNoGuiInstallation().install(new string[] { "/noGui" }, m_rm, true, false);

            Assert.Equal(0, nResult);
            // Files from both modules, the bookkeeping values, a settings value, the data set
            // copied to the common folder and the start menu shortcut are all checked.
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

            // Uninstalls by project name with no owner window; selectAll chooses every installed
            // module before uninstall runs.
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

        [Fact]
        public void sharedProjectInstall_installsTheModulesNotInstalledInTheSameOrANewerVersion()
        {
            // As CSIT.Main hands on /sharedProjectInstall:<dir>/Shared.dat.
            pack("Shared.dat", "SampleApp", "SampleTools");
            // Forward slash as in the argument CSIT.Main passes; GetFileName and GetDirectoryName
            // split it into the two CLoadFile settings.
            string strPath = (m_strPackageDir + "/Shared.dat");
            CLoadFile.datFileName = Path.GetFileName(strPath);
            CLoadFile.setAlternateSearchPath(Path.GetDirectoryName(strPath));
            string[] astrArgs = new string[] { "/sharedProjectInstall:" + strPath };

            Assert.Equal(0, new CNoGuiInstallation().install(astrArgs, m_rm, false, true));
            Assert.True(File.Exists(s_strInstallDir + "\\readme.txt"));
            Assert.True(File.Exists(s_strInstallDir + "\\Tools\\tool.txt"));

            File.Delete(s_strInstallDir + "\\readme.txt");
            File.Delete(s_strInstallDir + "\\Tools\\tool.txt");
            // With both files gone and SampleTools' VERSION lowered to 0, the second run
            // reinstalls only SampleTools: SampleApp is still registered in the package's version,
            // so readme.txt stays missing while tool.txt comes back.
            Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\SIT\\" + PROJECT + "\\SampleTools", true).SetValue("VERSION", 0);
            Assert.Equal(0, new CNoGuiInstallation().install(astrArgs, m_rm, false, true));
            Assert.False(File.Exists(s_strInstallDir + "\\readme.txt"));
            Assert.True(File.Exists(s_strInstallDir + "\\Tools\\tool.txt"));
        }

        [Fact]
        public void engine_buildsTheActionsOfTheSamplePackage_dependenciesFirst()
        {
            // Builds the engine from Main.dat without running it.
            CMainInstallation installation = new CMainInstallation(null, m_rm, true, true);

            // SampleTools comes first in the package but needs SampleApp.
            Assert.Equal(new string[] { "SampleApp", "SampleTools" }, installation.getInstallOrder().Select(m => m.name));
            // SampleApp has seven registry actions and SampleTools one fewer, hence the Skip(1)
            // below.
            string[] astrRegistry = Enumerable.Repeat("CRegistryInstallAction", 7).ToArray();
            Assert.Equal(new string[] { "CSaveDataSetAction", "CCopyFileAction", "CCopyFileAction" }.Concat(astrRegistry).Concat(new string[] { "CStartMenuEntry" }),
                installation.findModule("SampleApp").getInstallActions().Select(a => a.GetType().Name));
            Assert.Equal(new string[] { "CSaveDataSetAction", "CCopyFileAction" }.Concat(astrRegistry.Skip(1)),
                installation.findModule("SampleTools").getInstallActions().Select(a => a.GetType().Name));
            // 19 = SampleApp's 1 + 2 + 7 + 1 = 11 plus SampleTools' 1 + 1 + 6 = 8.
            Assert.Equal(19, installation.getInstallActionCount());
        }

        [Fact]
        public void copyFileOptions_giveTheirActions_sortedByInstallSortId()
        {
            // A module data set built in memory with only the _Info and _CopyFiles tables.
            CTurboDataSet dataSet = new CTurboDataSet();
            CTurboDataTable info = new CTurboDataTable("_Info");
            info.addColumn("Typ");
            info.addColumn("Value");
            // VERSION is given in hex, so "0x10" yields the 16 asserted below.
            foreach (string[] row in new string[][] { new[] { "PROJECT", PROJECT }, new[] { "DISPLAY_NAME", "Options" }, new[] { "VERSION", "0x10" }, new[] { "MODULE_TYPE", "Shared" }, new[] { "PLATFORM", "x86" } })
            {
                info.addRow(row);
            }
            dataSet.addTable(info);
            CTurboDataTable copyFiles = new CTurboDataTable("_CopyFiles");
            foreach (string strColumn in new[] { "FileName", "Dest", "Options", "Execute_Install", "Execute_Uninstall" })
            {
                copyFiles.addColumn(strColumn);
            }
            // Options are pipe separated; the second row shows lower case and spaces around the
            // pipe are accepted too.
            copyFiles.addRow(new[] { "setup.bat", "%INSTALL_PATH%", "TEMP_FILE|EXECUTE_INSTALL", "/s", "" });
            copyFiles.addRow(new[] { "Lib.dll", "%INSTALL_PATH%", "gac | dot_net_interop", "", "" });
            copyFiles.addRow(new[] { "data.xml", "%INSTALL_PATH%", "KEEP|TURBODATASET", "", "" });
            dataSet.addTable(copyFiles);

            CInstallationModule module = new CInstallationModule(null, dataSet, "Options", m_rm, "eng", true);

            Assert.Equal(16, module.version);
            // Actions come in install sort order, not table order: the data set save, two
            // temporary copies, the plain copy, the data set, GAC and interop actions, six
            // registry entries, then the execute action and two temporary file deletions.
            Assert.Equal(new string[] { "CSaveDataSetAction", "CCopyFileActionTemp", "CCopyFileActionTemp", "CCopyFileAction", "CTurboDataSetAction", "CGacInstallAction", "CDotNetInteropAction" }
                .Concat(Enumerable.Repeat("CRegistryInstallAction", 6)).Concat(new[] { "CExecuteAction", "CDeleteTempFileAction", "CDeleteTempFileAction" }),
                module.getInstallActions().Select(a => a.GetType().Name));
            Assert.Equal("Unknown file copy operation!", Assert.Throws<Exception>(() =>
            {
                // The REGISTER row is added inside the lambda so the assertion above saw only the
                // three valid rows; building the actions then throws a plain Exception with this
                // message.
                copyFiles.addRow(new[] { "x.dll", "%INSTALL_PATH%", "REGISTER", "", "" });
                new CInstallationModule(null, dataSet, "Options", m_rm, "eng", true).getInstallActions();
            }).Message);
        }

        [Fact]
        public void moduleChoice_followsTheDependencies()
        {
            CMainInstallation installation = new CMainInstallation(null, m_rm, true, true);
            CInstallationModule app = installation.findModule("SampleApp");
            CInstallationModule tools = installation.findModule("SampleTools");

            // Dropping the application drops the tools that need it; choosing the tools brings it.
            app.selected = false;
            // uncheckDependentModules clears modules whose dependency was unselected;
            // checkNeededModules below does the reverse and selects what a chosen module needs.
            installation.uncheckDependentModules();
            Assert.False(tools.selected);
            tools.selected = true;
            installation.checkNeededModules();
            Assert.True(app.selected);

            // Without the application the tools miss it, and the tree shows a partly chosen project.
            app.selected = false;
            // One of two modules chosen leaves the root node in the partly checked state.
            installation.afterModuleCheck();
            Assert.Equal(CTriStateTreeView.STATE_PARTLY, installation.rootNode.ImageIndex);
            Assert.Single(installation.getMissingDependencies());

            // An installed application meets the dependency only in the version asked for (2).
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\IXRIRIO AG\\SIT\\" + PROJECT + "\\SampleApp").SetValue("VERSION", 1);
            Assert.Single(installation.getMissingDependencies());
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\IXRIRIO AG\\SIT\\" + PROJECT + "\\SampleApp").SetValue("VERSION", 2);
            Assert.Empty(installation.getMissingDependencies());
            // Once the installed version meets the dependency, checkNeededModules no longer
            // reselects the application.
            installation.checkNeededModules();
            Assert.False(app.selected);
        }

        [Fact]
        public void installWizard_afterAMissingDependency_keepsTheModulePage_andTheTreesChoiceCounts()
        {
            // The tools need the application, which the package lacks.
            pack("Main.dat", "SampleTools");
            // Counters shared with the timer handler, which runs on the UI thread inside
            // Application.Run.
            int nErrors = 0;
            int nStep = 0;
            int nTicks = 0;
            bool bButtonsUsable = false;
            SITForm form = new SITForm(new string[] { "eng" }, m_rm, true);
            Wizard wizard = form.Controls.OfType<Wizard>().First();
            Control bar = wizard.Controls.OfType<FlowLayoutPanel>().First();
            // Drives the wizard every 100 ms from inside the real message loop.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // Any open form other than the wizard is treated as an error box.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                // After 600 ticks, about a minute, the handler gives up and disposes the forms,
                // which ends Application.Run; the assertion on nTicks then fails.
                if (++nTicks > 600)
                {
                    timer.Stop();
                    if (box != null)
                        box.Dispose();
                    form.Dispose();
                }
                else if (box != null)
                {
                    nErrors++;
                    box.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                }
                else if ((nStep == 0 && wizard.SelectedPage.Name == "m_ctrlInstallWelcomeWizardPage")
                    || (nStep == 1 && nErrors == 1 && wizard.SelectedPage.Name == "m_ctrlInstallModuleWizardPage"))
                {
                    // "Install all modules", then Next again on the module page without a change
                    nStep++;
                    CSITUninstallTests.clickNext(wizard);
                }
                else if (nStep == 2 && nErrors == 2 && wizard.SelectedPage.Name == "m_ctrlInstallModuleWizardPage")
                {
                    nStep++;
                    // Buttons 0 and 2 of the wizard's button bar are the ones the assertion
                    // message calls Back and Cancel.
                    bButtonsUsable = bar.Controls[0].Enabled && bar.Controls[2].Enabled;
                    CTriStateTreeView tree = wizard.Controls.Find("m_ctrlTreeView", true).OfType<CTriStateTreeView>().First();
                    // Toggling the project root by mouse changes the tree's choice so that nothing
                    // gets installed, which the final VERSION assertion confirms.
                    tree.toggleNode(tree.Nodes[0], TreeViewAction.ByMouse);
                    CSITUninstallTests.clickNext(wizard);
                }
                else if (nStep == 3 && wizard.SelectedPage is FinishPage)
                {
                    // Stopping first means no further tick runs after the finish page's Next.
                    timer.Stop();
                    CSITUninstallTests.clickNext(wizard);
                }
            };
            timer.Start();
            Application.Run(form);
            timer.Dispose();

            Assert.True(nTicks <= 600, "the wizard did not reach its finish page");
            Assert.Equal(2, nErrors);
            Assert.True(bButtonsUsable, "Back and Cancel on the module page shown again");
            Assert.Null(moduleValue("SampleTools", "VERSION"));
        }

        [Fact]
        public void lockedFile_isWrittenBesideIt_andMovedOverItAtTheRestart()
        {
            Directory.CreateDirectory(s_strInstallDir);
            // The file is held open with no sharing, so the tool cannot overwrite it and the
            // install returns 3.
            using (new FileStream(s_strInstallDir + "\\readme.txt", FileMode.Create, FileAccess.Write, FileShare.None))
            {
                Assert.Equal(3, new CNoGuiInstallation().install(new string[] { "/noGui" }, m_rm, true, false));
            }

            // The list pairs source and target: the first entry is the new file written beside the
            // locked one with a suffix after readme.txt_, the second is the target, whose leading
            // ! asks the move to replace the existing file.
            string[] astrOperations = (string[])Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager").GetValue("PendingFileRenameOperations");
            Assert.Equal(2, astrOperations.Length);
            Assert.StartsWith("\\??\\" + s_strInstallDir + "\\readme.txt_", astrOperations[0]);
            Assert.Equal("!\\??\\" + s_strInstallDir + "\\readme.txt", astrOperations[1]);
            // Substring(4) strips the \??\ prefix so the written file can be read; it holds the
            // sample's readme text.
            Assert.Contains("SIT sample application.", File.ReadAllText(astrOperations[0].Substring(4)));
        }
    }
}

/*
 * Drives the setup tool's uninstall against the machine's registry and folders. Modules are
 * registered as an install would leave them. They are then removed through the wizard, the
 * dependency logic of the uninstall object, the actions kept for later and replayed, or the
 * command-line modes. Each test starts and ends with cleanUp, which deletes the registry keys,
 * pending rename value and folders the tests use. Helpers build module data sets as XML, and a
 * WinForms timer answers the wizard and message boxes while the tool's message loop runs. The
 * tool's logs are read from the new zip files in its folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Divelements.WizardFramework;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.ResourceManager;
using IXRIRIO.SIT;
using IXRIRIO.TriStateTreeView;
using IXRIRIO.TurboDataSet;
using Microsoft.Win32;
using Xunit;

namespace IXRIRIO.Tests.SIT
{
    /// <summary>
    /// Uninstall side and command-line modes of the setup tool. The tool works on the machine's registry
    /// and on the folders Mono gives for the Windows ones ("" for the common program files, so "\SIT"),
    /// so every test sets up its own project and removes it again.
    /// </summary>
    [Collection("SIT")]
    public class CSITUninstallTests : IDisposable
    {
        /// <summary>
        /// The project the tests remove; KEEP_PROJECT stays registered where the tool must see
        /// another project.
        /// </summary>
        private const string PROJECT = "SITUninstallTest";
        private const string KEEP_PROJECT = "SITUninstallTestKeep";
        private const string SIT_KEY = "SOFTWARE\\IXRIRIO AG\\SIT";
        private const string PENDING_KEY = "SYSTEM\\CurrentControlSet\\Control\\Session Manager";
        /// <summary>
        /// The tool's folder, where each project's AddUninstallActions.xml and the log zips are
        /// looked for.
        /// </summary>
        private static readonly string s_strSitDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT";
        private readonly string m_strInstallDir = Path.Combine(Path.GetTempPath(), "SITUninstallTest");
        private readonly string m_strMenuDir = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\SITUninstallTestMenu";
        private readonly string m_strGacDir = "\\Assembly\\GAC\\SITTestAsm";
        /// <summary>
        /// Language texts for the tool; English is chosen in the constructor, so the OK and Yes
        /// buttons and the log lines match the English strings the tests look for.
        /// </summary>
        private readonly CLanguageResourceManager m_rm = new CLanguageResourceManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SIT_Languages.xml"));

        public CSITUninstallTests()
        {
            // Cleans first as well, so leftovers of an aborted run do not change the results.
            cleanUp();
            m_rm.setLanguage("eng");
            CLoadFile.setLanguageManager(m_rm);
        }

        public void Dispose()
        {
            cleanUp();
        }

        private void cleanUp()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\IXRIRIO AG"))
            {
                // With false, a missing key is no error, so cleanUp also works when nothing is
                // left to remove.
                key.DeleteSubKeyTree("SIT\\" + PROJECT, false);
                key.DeleteSubKeyTree("SIT\\" + KEEP_PROJECT, false);
                key.DeleteSubKeyTree(PROJECT, false);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PENDING_KEY))
            {
                // Drops restart renames queued by earlier tests; pendingRestartStopsTheStart
                // expects no pending restart when it begins.
                key.DeleteValue("PendingFileRenameOperations", false);
            }
            // m_strGacDir goes too, taking the assembly folders of the command-line test with it.
            foreach (string strDir in new string[] { m_strInstallDir, s_strSitDir + "\\" + PROJECT, s_strSitDir + "\\" + KEEP_PROJECT, m_strMenuDir, m_strGacDir })
            {
                if (Directory.Exists(strDir))
                {
                    Directory.Delete(strDir, true);
                }
            }
        }

        /// <summary>
        /// _Info holds display name $strName$, version 0x2, the given module type and platform
        /// msil; _Language holds the English texts for $strName$ and $strGroup$. Any extra tables
        /// follow.
        /// </summary>
        private static string dataSet(string a_strType, string a_strTables)
        {
            return "<TurboDataSet name=\"m\"><Table name=\"_Info\"><Column name=\"Typ\" /><Column name=\"Value\" />"
                + "<Row><Typ>DISPLAY_NAME</Typ><Value>$strName$</Value></Row><Row><Typ>LONG_TEXT</Typ><Value>text</Value></Row>"
                + "<Row><Typ>VERSION</Typ><Value>0x2</Value></Row><Row><Typ>MODULE_TYPE</Typ><Value>" + a_strType + "</Value></Row>"
                + "<Row><Typ>PLATFORM</Typ><Value>msil</Value></Row></Table>"
                + "<Table name=\"_Language\"><Column name=\"ID\" /><Column name=\"eng\" /><Row><ID>strName</ID><eng>Name</eng></Row><Row><ID>strGroup</ID><eng>Group</eng></Row></Table>"
                + a_strTables + "</TurboDataSet>";
        }

        /// <summary>
        /// One _Dependency row: the module needs a_strModule, with minimum version 1.
        /// </summary>
        private static string dependency(string a_strModule)
        {
            return "<Table name=\"_Dependency\"><Column name=\"Modul\" /><Column name=\"MinVersion\" /><Column name=\"DisplayName\" />"
                + "<Row><Modul>" + a_strModule + "</Modul><MinVersion>1</MinVersion><DisplayName>$strName$</DisplayName></Row></Table>";
        }

        /// <summary>
        /// Registers a module as an install leaves it: SIT registry values and the data set; the created
        /// keys and folders go to a_created.
        /// </summary>
        private void addModule(string a_strProject, string a_strModule, string a_strXml, int a_nId, string a_strTreePos, bool a_bHidden, CIUninstallActionCollection a_created)
        {
            // The last segment of each key string below is the value name, so VERSION,
            // INSTALL_PATH and the rest become values of the module's key.
            string strKey = "HKLM\\" + SIT_KEY + "\\" + a_strProject + "\\" + a_strModule + "\\";
            new CRegistryInstallAction(strKey + "VERSION", "2", "REG_DWORD", TPlatform.x86, 2, m_rm).install(a_created);
            new CRegistryInstallAction(strKey + "INSTALL_PATH", m_strInstallDir, "REG_SZ", TPlatform.x86, 2, m_rm).install(a_created);
            new CRegistryInstallAction(strKey + "HIDDEN", a_bHidden ? "1" : "0", "REG_DWORD", TPlatform.x86, 2, m_rm).install(a_created);
            new CRegistryInstallAction(strKey + "ID", a_nId.ToString(), "REG_DWORD", TPlatform.x86, 2, m_rm).install(a_created);
            new CRegistryInstallAction(strKey + "TREE_POS", a_strTreePos, "REG_SZ", TPlatform.x86, 2, m_rm).install(a_created);
            new CRegistryInstallAction(strKey + "LANGUAGE", "eng", "REG_SZ", TPlatform.x86, 2, m_rm).install(a_created);
            // readXml reads from a path, so the XML goes through a temp file that is deleted once
            // read.
            string strFile = Path.GetTempFileName();
            File.WriteAllText(strFile, a_strXml);
            CTurboDataSet set = new CTurboDataSet();
            set.readXml(strFile);
            File.Delete(strFile);
            new CSaveDataSetAction(set, a_strModule, a_strProject, m_rm, false).install(a_created);
        }

        internal static void clickNext(Wizard a_wizard)
        {
            // the button bar holds Cancel, Next/Finish, Back from the right; clicked after the timer's tick,
            // as a modal box opened inside a tick would stop the timer
            Control bar = a_wizard.Controls.OfType<FlowLayoutPanel>().First();
            a_wizard.BeginInvoke(new MethodInvoker(((Button)bar.Controls[1]).PerformClick));
        }

        private static CTurboDataTable readAddUninstallActions()
        {
            CTurboDataSet set = new CTurboDataSet();
            set.readXml(s_strSitDir + "\\" + PROJECT + "\\AddUninstallActions.xml");
            return set.getTable("_AddUninstallActions");
        }

        [Fact]
        public void uninstallWizardRemovesTheProject()
        {
            // SIT removes itself when no project is left, with a batch file on the drive root: that needs
            // Windows, so another project stays registered
            addModule(KEEP_PROJECT, "Keep", dataSet("MainApp", ""), 1, "", false, new CIUninstallActionCollection());
            CIUninstallActionCollection created = new CIUninstallActionCollection();
            // App copies app.txt and keep.txt, the latter with the KEEP option. It also writes
            // Settings\Path and adds a start menu link, all based on %INSTALL_PATH%.
            string strCopy = "<Table name=\"_CopyFiles\"><Column name=\"FileName\" /><Column name=\"Dest\" /><Column name=\"Options\" />"
                + "<Row><FileName>app.txt</FileName><Dest>%INSTALL_PATH%</Dest><Options></Options></Row>"
                + "<Row><FileName>keep.txt</FileName><Dest>%INSTALL_PATH%</Dest><Options>KEEP</Options></Row></Table>"
                + "<Table name=\"_RegKeys\"><Column name=\"Key\" /><Column name=\"Type\" /><Column name=\"Value\" />"
                + "<Row><Key>HKLM\\SOFTWARE\\IXRIRIO AG\\" + PROJECT + "\\Settings\\Path</Key><Type>REG_SZ</Type><Value>%INSTALL_PATH%</Value></Row></Table>"
                + "<Table name=\"_Startmenu\"><Column name=\"Path\" /><Column name=\"Directory\" /><Column name=\"LinkTo\" /><Column name=\"Params\" />"
                + "<Row><Path>%PROGRAMS%\\SITUninstallTestMenu\\$strName$</Path><Directory>%INSTALL_PATH%</Directory><LinkTo>app.txt</LinkTo><Params></Params></Row></Table>";
            addModule(PROJECT, "App", dataSet("MainApp", strCopy), 1, "", false, created);
            // Tool needs App and sits under the $strGroup$ tree position, which the language table
            // turns into Group.
            addModule(PROJECT, "Tool", dataSet("Module", dependency("App")), 2, "$strGroup$", false, created);
            // Writes the value the _RegKeys row names, as the install would have.
            new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\" + PROJECT + "\\Settings\\Path", m_strInstallDir, "REG_SZ", TPlatform.msil, 2, m_rm).install(created);
            // The copied files and the link are made directly, as addModule writes only registry
            // values and data sets.
            Directory.CreateDirectory(m_strInstallDir);
            File.WriteAllText(m_strInstallDir + "\\app.txt", "app");
            File.WriteAllText(m_strInstallDir + "\\keep.txt", "keep");
            Directory.CreateDirectory(m_strMenuDir);
            File.WriteAllText(m_strMenuDir + "\\Name.lnk", "link");
            // Writes the created entries to the project's AddUninstallActions.xml;
            // readAddUninstallActions reads this file back in another test.
            CAddUninstallManager.addUninstallActions(created, PROJECT);
            // Log zips already present are noted so the one this run adds can be singled out.
            string[] astrZipsBefore = Directory.GetFiles(s_strSitDir, "*.zip");

            string strTreeText = null;
            int nTicks = 0;
            Timer timer = new Timer();
            timer.Interval = 100;
            // Runs on the UI thread while CSIT.Main pumps messages, so it can read and click the
            // tool's forms.
            timer.Tick += delegate
            {
                // 600 ticks at 100 ms is about a minute; then every form is disposed so Main
                // returns and the nTicks assertion fails.
                if (++nTicks > 600)
                {
                    timer.Stop();
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                        open.Dispose();
                    return;
                }
                // Any open form that is not the tool's own is taken as a message box.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is CSUTForm));
                if (box != null)
                {
                    // the confirmation before the uninstall
                    box.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    return;
                }
                CSUTForm form = Application.OpenForms.OfType<CSUTForm>().FirstOrDefault();
                if (form == null)
                    return;
                Wizard wizard = form.Controls.OfType<Wizard>().First();
                if (wizard.SelectedPage.Name == "m_ctrlUninstallWelcomeWizardPage")
                {
                    TreeView tree = wizard.Controls.Find("m_ctrlTreeView", true).OfType<TreeView>().First();
                    // Root text, then each child's text with its child count; Name|Name0|Group1
                    // means App has no children and Group holds Tool.
                    strTreeText = tree.Nodes[0].Text + "|" + string.Join("|", tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text + n.Nodes.Count));
                    wizard.Controls.Find("m_ctrlCompleteUninstallRadioButton", true).OfType<RadioButton>().First().Checked = true;
                    clickNext(wizard);
                }
                else if (wizard.SelectedPage is FinishPage)
                {
                    // Stopped before the final click so no tick runs once the wizard closes.
                    timer.Stop();
                    clickNext(wizard);
                }
            };
            timer.Start();
            string strCurrentDirectory = Environment.CurrentDirectory;
            // Set to the root for the run and restored in finally, even if Main throws.
            Environment.CurrentDirectory = "/";
            int nResult;
            try
            {
                nResult = CSIT.Main(new string[] { "eng", "-rem:" + PROJECT });
            }
            finally
            {
                Environment.CurrentDirectory = strCurrentDirectory;
                timer.Dispose();
            }

            Assert.Equal(0, nResult);
            Assert.True(nTicks <= 600, "the wizard did not reach its finish page");
            Assert.Equal("Name|Name0|Group1", strTreeText);
            Assert.False(File.Exists(m_strInstallDir + "\\app.txt"));
            // keep.txt stays because of its KEEP option.
            Assert.True(File.Exists(m_strInstallDir + "\\keep.txt"));
            Assert.False(File.Exists(m_strMenuDir + "\\Name.lnk"));
            Assert.False(Directory.Exists(s_strSitDir + "\\" + PROJECT));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG"))
            {
                Assert.Null(key.OpenSubKey(PROJECT));
                Assert.Null(key.OpenSubKey("SIT\\" + PROJECT));
                // The kept project's registration is untouched.
                Assert.NotNull(key.OpenSubKey("SIT\\" + KEEP_PROJECT));
            }
            // Single: exactly one new log zip is expected from this uninstall.
            string strZip = Directory.GetFiles(s_strSitDir, "*.zip").Except(astrZipsBefore).Single();
            using (ZipFile zip = new ZipFile(strZip))
            {
                // The log is the first entry of the zip.
                string strLog = new StreamReader(zip.GetInputStream(zip[0])).ReadToEnd();
                Assert.Contains("uninstall of Module App end.", strLog);
                Assert.Contains("uninstall of Module Tool end.", strLog);
                // the tool needs the application, so it goes first
                Assert.True(strLog.IndexOf("uninstall of Module Tool begin") < strLog.IndexOf("uninstall of Module App begin"));
            }
            File.Delete(strZip);
        }

        [Fact]
        public void dependentModulesStayConsistent()
        {
            CIUninstallActionCollection created = new CIUninstallActionCollection();
            // App needs Shared and Tool needs App; Shared is hidden, so only App and Tool appear
            // as nodes.
            addModule(PROJECT, "App", dataSet("MainApp", dependency("Shared")), 1, "", false, created);
            addModule(PROJECT, "Tool", dataSet("Module", dependency("App")), 2, "", false, created);
            addModule(PROJECT, "Shared", dataSet("Shared", ""), 3, "", true, created);
            CMainUninstallation uninstall = new CMainUninstallation(null, PROJECT, m_rm);
            // Each digit is the ImageIndex of App, Tool and Shared, in that order.
            Func<string> states = () => CSITUninstallTests.states(uninstall, "App", "Tool", "Shared");

            Assert.False(uninstall.isSingleUninstall());
            Assert.Equal(2, uninstall.rootNode.Nodes.Count);
            // With nothing checked there is nothing to do.
            Assert.Equal(0, uninstall.getUninstallActionCount());
            // removing the application that the kept tool needs is taken back
            TreeNode app = uninstall.rootNode.Nodes[0];
            app.ImageIndex = CTriStateTreeView.STATE_CHECKED;
            uninstall.checkUnusedModules();
            Assert.Equal("111", states());
            // without the tool, the application goes, and with it the hidden shared module it used
            uninstall.rootNode.Nodes[1].ImageIndex = CTriStateTreeView.STATE_CHECKED;
            uninstall.checkUnusedModules();
            // Checked again now that Tool is checked too; this time the check holds.
            app.ImageIndex = CTriStateTreeView.STATE_CHECKED;
            uninstall.checkUnusedModules();
            // Only after afterModuleCheck does the string show all three alike and the root
            // checked.
            uninstall.afterModuleCheck();
            Assert.Equal("222", states());
            Assert.Equal(CTriStateTreeView.STATE_CHECKED, uninstall.rootNode.ImageIndex);
            // keeping the tool keeps what it needs, all the way down
            uninstall.rootNode.Nodes[1].ImageIndex = CTriStateTreeView.STATE_UNCHECKED;
            uninstall.uncheckNeededModules();
            uninstall.afterModuleCheck();
            Assert.Equal("111", states());
            // selectAll checks every module, the hidden one included.
            uninstall.selectAll();
            Assert.Equal("222", states());
            // three data set saves and 8 steps each
            Assert.Equal(3 * (1 + 8), uninstall.getUninstallActionCount());
        }

        private static string states(CMainUninstallation a_uninstall, params string[] a_astrModules)
        {
            // hidden modules keep their node outside the tree, so the nodes are taken from the modules
            System.Collections.IEnumerable modules = (System.Collections.IEnumerable)typeof(CMainUninstallation).GetField("m_modules", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(a_uninstall);
            // First throws if a name has no module, so a wrong name fails the test.
            return string.Join("", a_astrModules.Select(n => modules.Cast<CUninstallModule>().First(m => m.name == n).treeNode.ImageIndex.ToString()));
        }

        [Fact]
        public void uninstallActionsSortByTheirIds()
        {
            CIUninstallActionCollection actions = new CIUninstallActionCollection();
            // Eight actions of seven kinds are added out of order; each reports its own
            // uninstallSortId.
            actions.Add(new CSaveDataSetAction(new CTurboDataSet(), "m", PROJECT, m_rm, false));
            actions.Add(new CDirectoryCreatedAction("a", "\\x", m_rm));
            actions.Add(new CCopyFileAction("first.txt", "\\x", "m", m_rm, false, TPlatform.msil));
            actions.Add(new CRegistryKeyCreatedAction("HKLM\\SOFTWARE", "k", m_rm, TPlatform.x86));
            actions.Add(new CStartMenuEntry(null, "\\m\\l", "\\x", "f", "", "", 0, m_rm, TPlatform.msil));
            actions.Add(new CRegistryInstallAction("HKLM\\SOFTWARE\\k\\v", "1", "REG_DWORD", TPlatform.x86, 1, m_rm));
            actions.Add(new CCopyFileAction("second.txt", "\\x", "m", m_rm, false, TPlatform.msil));
            actions.Add(new CDotNetInteropAction("i.dll", "\\x", m_rm, TPlatform.msil));
            // After sorting the ids rise. The two copy actions share 1000 and keep the order they
            // were added in, so first.txt lands at index 3.
            actions.sort();
            Assert.Equal(new[] { 0, 500, 600, 1000, 1000, 10000, 11000, 12000 }, actions.Cast<IUninstallAction>().Select(a => a.uninstallSortId));
            Assert.Equal("first.txt", ((CCopyFileAction)actions[3]).fileName);
        }

        [Fact]
        public void deferredActionsAreKeptAndReplayed()
        {
            // Two install folders: Empty with nothing in it, and Full holding f.txt.
            Directory.CreateDirectory(s_strSitDir);
            Directory.CreateDirectory(m_strInstallDir + "\\Empty");
            Directory.CreateDirectory(m_strInstallDir + "\\Full");
            File.WriteAllText(m_strInstallDir + "\\Full\\f.txt", "f");
            CIUninstallActionCollection created = new CIUninstallActionCollection();
            // 0x10 is parsed as hex and stored as DWORD 16, checked below.
            new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\" + PROJECT + "\\Empty\\v", "0x10", "REG_DWORD", TPlatform.msil, 1, m_rm).install(created);
            new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\" + PROJECT + "\\Full\\v", "x", "REG_SZ", TPlatform.x64, 1, m_rm).install(created);
            // PROJECT and Empty come from the first install; the second adds only Full, as PROJECT
            // exists by then.
            Assert.Equal(new[] { PROJECT, "Empty", "Full" }, created.Cast<CRegistryKeyCreatedAction>().Select(a => a.newKey));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\" + PROJECT + "\\Empty"))
            {
                Assert.Equal(16, key.GetValue("v"));
            }
            // The Empty value is uninstalled again, leaving its key without values.
            new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\" + PROJECT + "\\Empty\\v", "", "REG_DWORD", TPlatform.msil, 1, m_rm).uninstall();
            created.Add(new CDirectoryCreatedAction("Empty", m_strInstallDir, m_rm));
            created.Add(new CDirectoryCreatedAction("Full", m_strInstallDir, m_rm));
            created.Add(new CCopyFileAction("f.txt", m_strInstallDir, "m", m_rm, false, TPlatform.msil));
            CAddUninstallManager.addUninstallActions(created, PROJECT);
            // the project folder was made for the file and is remembered as well
            Assert.Equal(6, readAddUninstallActions().getRowCount());
            // Registry rows carry the key name with the action's platform, so the x64 one reads
            // Full:@x64.
            Assert.Equal("Full:@x64", readAddUninstallActions().getItem("Param2", 2));

            // another project is installed: what could not be removed is kept for later
            addModule(KEEP_PROJECT, "Keep", dataSet("MainApp", ""), 1, "", false, new CIUninstallActionCollection());
            // With another project installed, what can go now is removed and the rest stays in the
            // file.
            CAddUninstallManager.uninstallPossibleActions(PROJECT);
            Assert.False(Directory.Exists(m_strInstallDir + "\\Empty"));
            CTurboDataTable left = readAddUninstallActions();
            Assert.Equal(new[] { PROJECT + ":@msil", "Full:@x64", "Full", PROJECT }, Enumerable.Range(0, left.getRowCount()).Select(i => left.getItem("Param2", i)));

            // the last project is gone: the remembered folders that will be empty are deleted at restart
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\" + PROJECT + "\\Full", true))
            {
                // The Full key loses its value and the kept project is removed, so no project of
                // this test is left.
                key.DeleteValue("v");
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SIT_KEY, true))
            {
                key.DeleteSubKeyTree(KEEP_PROJECT);
            }
            // f.txt is marked for deletion at restart.
            CMoveFileEx.DeleteFile(m_strInstallDir + "\\Full\\f.txt");
            // Read before the second pass to choose which of the two outcomes below to check.
            bool bOthers = CSITRegistry.anyProjectsInstalled();
            CAddUninstallManager.uninstallPossibleActions(PROJECT);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG"))
            {
                Assert.Null(key.OpenSubKey(PROJECT));
            }
            if (bOthers)
            {
                // projects of this machine outside the test keep the rest for later
                Assert.Equal("Full", readAddUninstallActions().getItem("Param2", 0));
            }
            else
            {
                Assert.False(File.Exists(s_strSitDir + "\\" + PROJECT + "\\AddUninstallActions.xml"));
                // Full is only empty once f.txt goes at restart, so the folder itself is marked
                // for deletion at restart.
                Assert.True(CMoveFileEx.willBeDeleted(m_strInstallDir + "\\Full"));
            }
        }

        [Fact]
        public void pendingRestartStopsTheStart()
        {
            // cleanUp removed PendingFileRenameOperations, so nothing is pending yet.
            Assert.False(CMoveFileEx.isRestartPending());
            CMoveFileEx.MoveFileEx("\\a_new", "\\a");
            CMoveFileEx.DeleteFile("\\b");
            // The lookup ignores case, so \B finds the delete queued for \b; a_new is a rename
            // source, not a delete.
            Assert.True(CMoveFileEx.willBeDeleted("\\B"));
            Assert.False(CMoveFileEx.willBeDeleted("\\a_new"));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PENDING_KEY))
            {
                // Entries carry the \??\ prefix; the rename is its source followed by its target
                // marked with a leading !, then comes the delete of \b.
                Assert.Equal(new[] { "\\??\\\\a_new", "!\\??\\\\a", "\\??\\\\b" }, ((string[])key.GetValue("PendingFileRenameOperations")).Take(3));
            }
            // With a restart pending, Main returns 3, here without a window.
            Assert.Equal(3, CSIT.Main(new string[] { "deu", "/noGui" }));

            // with a window the user is asked; leaving resets the start flag
            CSIT.setRunning();
            Timer timer = new Timer();
            // Answers the first open form with Yes and stops; until a form is open each tick does
            // nothing.
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms)
                {
                    box.Controls.OfType<Button>().First(b => b.Text == "Yes").PerformClick();
                    timer.Stop();
                    break;
                }
            };
            timer.Start();
            Assert.Equal(3, CSIT.Main(new string[] { "eng" }));
            timer.Dispose();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\IXRIRIO AG"))
            {
                Assert.Equal(0, key.GetValue("SITStart"));
            }
        }

        [Fact]
        public void commandLineModesReturnTheirCodes()
        {
            // a cached assembly without references is deleted at restart, one with a reference stays
            string strVersion1 = m_strGacDir + "\\1.0.0.0__0123456789abcdef";
            string strVersion2 = m_strGacDir + "\\2.0.0.0__0123456789abcdef";
            foreach (string strDir in new[] { strVersion1, strVersion2 })
            {
                Directory.CreateDirectory(strDir);
                File.WriteAllText(strDir + "\\SITTestAsm.dll", "");
                File.WriteAllText(strDir + "\\__AssemblyInfo__.ini", "[AssemblyInfo]\r\nDisplayName=SITTestAsm, Version=" + strDir.Substring(strDir.LastIndexOf('\\') + 1, 7) + ", Culture=neutral, PublicKeyToken=0123456789abcdef\r\n");
            }
            // Only version 2 gets a references file, so only it counts as referenced.
            File.WriteAllText(strVersion2 + "\\__References__.ini", "{2ec93463-b0c3-45e1-8364-327e96aea856}|P_M|Installed by IXRIRIO\r\n");
            Assert.Equal(0, CSIT.Main(new string[] { "-refDel", "SITTestAsm" }));
            Assert.True(CMoveFileEx.willBeDeleted(strVersion1 + "\\SITTestAsm.dll"));
            Assert.True(CMoveFileEx.willBeDeleted(strVersion1));
            Assert.False(CMoveFileEx.willBeDeleted(strVersion2));
            // The assembly's own folder stays, as version 2 is still in it.
            Assert.False(CMoveFileEx.willBeDeleted(m_strGacDir));

            Directory.CreateDirectory(s_strSitDir);
            string[] astrZipsBefore = Directory.GetFiles(s_strSitDir, "*.zip");
            // Run once with GAC and once with a folder path; the logs of both runs are gathered
            // from the new zips.
            Assert.Equal(0, CSIT.Main(new string[] { "-dotNetInteropUnreg", "SITTestAsm.dll", "GAC", "M", "P" }));
            Assert.Equal(0, CSIT.Main(new string[] { "-dotNetInteropUnreg", "SITTestAsm.dll", strVersion1, "M", "P" }));
            string[] astrZips = Directory.GetFiles(s_strSitDir, "*.zip").Except(astrZipsBefore).ToArray();
            string strLogs = "";
            foreach (string strZip in astrZips)
            {
                using (ZipFile zip = new ZipFile(strZip))
                {
                    strLogs += new StreamReader(zip.GetInputStream(zip[0])).ReadToEnd();
                }
                File.Delete(strZip);
            }
            // The dll is an empty file; it is loaded from the given folder and the failure is
            // logged, while Main still returned 0 above.
            Assert.Contains("loading assembly: " + strVersion1 + "\\SITTestAsm.dll", strLogs);
            Assert.Contains("unregistering .NET interop exception", strLogs);
        }
    }
}

/*
 * Represents one install module built from a data set. The constructor reads the _Info, _Language
 * and _Dependency tables and resolves the install folder. createInstallActions turns the
 * _CopyFiles, _RegKeys and _Startmenu tables into actions. It then appends the saving of the data
 * set and six registry values under the module's key. The result is cached and sorted stably by
 * installSortId. install hands each action the install path, reports progress before running it,
 * and passes the shared uninstall collection to it. A final report carries the "finished" text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IXRIRIO.ResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// One module of the install package. The constructor reads the module's data set; install
    /// turns its tables into install actions (the counterparts of what CUninstallModule builds
    /// from the same data set), runs them in installSortId order and collects the uninstall
    /// actions they report.
    /// </summary>
    public class CInstallationModule : CInstallObject
    {
        /// <summary>
        /// Parsed from MODULE_TYPE regardless of case; any other value makes the constructor throw.
        /// </summary>
        public enum TModuleType
        {
            Module = 0,
            MainApp = 1,
            Shared = 2,
        }

        /// <summary>
        /// The module's data set. It is read by the constructor and by createInstallActions, and
        /// saved by CSaveDataSetAction.
        /// </summary>
        private CTurboDataSet m_dataSet;
        /// <summary>
        /// m_rmMainApp supplies the installer's own texts, such as strFinish and the action texts.
        /// m_rm comes from the module's _Language table and stays null when that table is missing.
        /// </summary>
        private CLanguageResourceManager m_rmMainApp;
        private CLanguageResourceManager m_rm;
        /// <summary>
        /// Passed only to the start menu actions.
        /// </summary>
        private Control m_invokeControl;
        /// <summary>
        /// Passed only to CExecuteAction.
        /// </summary>
        private bool m_bNoGui;
        private string m_strProjectName;
        private string m_strName;
        private string m_strLanguage;
        /// <summary>
        /// Written to the registry as VERSION (REG_DWORD) and passed to every registry action.
        /// </summary>
        private int m_nVersion;
        private int m_nId;
        private bool m_bHidden;
        private string m_strTreePos;
        private string m_strInstallPath;
        private TModuleType m_type;
        private TPlatform m_platform;
        private string m_strLongText;
        /// <summary>
        /// Starts as an empty array, so dependentModules is never null even without a _Dependency
        /// table.
        /// </summary>
        private CModulInfo[] m_dependentModules = new CModulInfo[0];
        /// <summary>
        /// Stays null until the first call to getInstallActions. After that the list is reused, so
        /// a later setLanguage does not change the LANGUAGE or TREE_POS values already placed in
        /// its registry actions.
        /// </summary>
        private List<IInstallAction> m_installActions;
        /// <summary>
        /// Receives the uninstall actions that each action reports from its install call.
        /// </summary>
        private CIUninstallActionCollection m_addUninstallActions = new CIUninstallActionCollection();
        /// <summary>
        /// Defaults to true. While false, install does nothing and getInstallStepsCount returns 0.
        /// </summary>
        private bool m_bSelected = true;
        private TreeNode m_treeNode;

        public CInstallationModule(Control a_invokeControl, CTurboDataSet a_dataSet, string a_strModuleName, CLanguageResourceManager a_rm, string a_strLanguage, bool a_bNoGui)
        {
            CInstallLog.writeLogLine("Constructor of CInstallationModule() begin. a_strModuleName=" + a_strModuleName);
            m_invokeControl = a_invokeControl;
            m_dataSet = a_dataSet;
            m_strName = a_strModuleName;
            m_rmMainApp = a_rm;
            m_bNoGui = a_bNoGui;

            // PROJECT is required because it forms both the registry key and the default install
            // folder.
            CInfoClass info = new CInfoClass(m_dataSet.getTable("_Info"));
            m_strProjectName = info.getRawString("PROJECT");
            if (m_strProjectName == "")
            {
                throw new Exception("Module " + m_strName + " names no PROJECT.");
            }

            // The _Language table is optional. Without it, m_rm stays null and the texts are read
            // without a module resource manager.
            CTurboDataTable tableLanguage = m_dataSet.getTable("_Language");
            if (tableLanguage != null)
            {
                m_rm = new CLanguageResourceManager(tableLanguage);
            }
            // setLanguage needs m_dataSet and m_rm, so it must run after they are set. It fills
            // m_strDisplayName, which the closing log line uses.
            setLanguage(a_strLanguage);

            m_nVersion = info.getInt("VERSION");
            // Both the module type and the platform are compared in lower case, so "MainApp" and
            // "MAINAPP" both match.
            switch (info.getRawString("MODULE_TYPE").ToLowerInvariant())
            {
                case "module":
                    m_type = TModuleType.Module;
                    break;
                case "mainapp":
                    m_type = TModuleType.MainApp;
                    break;
                case "shared":
                    m_type = TModuleType.Shared;
                    break;
                default:
                    throw new Exception("Unknown MODULE_TYPE");
            }
            // The platform chooses which Program Files folder resolvePath uses and is passed on to
            // most actions.
            switch (info.getRawString("PLATFORM").ToLowerInvariant())
            {
                case "x86":
                    m_platform = TPlatform.x86;
                    break;
                case "x64":
                    m_platform = TPlatform.x64;
                    break;
                case "msil":
                    m_platform = TPlatform.msil;
                    break;
                default:
                    throw new Exception("Unknown PLATFORM");
            }
            // ID and HIDDEN are optional and default to 0.
            m_nId = info.getRawString("ID") == "" ? 0 : info.getInt("ID");
            // Any nonzero HIDDEN value, such as "2", hides the module.
            m_bHidden = info.getRawString("HIDDEN") != "" && info.getInt("HIDDEN") != 0;

            // An installed module keeps its folder; otherwise INSTALL_PATH of the data set is used.
            m_strInstallPath = CSITRegistry.getInstalledPath(m_strProjectName, m_strName);
            // A missing or empty registered path falls back to INSTALL_PATH.
            if (m_strInstallPath == null || m_strInstallPath == "")
            {
                m_strInstallPath = resolvePath(info.getRawString("INSTALL_PATH"));
            }

            // Each dependency row gives a module name, a minimum version (int.Parse throws on text
            // that is not a number) and a display name localized through m_rm.
            CTurboDataTable dependencyTable = m_dataSet.getTable("_Dependency");
            if (dependencyTable != null)
            {
                List<CModulInfo> dependentModules = new List<CModulInfo>();
                for (int i = 0; i < dependencyTable.getRowCount(); i++)
                {
                    CModulInfo modInfo = new CModulInfo();
                    modInfo.strModuleName = dependencyTable.getItem("Modul", i);
                    modInfo.nVersion = int.Parse(dependencyTable.getItem("MinVersion", i));
                    modInfo.strDisplayName = CInfoClass.lstring(dependencyTable.getItem("DisplayName", i), m_rm);
                    dependentModules.Add(modInfo);
                }
                m_dependentModules = dependentModules.ToArray();
            }
            CInstallLog.writeLogLine("Constructor of CInstallationModule() end. m_strDisplayName=" + m_strDisplayName + " m_nVersion=" + m_nVersion.ToString() + " MODULE_TYPE=" + m_type.ToString() + " PLATFORM=" + m_platform.ToString());
        }

        /// <summary>
        /// Sets the language of the module's texts and of the LANGUAGE value written to the
        /// registry.
        /// </summary>
        public void setLanguage(string a_strLanguage)
        {
            // The language is set on m_rm before the strings are read, so the strings come back in
            // the new language.
            m_strLanguage = a_strLanguage;
            if (m_rm != null)
            {
                m_rm.setLanguage(a_strLanguage);
            }
            CInfoClass info = new CInfoClass(m_dataSet.getTable("_Info"));
            m_strDisplayName = info.getString("DISPLAY_NAME", m_rm);
            m_strLongText = info.getString("LONG_TEXT", m_rm);
            // TREE_POS is the folder path of the module in the tree ("" = below the root).
            m_strTreePos = info.getString("TREE_POS", m_rm);
        }

        /// <summary>
        /// An empty path becomes a folder named after the project under %PROGRAM_FILES%. The
        /// placeholders are then replaced case-sensitively: %PROGRAM_FILES% by the folder for
        /// m_platform, and %COMMON_PROGRAMM_FILES% by the common program files folder of the
        /// running process.
        /// </summary>
        private string resolvePath(string a_strPath)
        {
            if (a_strPath == "")
            {
                a_strPath = "%PROGRAM_FILES%\\IXRIRIO AG\\" + m_strProjectName;
            }
            return a_strPath.Replace("%PROGRAM_FILES%", CNative.getFolderPath(Environment.SpecialFolder.ProgramFiles, m_platform)).Replace(
                "%COMMON_PROGRAMM_FILES%", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
        }

        /// <summary>
        /// The install actions of the module, built once from its tables and sorted by
        /// installSortId; actions with the same id keep the order of the tables.
        /// </summary>
        public IInstallAction[] getInstallActions()
        {
            if (m_installActions == null)
            {
                m_installActions = createInstallActions();
            }
            // ToArray returns a copy, so callers cannot reorder or change the cached list.
            return m_installActions.ToArray();
        }

        private List<IInstallAction> createInstallActions()
        {
            List<IInstallAction> actions = new List<IInstallAction>();
            // The SITTemp folder under the running process's Program Files folder. It becomes the
            // working folder for temporary files and shared project files.
            string strTempDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\SITTemp";

            CTurboDataTable copyFilesTable = m_dataSet.getTable("_CopyFiles");
            if (copyFilesTable != null)
            {
                for (int i = 0; i < copyFilesTable.getRowCount(); i++)
                {
                    string strFileName = copyFilesTable.getItem("FileName", i);
                    string strDest = copyFilesTable.getItem("Dest", i);
                    bool bInstallInGac = false;
                    bool bInstallInterop = false;
                    bool bRegisterComServer = false;
                    bool bKeep = false;
                    bool bCreateTurboDataSetFile = false;
                    bool bIsTempFile = false;
                    string strExecuteInstall = null;
                    string strExecuteUninstall = null;
                    bool bIsSharedProjectInstallation = false;
                    // Options are separated by '|', then trimmed and upper-cased, and empty pieces
                    // are skipped. For example, "gac| KEEP" sets bInstallInGac and bKeep. An
                    // unknown option throws, and no actions are built. The Execute_Install and
                    // Execute_Uninstall columns are read only when their option is present.
                    foreach (string option in copyFilesTable.getItem("Options", i).Split('|'))
                    {
                        switch (option.ToUpperInvariant().Trim())
                        {
                            case "": break;
                            case "GAC":
                                bInstallInGac = true;
                                break;
                            case "DOT_NET_INTEROP":
                                bInstallInterop = true;
                                break;
                            case "COM_SERVER":
                                bRegisterComServer = true;
                                break;
                            case "KEEP":
                                bKeep = true;
                                break;
                            case "TURBODATASET":
                                bCreateTurboDataSetFile = true;
                                break;
                            case "TEMP_FILE":
                                bIsTempFile = true;
                                break;
                            case "EXECUTE_INSTALL":
                                strExecuteInstall = copyFilesTable.getItem("Execute_Install", i);
                                break;
                            case "EXECUTE_UNINSTALL":
                                strExecuteUninstall = copyFilesTable.getItem("Execute_Uninstall", i);
                                break;
                            case "SHARED_PROJECT_INSTALLATION":
                                bIsSharedProjectInstallation = true;
                                break;
                            default:
                                throw new Exception("Unknown file copy operation!");
                        }
                    }

                    // Temporary files, assemblies for the GAC and shared project packages are
                    // staged in SITTemp, which CDeleteTempFileAction empties as the last step.
                    if (bIsTempFile || bIsSharedProjectInstallation || bInstallInGac)
                    {
                        // Staged files go to the temp folder without a destination, and KEEP has
                        // no effect on them.
                        actions.Add(new CCopyFileActionTemp(strFileName, m_strName, m_rmMainApp));
                        actions.Add(new CDeleteTempFileAction(strFileName, m_rmMainApp));
                    }
                    else
                    {
                        actions.Add(new CCopyFileAction(strFileName, strDest, m_strName, m_rmMainApp, bKeep, m_platform));
                    }
                    // For temporary and shared project files, the execute and shared project
                    // actions use SITTemp rather than the Dest column.
                    if (bIsTempFile || bIsSharedProjectInstallation)
                    {
                        strDest = strTempDir;
                    }
                    if (strExecuteInstall != null || strExecuteUninstall != null)
                    {
                        // One execute action covers both commands; either command alone is enough
                        // to create it.
                        actions.Add(new CExecuteAction(strDest, strFileName, strExecuteInstall, strExecuteUninstall, m_rmMainApp, m_platform, m_bNoGui));
                    }
                    if (bIsSharedProjectInstallation)
                    {
                        actions.Add(new CSharedProjectInstallAction(strTempDir, strFileName, m_platform, m_rmMainApp));
                    }
                    // Temporary and shared project files get no GAC, interop, COM or data set
                    // actions, even when those options are also listed.
                    if (bIsTempFile || bIsSharedProjectInstallation)
                    {
                        continue;
                    }
                    if (bInstallInGac)
                    {
                        actions.Add(new CGacInstallAction(strFileName, m_strProjectName, m_strName, m_rmMainApp));
                    }
                    if (bInstallInterop)
                    {
                        // For an assembly in the GAC, the interop action identifies it by module
                        // and project name; otherwise it identifies it by its destination folder.
                        if (bInstallInGac)
                        {
                            actions.Add(new CDotNetInteropAction(strFileName, m_strName, m_strProjectName, m_rmMainApp, m_platform));
                        }
                        else
                        {
                            actions.Add(new CDotNetInteropAction(strFileName, strDest, m_rmMainApp, m_platform));
                        }
                    }
                    if (bRegisterComServer)
                    {
                        actions.Add(new CRegsiterComServerAction(strFileName, strDest, m_rmMainApp, m_platform));
                    }
                    if (bCreateTurboDataSetFile)
                    {
                        actions.Add(new CTurboDataSetAction(strFileName, strDest, m_strName, m_rmMainApp, m_platform));
                    }
                }
            }

            CTurboDataTable registryTable = m_dataSet.getTable("_RegKeys");
            if (registryTable != null)
            {
                for (int i = 0; i < registryTable.getRowCount(); i++)
                {
                    // Each registry row becomes one action that uses the module's platform and
                    // version.
                    actions.Add(new CRegistryInstallAction(registryTable.getItem("Key", i), registryTable.getItem("Value", i), registryTable.getItem("Type", i), m_platform, m_nVersion, m_rmMainApp));
                }
            }

            CTurboDataTable startMenuTable = m_dataSet.getTable("_Startmenu");
            if (startMenuTable != null)
            {
                for (int i = 0; i < startMenuTable.getRowCount(); i++)
                {
                    string strIconPath = "";
                    int nIconIndex = 0;
                    // IconPath is an optional column. IconIndex is read only when IconPath exists,
                    // an empty index means 0, and any other text is parsed with Int32.Parse, which
                    // throws if it is not a number.
                    if (startMenuTable.containsColumn("IconPath"))
                    {
                        strIconPath = startMenuTable.getItem("IconPath", i);
                        string strIconIndex = startMenuTable.getItem("IconIndex", i);
                        if (strIconIndex != "")
                        {
                            nIconIndex = Int32.Parse(strIconIndex);
                        }
                    }
                    actions.Add(new CStartMenuEntry(m_invokeControl, CInfoClass.lstring(startMenuTable.getItem("Path", i), m_rm), startMenuTable.getItem("Directory", i),
                        startMenuTable.getItem("LinkTo", i), startMenuTable.getItem("Params", i), strIconPath, nIconIndex, m_rmMainApp, m_platform));
                }
            }

            // The data set that CUninstallModule reads back, and the values CSITRegistry and the
            // uninstaller read (the same six that CUninstallModule clears).
            actions.Add(new CSaveDataSetAction(m_dataSet, m_strName, m_strProjectName, m_rmMainApp, false));
            // These values are always written with TPlatform.x86, whatever the module's platform
            // is.
            string strKey = "HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + m_strProjectName + "\\" + m_strName + "\\";
            actions.Add(new CRegistryInstallAction(strKey + "VERSION", m_nVersion.ToString(), "REG_DWORD", TPlatform.x86, m_nVersion, m_rmMainApp));
            actions.Add(new CRegistryInstallAction(strKey + "INSTALL_PATH", m_strInstallPath, "REG_SZ", TPlatform.x86, m_nVersion, m_rmMainApp));
            actions.Add(new CRegistryInstallAction(strKey + "HIDDEN", m_bHidden ? "1" : "0", "REG_DWORD", TPlatform.x86, m_nVersion, m_rmMainApp));
            actions.Add(new CRegistryInstallAction(strKey + "ID", m_nId.ToString(), "REG_DWORD", TPlatform.x86, m_nVersion, m_rmMainApp));
            actions.Add(new CRegistryInstallAction(strKey + "TREE_POS", m_strTreePos, "REG_SZ", TPlatform.x86, m_nVersion, m_rmMainApp));
            actions.Add(new CRegistryInstallAction(strKey + "LANGUAGE", m_strLanguage, "REG_SZ", TPlatform.x86, m_nVersion, m_rmMainApp));

            // A stable sort: List.Sort is not stable, so the table order breaks ties.
            List<IInstallAction> sorted = new List<IInstallAction>(actions);
            sorted.Sort(delegate(IInstallAction a_first, IInstallAction a_second)
            {
                int nCompare = a_first.installSortId.CompareTo(a_second.installSortId);
                // Ties are broken by position in the unsorted list. For example, two actions with
                // the same id at positions 2 and 7 keep that order.
                return nCompare != 0 ? nCompare : actions.IndexOf(a_first).CompareTo(actions.IndexOf(a_second));
            });
            return sorted;
        }

        /// <summary>
        /// One step per action; the closing report carries the last value. An unselected module
        /// has no steps.
        /// </summary>
        internal override int getInstallStepsCount()
        {
            if (!m_bSelected)
            {
                return 0;
            }
            // install sets m_nInstallSteps to this count but reports one more time for the finish.
            // With 3 actions, the reports carry 0, 1 and 2 and then 3 of 3 for the finish.
            return getInstallActions().Length;
        }

        /// <summary>
        /// Runs every action with the install path set; the first failing action stops the module
        /// (the uninstall actions reported so far stay in addUninstallActions).
        /// </summary>
        public override void install()
        {
            if (!m_bSelected)
            {
                return;
            }
            CInstallLog.writeLogLine("install of Module " + m_strName + " begin.");
            // The counters are reset so that a repeated install reports from 0 again.
            m_nInstallSteps = getInstallStepsCount();
            m_nProgessCount = 0;
            foreach (IInstallAction action in getInstallActions())
            {
                // The path is set immediately before each action runs, so the value of
                // m_strInstallPath at that moment is used.
                action.setInstallPath(m_strInstallPath);
                string strText = action.getInstallText();
                CInstallLog.writeLogLine("install step:" + strText);
                // The progress report comes before the action runs, so its text describes the step
                // about to run.
                OnModuleInstallation(strText);
                // An exception from an action leaves install, so later actions and the finish
                // report are skipped. The shared collection is never cleared, so a second install
                // adds to it.
                action.install(m_addUninstallActions);
            }
            OnModuleInstallation(m_rmMainApp.getString("strFinish"));
            CInstallLog.writeLogLine("install of Module " + m_strName + " end.");
        }

        #region public properties
        /// <summary>
        /// Returns the live collection, not a copy.
        /// </summary>
        public CIUninstallActionCollection addUninstallActions
        {
            get
            {
                return m_addUninstallActions;
            }
        }

        /// <summary>
        /// install and getInstallStepsCount read this value at the time they are called.
        /// </summary>
        public bool selected
        {
            get
            {
                return m_bSelected;
            }
            set
            {
                m_bSelected = value;
            }
        }

        public TreeNode treeNode
        {
            get
            {
                return m_treeNode;
            }
            set
            {
                m_treeNode = value;
            }
        }

        public CModulInfo[] dependentModules
        {
            get
            {
                return m_dependentModules;
            }
        }

        public string displayName
        {
            get
            {
                return m_strDisplayName;
            }
        }

        public string longText
        {
            get
            {
                return m_strLongText;
            }
        }

        public string name
        {
            get
            {
                return m_strName;
            }
        }

        public string projectName
        {
            get
            {
                return m_strProjectName;
            }
        }

        public int version
        {
            get
            {
                return m_nVersion;
            }
        }

        public TModuleType type
        {
            get
            {
                return m_type;
            }
        }

        public TPlatform platform
        {
            get
            {
                return m_platform;
            }
        }

        public bool hidden
        {
            get
            {
                return m_bHidden;
            }
        }

        /// <summary>
        /// Localized by setLanguage; an empty value means the module sits directly below the root.
        /// </summary>
        public string treePos
        {
            get
            {
                return m_strTreePos;
            }
        }

        /// <summary>
        /// Either the registered folder of an installed module or the resolved INSTALL_PATH.
        /// </summary>
        public string installPath
        {
            get
            {
                return m_strInstallPath;
            }
        }
        #endregion
    }
}

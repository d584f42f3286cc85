/*
 * Builds a module's uninstall plan from the description dataset saved under the common program
 * files SIT folder, and then runs that plan. The constructor reads _Info for the display name,
 * version, type, platform and an optional extension class, _Language for the module's own texts,
 * and _Dependency for the required modules. It turns _CopyFiles, _RegKeys and _Startmenu rows into
 * actions, appends a CSaveDataSetAction and sorts the list. uninstall() appends registry cleanup
 * actions, takes the installed path from the registry and calls the extension's before-hook. It
 * then runs every action and finally the after-hook, reporting each step through both the progress
 * event and the optional delegate. A tree node with image index 1 makes both step counting and
 * uninstall do nothing.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Windows.Forms;
using System.IO;

namespace IXRIRIO.SIT
{
    public class CUninstallModule : CUninstallObject
    {
        /// <summary>
        /// Stays empty when the dataset has no _Dependency table.
        /// </summary>
        private CModulInfo[] m_dependentModules = new CModulInfo[0];
        /// <summary>
        /// The main application's resources, used for action texts, progress captions and error
        /// titles.
        /// </summary>
        private IXRIRIO.ResourceManager.CLanguageResourceManager m_rmMainApp;
        /// <summary>
        /// Built only from the module's own _Language table. It stays null when that table is
        /// missing.
        /// </summary>
        private IXRIRIO.ResourceManager.CLanguageResourceManager m_rm;
        private string m_strProjetName;
        private string m_strName;
        private int m_nVersion;
        private CInstallationModule.TModuleType m_type;
        private TPlatform m_platform;
        private string m_strLongText;
        private TreeNode m_treeNode;        
        /// <summary>
        /// An optional callback that receives the same step texts as the progress event.
        /// </summary>
        public uninstallActionDelegate m_uninstallAction;        
        /// <summary>
        /// This default instance is kept when _Info has no ASSEMBLY entry.
        /// </summary>
        private CModuleEx m_ModuleEx = new CModuleEx();
        public bool m_bHidden;

        /// <summary>
        /// Throws on an unknown MODULE_TYPE, PLATFORM or copy option, so a malformed description
        /// aborts construction before any action exists.
        /// </summary>
        public CUninstallModule(Control a_InvokeControl, string a_strModuleName, string a_strProjectName, IXRIRIO.ResourceManager.CLanguageResourceManager a_rm, uninstallActionDelegate a_uninstallAction)
        {
            CInstallLog.writeLogLine("Constructor of CUninstallModule() begin. a_strModuleName=" + a_strModuleName + " a_strProjectName=" + a_strProjectName);
            m_uninstallAction = a_uninstallAction;

            m_strName = a_strModuleName;
            m_strProjetName = a_strProjectName;
            m_rmMainApp = a_rm;
            CTurboDataSet dataset = new CTurboDataSet();
            // For project "P" and module "M" this reads "<CommonProgramFiles>\\SIT\\P\\M.xml".
            dataset.readXml(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\" + m_strProjetName + "\\" + m_strName + ".xml");

            CInfoClass currentInfo = new CInfoClass(dataset.getTable("_Info"));

            string strAssembly = currentInfo.getRawString("ASSEMBLY");
            if (strAssembly != "")
            {
                // ASSEMBLY has the form "assembly:class", so "Ext:Ns.Mod" loads assembly "Ext" and
                // type "Ns.Mod". A value without a colon makes [1] throw. LoadWithPartialName
                // returns null for an unknown assembly. GetType(…, true, true) throws for a
                // missing type and ignores case.
                string strAssemblyName = strAssembly.Split(':')[0];
                string strClass = strAssembly.Split(':')[1];
                Type moduleType = System.Reflection.Assembly.LoadWithPartialName(strAssemblyName).GetType(strClass, true, true);

                // Uses the public parameterless constructor. A type that is not a CModuleEx makes
                // the cast throw InvalidCastException.
                m_ModuleEx = (CModuleEx)Activator.CreateInstance(moduleType, null);
            }
            CInstallLog.writeLogLine("strAssembly=" + strAssembly);

            // The language stored in the registry for this module wins. Only a null result falls
            // back to the main application's language.
            string strLanguage = CSITRegistry.getModuleInstallLanguage(m_strProjetName, m_strName);
            if (strLanguage == null)
            {
                strLanguage = m_rmMainApp.getLanguage();
            }
            m_ModuleEx.setName(m_strName);
            m_ModuleEx.setLanguage(strLanguage);

            CTurboDataTable tableLanguage = dataset.getTable("_Language");
            if (tableLanguage != null)
            {
                m_rm = new IXRIRIO.ResourceManager.CLanguageResourceManager(tableLanguage);
                m_rm.setLanguage(strLanguage);
            }

            m_strDisplayName = currentInfo.getString("DISPLAY_NAME", m_rm);
            CInstallLog.writeLogLine("m_strDisplayName=" + m_strDisplayName);
            m_nVersion = currentInfo.getInt("VERSION");
            CInstallLog.writeLogLine("m_nVersion=" + m_nVersion.ToString());
            // Lower-casing with the invariant culture lets "MainApp", "MAINAPP" and "mainapp" all
            // match.
            switch (currentInfo.getRawString("MODULE_TYPE").ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "module":
                    m_type = CInstallationModule.TModuleType.Module;
                    CInstallLog.writeLogLine("MODULE_TYPE=MODULE");
                    break;
                case "mainapp":
                    m_type = CInstallationModule.TModuleType.MainApp;
                    CInstallLog.writeLogLine("MODULE_TYPE=MAINAPP");
                    break;
                case "shared":
                    m_type = CInstallationModule.TModuleType.Shared;
                    CInstallLog.writeLogLine("MODULE_TYPE=SHARED");
                    break;
                default:
                    throw new Exception("Unknown MODULE_TYPE");
            }

            switch (currentInfo.getRawString("PLATFORM").ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "x86":
                    m_platform = TPlatform.x86;
                    CInstallLog.writeLogLine("PLATFORM=x86");
                    break;
                case "x64":
                    m_platform = TPlatform.x64;
                    CInstallLog.writeLogLine("PLATFORM=x64");
                    break;
                case "msil":
                    m_platform = TPlatform.msil;
                    CInstallLog.writeLogLine("PLATFORM=MSIL");
                    break;
                default:
                    throw new Exception("Unknown PLATFORM");
            }
            m_strLongText = currentInfo.getString("LONG_TEXT", m_rm);


            CTurboDataTable dependencyCreateTable = dataset.getTable("_Dependency");
            if (dependencyCreateTable != null)
            {
                // The ArrayList is created with the row count as its capacity.
                System.Collections.ArrayList alDependentModules = new System.Collections.ArrayList(dependencyCreateTable.getRowCount());
                for (int i = 0; i < dependencyCreateTable.getRowCount(); i++)
                {
                    CModulInfo modInfo = new CModulInfo();
                    modInfo.strModuleName = dependencyCreateTable.getItem(dependencyCreateTable.indexOfColumn("Modul"), i);
                    // int.Parse throws FormatException when MinVersion is empty or not a number.
                    modInfo.nVersion = int.Parse(dependencyCreateTable.getItem(dependencyCreateTable.indexOfColumn("MinVersion"), i));
                    modInfo.strDisplayName = CInfoClass.lstring(dependencyCreateTable.getItem(dependencyCreateTable.indexOfColumn("DisplayName"), i), m_rm);
                    alDependentModules.Add(modInfo);
                    CInstallLog.writeLogLine("dependet Module " + modInfo.strModuleName + " added.");
                }
                m_dependentModules = (CModulInfo[])alDependentModules.ToArray(typeof(CModulInfo));
            }

            CTurboDataTable copyFilesTable = dataset.getTable("_CopyFiles");
            if (copyFilesTable != null)
            {
                for (int i = 0; i < copyFilesTable.getRowCount(); i++)
                {
                    string strFileName = copyFilesTable.getItem(copyFilesTable.indexOfColumn("FileName"), i);
                    string strDest = copyFilesTable.getItem(copyFilesTable.indexOfColumn("Dest"), i);

                    // The Options column is split on "|". Each part is trimmed and upper-cased, so
                    // " gac|Keep" gives GAC and KEEP. Empty parts from "||" or a trailing "|" are
                    // skipped by the empty case.
                    string[] astrOptions = copyFilesTable.getItem(copyFilesTable.indexOfColumn("Options"), i).Split('|');

                    //inital options
                    bool bInstallInGac = false;
                    bool bInstallInterop = false;
                    bool bRegisterComServer = false;
                    bool bKeep = false;
                    bool bCreateTurboDataSetFile = false;
                    bool bIsTempFile = false;
                    bool bExecuteInstall = false;
                    bool bExecuteUninstall = false;
                    string strExecuteInstall = null;
                    string strExecuteUninstall = null;
                    bool bIsSharedProgrammInstallation = false;

                    foreach (string option in astrOptions)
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
                                bExecuteInstall = true;
                                // The command column is read only when its option is present;
                                // otherwise the command stays null.
                                strExecuteInstall = copyFilesTable.getItem("Execute_Install", i);
                                break;
                            case "EXECUTE_UNINSTALL":
                                bExecuteUninstall = true;
                                strExecuteUninstall = copyFilesTable.getItem("Execute_Uninstall", i);
                                break;
                            case "SHARED_PROJECT_INSTALLATION":
                                bIsSharedProgrammInstallation = true;
                                break;
                            default:
                                throw new Exception("Unknown file copy operation!");
                        }
                    }

                    // Temp and shared-installation files are located in "<ProgramFiles>\\SITTemp"
                    // instead of their Dest. This path comes from Environment, not from the
                    // platform-aware CNative lookup.
                    if (bIsTempFile || bIsSharedProgrammInstallation)
                    {
                        strDest = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\SITTemp";
                    }

                    // Runs before the KEEP, TEMP_FILE and SHARED filter, so an execute action is
                    // added even for files that are otherwise left alone.
                    if (bExecuteInstall || bExecuteUninstall)
                    {
                        m_UninstallActions.Add(new CExecuteAction(strDest, strFileName, strExecuteInstall, strExecuteUninstall, m_rmMainApp, m_platform, false));
                    }

                    // KEEP, TEMP_FILE and SHARED_PROJECT_INSTALLATION suppress every removal
                    // action for the row. Because of this, bKeep is always false when it reaches
                    // CCopyFileAction. Example: "KEEP|COM_SERVER" adds nothing at all.
                    if (!bKeep && !bIsTempFile && !bIsSharedProgrammInstallation)
                    {
                        // A GAC file gets a GAC action instead of a file copy action, and the
                        // interop action below picks the constructor that matches.
                        if (bInstallInGac)
                        {
                            m_UninstallActions.Add(new CGacInstallAction(strFileName, m_strProjetName, m_strName, m_rmMainApp));
                        }
                        else
                        {
                            m_UninstallActions.Add(new CCopyFileAction(strFileName, strDest, m_strName, m_rmMainApp, bKeep, m_platform));
                        }

                        if (bInstallInterop)
                        {
                            if (bInstallInGac)
                            {
                                m_UninstallActions.Add(new CDotNetInteropAction(strFileName, m_strName, m_strProjetName, m_rmMainApp, m_platform));
                            }
                            else
                            {
                                m_UninstallActions.Add(new CDotNetInteropAction(strFileName, strDest, m_rmMainApp, m_platform));
                            }
                        }

                        if (bRegisterComServer)
                        {
                            m_UninstallActions.Add(new CRegsiterComServerAction(strFileName, strDest, m_rmMainApp, m_platform));
                        }

                        // The TurboDataSet action receives the same, possibly placeholder-bearing,
                        // Dest. Its temp file is resolved later through setUninstallPath.
                        if (bCreateTurboDataSetFile)
                        {
                            m_UninstallActions.Add(new CTurboDataSetAction(strFileName, strDest, m_strName, m_rmMainApp, m_platform));
                        }
                    }
                }
            }



            CTurboDataTable registryCreateTable = dataset.getTable("_RegKeys");
            if (registryCreateTable != null)
            {
                for (int i = 0; i < registryCreateTable.getRowCount(); i++)
                {
                    string strKey = registryCreateTable.getItem("Key", i);
                    string strValue = registryCreateTable.getItem("Value", i);
                    string strType = registryCreateTable.getItem("Type", i);

                    // Each registry action carries the module version read from _Info.
                    m_UninstallActions.Add(new CRegistryInstallAction(strKey, strValue, strType, m_platform, m_nVersion, m_rmMainApp));
                }
            }

            CTurboDataTable startMenuCreateTable = dataset.getTable("_Startmenu");
            if (startMenuCreateTable != null)
            {
                for (int i = 0; i < startMenuCreateTable.getRowCount(); i++)
                {
                    string strPath = startMenuCreateTable.getItem("Path", i);
                    strPath = CInfoClass.lstring(strPath, m_rm);
                    string strDirectory = startMenuCreateTable.getItem("Directory", i);
                    string strLinkTo = startMenuCreateTable.getItem("LinkTo", i);
                    string strParams = startMenuCreateTable.getItem("Params", i);

                    string strIconPath = "";
                    int nIconIndex = 0;
                    // IconIndex is read only when the IconPath column exists. An empty index
                    // leaves 0, and a non-numeric index makes Int32.Parse throw.
                    if (startMenuCreateTable.containsColumn("IconPath"))
                    {
                        strIconPath = startMenuCreateTable.getItem("IconPath", i);
                        string strIconIndex = startMenuCreateTable.getItem("IconIndex", i);
                        if (strIconIndex != "")
                        {
                            nIconIndex = Int32.Parse(strIconIndex);
                        }
                    }

                    m_UninstallActions.Add(new CStartMenuEntry(a_InvokeControl, strPath, strDirectory, strLinkTo, strParams, strIconPath, nIconIndex, m_rmMainApp, m_platform));
                }
            }

            //Add uninstall information dataset for module manager
            m_UninstallActions.Add(new CSaveDataSetAction(dataset, m_strName, m_strProjetName, m_rmMainApp, false));

            //Sort uninstall actions
            m_UninstallActions.sort();
            CInstallLog.writeLogLine("Constructor of CUninstallModule() end.");
        }

        /// <summary>
        /// Returns 0 under the same tree-node condition that makes uninstall return early.
        /// Otherwise it adds 8 to the action count as it stands before uninstall appends its six
        /// registry actions.
        /// </summary>
        internal override int getUninstallStepsCount()
        {
            if ((m_treeNode != null) && m_treeNode.ImageIndex == 1)
            {
                return 0;
            }
            return m_UninstallActions.Count + 8;
        }

        public override void uninstall()
        {
            CInstallLog.writeLogLine("uninstall of Module " + m_strName + " begin.");
            if ((m_treeNode != null) && m_treeNode.ImageIndex == 1)
            {
                // Returns before any registry action is appended and before any progress is
                // raised.
                return;
            }

            // Taken before the six registry actions below are appended, so the total leaves them
            // out.
            m_nInstallSteps = getUninstallStepsCount();

            // These six entries under the module's registry key always use the x86 platform. They
            // are added after the constructor's sort, so they come last in the loop. Each further
            // call to uninstall appends another six.
            m_UninstallActions.Add(new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + m_strProjetName + "\\" + m_strName + "\\VERSION", "0", "REG_DWORD", TPlatform.x86, m_nVersion, m_rmMainApp));
            m_UninstallActions.Add(new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + m_strProjetName + "\\" + m_strName + "\\INSTALL_PATH", "", "REG_SZ", TPlatform.x86, m_nVersion, m_rmMainApp));
            m_UninstallActions.Add(new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + m_strProjetName + "\\" + m_strName + "\\HIDDEN", "", "REG_DWORD", TPlatform.x86, m_nVersion, m_rmMainApp));
            m_UninstallActions.Add(new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + m_strProjetName + "\\" + m_strName + "\\ID", "", "REG_DWORD", TPlatform.x86, m_nVersion, m_rmMainApp));
            m_UninstallActions.Add(new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + m_strProjetName + "\\" + m_strName + "\\TREE_POS", "", "REG_SZ", TPlatform.x86, m_nVersion, m_rmMainApp));
            m_UninstallActions.Add(new CRegistryInstallAction("HKLM\\SOFTWARE\\IXRIRIO AG\\SIT\\" + m_strProjetName + "\\" + m_strName + "\\LANGUAGE", "", "REG_SZ", TPlatform.x86, m_nVersion, m_rmMainApp));

            // Restarts the counter so this run's first event reports step 0.
            m_nProgessCount = 0;

            // The installed path read from the registry goes to the extension and, through
            // setUninstallPath, to every action.
            string path = CSITRegistry.getInstalledPath(m_strProjetName, m_strName);
            m_ModuleEx.setInstallPath(path);
            OnModuleUninstallation(m_rmMainApp.getString("strAddModuleSteps"));
            if (m_uninstallAction != null)
            {
                m_uninstallAction.Invoke(m_rmMainApp.getString("strAddModuleSteps"));
            }
            CInstallLog.writeLogLine("uninstall of Module " + m_strName + " addUninstallStepsBeforeUninstall.");
            m_ModuleEx.addUninstallStepsBeforeUninstall();
            CInstallLog.writeLogLine("uninstall of Module " + m_strName + " uninstalling begin.");
            // A failure while fetching the text or setting the path shows a modal error, yet the
            // step is still reported and its uninstall is still attempted, with an empty text if
            // the fetch failed. A failing uninstall is shown, and the loop moves on to the next
            // action. The bool that uninstall returns is ignored.
            foreach (IUninstallAction uninstallAction in m_UninstallActions)
            {
                string strText = "";
                try
                {
                    strText = uninstallAction.getUninstallText();
                    if (CSITRegistry.getDebugMode())
                    {
                        // In debug mode each step is appended to a fixed log file, which is
                        // reopened and closed for every action.
                        StreamWriter w = File.AppendText("c:\\sit.log");
                        w.WriteLine("Start Uninstall:" + strText);
                        w.Close();
                    }
                    uninstallAction.setUninstallPath(path);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString(), m_rmMainApp.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (m_uninstallAction != null)
                {
                    m_uninstallAction.Invoke(strText);
                }
                OnModuleUninstallation(strText);
                try
                {
                    uninstallAction.uninstall();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString(), m_rmMainApp.getString("strError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            
            CInstallLog.writeLogLine("uninstall of Module " + m_strName + " uninstalling end.");

            // Reports the after-hook step with the same caption as the before-hook.
            OnModuleUninstallation(m_rmMainApp.getString("strAddModuleSteps"));
            if (m_uninstallAction != null)
            {
                m_uninstallAction.Invoke(m_rmMainApp.getString("strAddModuleSteps"));
            }
            CInstallLog.writeLogLine("uninstall of Module " + m_strName + " addUninstallStepsAfterUninstall.");
            m_ModuleEx.addUninstallStepsAfterUninstall();

            // The final progress report. Together with the two hook reports and one report per
            // action, this gives the action count plus three events.
            OnModuleUninstallation(m_rmMainApp.getString("strFinish"));
            if (m_uninstallAction != null)
            {
                m_uninstallAction.Invoke(m_rmMainApp.getString("strFinish"));
            }
            CInstallLog.writeLogLine("uninstall of Module " + m_strName + " end.");
        }        

        #region public delegates
        /// <summary>
        /// The signature of the callback stored in m_uninstallAction.
        /// </summary>
        public delegate void uninstallActionDelegate(string a_strUninstallAction);
        #endregion

        #region public properties
        public bool hidden
        {
            get
            {
                return m_bHidden;
            }
            set
            {
                m_bHidden = value;
            }
        }

        /// <summary>
        /// Assigning a node whose ImageIndex is 1 turns getUninstallStepsCount and uninstall into
        /// no-ops.
        /// </summary>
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

        /// <summary>
        /// Filled from _Dependency rows. Each entry holds the module name, MinVersion and the
        /// localized display name.
        /// </summary>
        public CModulInfo[] dependentModules
        {
            get
            {
                return m_dependentModules;
            }
            set
            {
                m_dependentModules = value;
            }
        }

        public string displayName
        {
            get
            {
                return m_strDisplayName;
            }
            set
            {
                m_strDisplayName = value;
            }
        }

        public int version
        {
            get
            {
                return m_nVersion;
            }
            set
            {
                m_nVersion = value;
            }
        }

        public CInstallationModule.TModuleType type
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
            set
            {
                m_strName = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The same typed CollectionBase wrapper as CUninstallObjectCollection, but for
    /// CUninstallModule.
    /// </summary>
    public class CUninstallModuleCollection : System.Collections.CollectionBase
    {
        public CUninstallModuleCollection()
        {
        }

        public CUninstallModule this[int index]
        {
            get
            {
                return (CUninstallModule)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
        
        public int Add(CUninstallModule value)
        {
            return (List.Add(value));
        }

        public bool Contains(CUninstallModule value)
        {
            return (List.Contains(value));
        }

        public int IndexOf(CUninstallModule value)
        {
            return (List.IndexOf(value));
        }

        public void Remove(CUninstallModule value)
        {
            List.Remove(value);
        }
        
        public CUninstallModuleCollectionEnumerator GetEnumerator()
        {
            return new CUninstallModuleCollectionEnumerator(this);
        }
        
        public void Insert(int index, CUninstallModule value)
        {
            List.Insert(index, value);
        }
        public class CUninstallModuleCollectionEnumerator : System.Collections.IEnumerator
        {
            private int _index;
            private CUninstallModule _currentElement;
            private CUninstallModuleCollection _collection;
                
            internal CUninstallModuleCollectionEnumerator(CUninstallModuleCollection collection)
            {
                _index = -1;
                _collection = collection;
            }
                
            public CUninstallModule Current
            {
                get
                {
                    if (_index == -1 || _index >= _collection.Count)
                    {
                        throw new System.IndexOutOfRangeException("Enumerator not started.");
                    }
                    else
                    {
                        return _currentElement;
                    }
                }
            }
            
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if (_index == -1 || _index >= _collection.Count)
                    {
                        throw new System.IndexOutOfRangeException("Enumerator not started.");
                    }
                    else
                    {
                        return _currentElement;
                    }
                }
            }
            
            public void Reset()
            {
                _index = -1;
                _currentElement = null;
            }
            
            public bool MoveNext()
            {
                // With Count 2 the index goes to 0 and 1. The third call parks it at 2 and returns
                // false, after which Current throws until Reset.
                if(_index < (_collection.Count - 1))
                {
                    _index++;
                    _currentElement = _collection[_index];
                    return true;
                }
                else
                {
                    _index = _collection.Count;
                    return false;
                }
            }
        }
    }
}

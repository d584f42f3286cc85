using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using IXRIRIO.ResourceManager;
using IXRIRIO.TriStateTreeView;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// The whole install package: loads every module of the package, keeps the module choice
    /// consistent with the dependencies, installs the chosen modules (those they depend on first)
    /// and hands the uninstall actions the install reported to CAddUninstallManager.
    /// </summary>
    public class CMainInstallation : CInstallObject
    {
        private List<CInstallationModule> m_modules = new List<CInstallationModule>();
        private CLanguageResourceManager m_rm;
        private string m_strProjectName;
        private string m_strLanguage;
        private TreeNode m_rootNode;
        private Control m_invokeControl;
        private Exception m_installException;

        public event EventHandler installationFinishedEvent;

        /// <summary>
        /// Without a language given on the command line an update keeps the language the project
        /// was installed in.
        /// </summary>
        public CMainInstallation(Control a_invokeControl, CLanguageResourceManager a_rm, bool a_bLanguageGivenExplicit, bool a_bNoGui)
        {
            CInstallLog.writeLogLine("Constructor of CMainInstallation() begin. package=" + CLoadFile.getPackagePath());
            m_rm = a_rm;
            m_strLanguage = a_rm.getLanguage();
            foreach (string strModule in CLoadFile.getModuleNames())
            {
                CInstallationModule module = new CInstallationModule(a_invokeControl, CLoadFile.loadDataSet(strModule), strModule, a_rm, m_strLanguage, a_bNoGui);
                if (m_strProjectName == null)
                {
                    m_strProjectName = module.projectName;
                }
                else if (m_strProjectName != module.projectName)
                {
                    throw new Exception("Module " + strModule + " belongs to project " + module.projectName + ", not " + m_strProjectName + ".");
                }
                module.moduleInstallationEvent += new ModuleInstallationProgressDelegate(module_moduleInstallationEvent);
                m_modules.Add(module);
            }
            if (m_modules.Count == 0)
            {
                throw new Exception("The package " + CLoadFile.getPackagePath() + " holds no module.");
            }
            if (!a_bLanguageGivenExplicit)
            {
                foreach (CInstallationModule module in m_modules)
                {
                    string strLanguage = CSITRegistry.getModuleInstallLanguage(m_strProjectName, module.name);
                    if (strLanguage != null && strLanguage != "")
                    {
                        m_strLanguage = strLanguage;
                        m_rm.setLanguage(strLanguage);
                        break;
                    }
                }
                foreach (CInstallationModule module in m_modules)
                {
                    module.setLanguage(m_strLanguage);
                }
            }
            m_strDisplayName = m_modules[0].displayName;
            foreach (CInstallationModule module in m_modules)
            {
                if (module.type == CInstallationModule.TModuleType.MainApp)
                {
                    m_strDisplayName = module.displayName;
                    break;
                }
            }
            createTree();
            CInstallLog.writeLogLine("Constructor of CMainInstallation() end. project=" + m_strProjectName + " modules=" + m_modules.Count.ToString());
        }

        /// <summary>
        /// The root is the project; TREE_POS of a module names the folders below it
        /// ("Tools\Extras"); hidden modules get no node.
        /// </summary>
        private void createTree()
        {
            m_rootNode = new TreeNode(m_strDisplayName);
            foreach (CInstallationModule module in m_modules)
            {
                if (module.hidden)
                {
                    continue;
                }
                TreeNode parent = m_rootNode;
                foreach (string strFolder in module.treePos.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    TreeNode folder = null;
                    foreach (TreeNode node in parent.Nodes)
                    {
                        if (node.Tag == null && node.Text == strFolder)
                        {
                            folder = node;
                        }
                    }
                    if (folder == null)
                    {
                        folder = new TreeNode(strFolder);
                        parent.Nodes.Add(folder);
                    }
                    parent = folder;
                }
                module.treeNode = new TreeNode(module.displayName);
                module.treeNode.Tag = module;
                parent.Nodes.Add(module.treeNode);
            }
            afterModuleCheck();
        }

        public CInstallationModule findModule(string a_strName)
        {
            foreach (CInstallationModule module in m_modules)
            {
                if (string.Compare(module.name, a_strName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return module;
                }
            }
            return null;
        }

        /// <summary>
        /// The VERSION value of an installed module of this project, -1 if it is not installed.
        /// </summary>
        public int getInstalledVersion(string a_strModuleName)
        {
            object value = CSITRegistry.getModuleValue(m_strProjectName, a_strModuleName, "VERSION");
            if (value == null)
            {
                return -1;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// A dependency is met by a chosen module of the package in at least the version asked
        /// for, or by a module installed in at least that version.
        /// </summary>
        private bool isDependencyMet(CModulInfo a_dependency)
        {
            CInstallationModule module = findModule(a_dependency.strModuleName);
            if (module != null && module.selected && module.version >= a_dependency.nVersion)
            {
                return true;
            }
            return getInstalledVersion(a_dependency.strModuleName) >= a_dependency.nVersion;
        }

        public void selectAll()
        {
            foreach (CInstallationModule module in m_modules)
            {
                module.selected = true;
            }
            afterModuleCheck();
        }

        /// <summary>
        /// Shared project mode: modules installed in the same or a newer version are left out.
        /// </summary>
        public void deselectInstalledModules()
        {
            foreach (CInstallationModule module in m_modules)
            {
                if (getInstalledVersion(module.name) >= module.version)
                {
                    CInstallLog.writeLogLine("module " + module.name + " is installed in version " + getInstalledVersion(module.name).ToString() + ", skipped.");
                    module.selected = false;
                }
            }
        }

        /// <summary>
        /// Takes the choice from the tree (image 2 = install) for the modules shown in it.
        /// </summary>
        public void readTreeState()
        {
            foreach (CInstallationModule module in m_modules)
            {
                if (module.treeNode != null)
                {
                    module.selected = module.treeNode.ImageIndex == CTriStateTreeView.STATE_CHECKED;
                }
            }
        }

        /// <summary>
        /// Chooses every module of the package that a chosen module needs and that is not
        /// installed in a sufficient version.
        /// </summary>
        public void checkNeededModules()
        {
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                foreach (CInstallationModule module in m_modules)
                {
                    if (!module.selected)
                    {
                        continue;
                    }
                    foreach (CModulInfo dependency in module.dependentModules)
                    {
                        CInstallationModule needed = findModule(dependency.strModuleName);
                        if (needed != null && !needed.selected && !isDependencyMet(dependency))
                        {
                            CInstallLog.writeLogLine("module " + needed.name + " needed by " + module.name + " chosen.");
                            needed.selected = true;
                            bChanged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every chosen module whose dependency on a module of the package is no longer
        /// met.
        /// </summary>
        public void uncheckDependentModules()
        {
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                foreach (CInstallationModule module in m_modules)
                {
                    if (!module.selected)
                    {
                        continue;
                    }
                    foreach (CModulInfo dependency in module.dependentModules)
                    {
                        if (findModule(dependency.strModuleName) != null && !isDependencyMet(dependency))
                        {
                            CInstallLog.writeLogLine("module " + module.name + " needs " + dependency.strModuleName + ", dropped.");
                            module.selected = false;
                            bChanged = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dependencies of the chosen modules that neither the package nor the installed modules
        /// meet, as "module: needed module (version)" lines.
        /// </summary>
        public string[] getMissingDependencies()
        {
            List<string> missing = new List<string>();
            foreach (CInstallationModule module in m_modules)
            {
                if (!module.selected)
                {
                    continue;
                }
                foreach (CModulInfo dependency in module.dependentModules)
                {
                    if (!isDependencyMet(dependency))
                    {
                        missing.Add(module.displayName + ": " + dependency.strDisplayName + " (" + dependency.nVersion.ToString() + ")");
                    }
                }
            }
            return missing.ToArray();
        }

        /// <summary>
        /// Sets the tree images from the choice: a folder is partly chosen when its modules
        /// differ.
        /// </summary>
        public void afterModuleCheck()
        {
            updateNode(m_rootNode);
        }

        private int updateNode(TreeNode a_node)
        {
            int nImage;
            if (a_node.Tag is CInstallationModule)
            {
                nImage = ((CInstallationModule)a_node.Tag).selected ? CTriStateTreeView.STATE_CHECKED : CTriStateTreeView.STATE_UNCHECKED;
            }
            else
            {
                nImage = 0;
                foreach (TreeNode child in a_node.Nodes)
                {
                    int nChildImage = updateNode(child);
                    nImage = nImage == 0 || nImage == nChildImage ? nChildImage : CTriStateTreeView.STATE_PARTLY;
                }
                if (nImage == 0)
                {
                    nImage = CTriStateTreeView.STATE_UNCHECKED;
                }
            }
            a_node.ImageIndex = nImage;
            a_node.SelectedImageIndex = nImage;
            return nImage;
        }

        /// <summary>
        /// The chosen modules, each after the chosen modules it depends on.
        /// </summary>
        public CInstallationModule[] getInstallOrder()
        {
            List<CInstallationModule> order = new List<CInstallationModule>();
            List<CInstallationModule> rest = m_modules.FindAll(delegate(CInstallationModule a_module) { return a_module.selected; });
            while (rest.Count > 0)
            {
                CInstallationModule next = rest.Find(delegate(CInstallationModule a_module)
                {
                    foreach (CModulInfo dependency in a_module.dependentModules)
                    {
                        CInstallationModule needed = findModule(dependency.strModuleName);
                        if (needed != null && needed != a_module && rest.Contains(needed))
                        {
                            return false;
                        }
                    }
                    return true;
                });
                // A dependency cycle installs the rest in package order.
                if (next == null)
                {
                    next = rest[0];
                }
                order.Add(next);
                rest.Remove(next);
            }
            return order.ToArray();
        }

        /// <summary>
        /// The steps of all chosen modules; the progress bar of the wizard counts these.
        /// </summary>
        public int getInstallActionCount()
        {
            return getInstallStepsCount();
        }

        internal override int getInstallStepsCount()
        {
            int nCount = 0;
            foreach (CInstallationModule module in m_modules)
            {
                nCount += module.getInstallStepsCount();
            }
            return nCount;
        }

        /// <summary>
        /// Installs the chosen modules; what the install left for the uninstaller is handed to
        /// CAddUninstallManager even when a module failed.
        /// </summary>
        public override void install()
        {
            CInstallLog.writeLogLine("installation of project " + m_strProjectName + " begin.");
            try
            {
                foreach (CInstallationModule module in getInstallOrder())
                {
                    module.install();
                }
            }
            finally
            {
                CIUninstallActionCollection addUninstallActions = new CIUninstallActionCollection();
                foreach (CInstallationModule module in m_modules)
                {
                    foreach (IUninstallAction action in module.addUninstallActions)
                    {
                        addUninstallActions.Add(action);
                    }
                }
                CAddUninstallManager.addUninstallActions(addUninstallActions, m_strProjectName);
                CInstallLog.writeLogLine("installation of project " + m_strProjectName + " end.");
            }
        }

        /// <summary>
        /// Runs install on a worker thread; progress and the end are reported on the thread of
        /// a_invokeControl. installException holds what stopped the install.
        /// </summary>
        public void install(Control a_invokeControl)
        {
            m_invokeControl = a_invokeControl;
            Thread thread = new Thread(new ThreadStart(installThread));
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void installThread()
        {
            try
            {
                install();
            }
            catch (Exception e)
            {
                CInstallLog.writeLogLine("installation exception:" + e.ToString());
                m_installException = e;
            }
            m_invokeControl.Invoke(new MethodInvoker(onInstallationFinished));
        }

        private void onInstallationFinished()
        {
            if (installationFinishedEvent != null)
            {
                installationFinishedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Forwards the progress of a module, on the UI thread when install runs on a worker.
        /// </summary>
        private void module_moduleInstallationEvent(object a_sender, CModuleInstallationProgressEventArgs a_args)
        {
            if (m_invokeControl != null && m_invokeControl.InvokeRequired)
            {
                m_invokeControl.Invoke(new ModuleInstallationProgressDelegate(module_moduleInstallationEvent), new object[] { a_sender, a_args });
                return;
            }
            raiseModuleInstallationEvent(a_sender, a_args);
        }

        #region public properties
        public TreeNode rootNode
        {
            get
            {
                return m_rootNode;
            }
        }

        public string displayName
        {
            get
            {
                return m_strDisplayName;
            }
        }

        public string projectName
        {
            get
            {
                return m_strProjectName;
            }
        }

        public string language
        {
            get
            {
                return m_strLanguage;
            }
        }

        public CInstallationModule[] modules
        {
            get
            {
                return m_modules.ToArray();
            }
        }

        public Exception installException
        {
            get
            {
                return m_installException;
            }
        }
        #endregion
    }
}

/*
 * Builds the uninstall view of one installed project from its registry entries and the module data
 * set files, and then removes modules on a worker thread. The constructor fills m_modules in
 * registry ID order, m_treePositions and m_astrApplications, which all later calls read. Each
 * module's keep or remove state lives only in the image index of its tree node, so
 * checkUnusedModules, uncheckNeededModules and afterModuleCheck read and rewrite the nodes after
 * the UI changes them. uninstall(Control) stores the control and starts a thread that runs
 * uninstall(). uninstall() puts the modules that report steps into an order where needing modules
 * come before what they need, and hands progress to the control's thread. It holds back the last
 * module's final event until the project actions have run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IXRIRIO.ResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Uninstall of one project: loads every installed module of the project as a CUninstallModule into
    /// a tree (root = project, groups from TREE_POS, node Tag = module, node ImageIndex 1 keep / 2 remove),
    /// keeps the choice consistent with the module dependencies, and removes the chosen modules on a worker
    /// thread, handing their progress to the UI thread.
    /// </summary>
    public class CMainUninstallation : CUninstallObject
    {
        /// <summary>
        /// The states double as ImageIndex and SelectedImageIndex, so the tree's image list needs
        /// images at both positions; isRemoved reads the state back from the node.
        /// </summary>
        private const int STATE_KEEP = 1;
        private const int STATE_REMOVE = 2;

        private string m_strProjectName;
        private CLanguageResourceManager m_rm;
        /// <summary>
        /// Holds all modules, hidden ones included, in ID order; every state and dependency lookup
        /// walks this list.
        /// </summary>
        private List<CUninstallModule> m_modules = new List<CUninstallModule>();
        /// <summary>
        /// Lower-case program names without ".exe", gathered from the _CopyFiles tables of all
        /// modules; the same name can appear more than once.
        /// </summary>
        private List<string> m_astrApplications = new List<string>();
        private Dictionary<CUninstallModule, string> m_treePositions = new Dictionary<CUninstallModule, string>();
        private TreeNode m_rootNode;
        private Control m_invokeControl;
        /// <summary>
        /// Counts down while modules are removed; a value of 1 marks the module now running as the
        /// last one.
        /// </summary>
        private int m_nModulesLeft;
        private CUninstallModule m_lastModule;
        /// <summary>
        /// The final event of the last module, held back until the project actions are done; stays
        /// null when that module never reports Value == maxValue.
        /// </summary>
        private CInstallObject.CModuleInstallationProgressEventArgs m_lastArgs;

        /// <summary>
        /// Progress of the module being removed (text, step, steps of that module), raised on the thread
        /// of the control given to uninstall(Control).
        /// </summary>
        public new event CInstallObject.ModuleInstallationProgressDelegate moduleInstallationEvent;

        public CMainUninstallation(Control a_owner, string a_strProjectName, CLanguageResourceManager a_rm)
        {
            CInstallLog.writeLogLine("CMainUninstallation: project " + a_strProjectName);
            m_strProjectName = a_strProjectName;
            m_rm = a_rm;
            m_strDisplayName = a_strProjectName;

            // Sorting by ID fixes the tree order: modules without an ID get long.MaxValue and come
            // last, and modules sharing an ID keep registry order. For example, IDs 5, none and 2
            // give the order 2, 5, none.
            SortedDictionary<long, List<CUninstallModule>> sortedModules = new SortedDictionary<long, List<CUninstallModule>>();
            foreach (string strRegistryModule in CSITRegistry.getInstalledModules(a_strProjectName))
            {
                // Restores the spelling of the data set file, because readModuleDataSet and
                // CUninstallModule build file paths from this name.
                string strModule = getDataSetName(strRegistryModule);
                CUninstallModule module = new CUninstallModule(a_owner, strModule, a_strProjectName, a_rm, null);
                object hidden = CSITRegistry.getModuleValue(a_strProjectName, strModule, "HIDDEN");
                // Any non-zero numeric HIDDEN value hides the module; a missing value means
                // visible.
                module.hidden = hidden != null && Convert.ToInt64(hidden) != 0;
                if (module.type == CInstallationModule.TModuleType.MainApp)
                {
                    // When several modules are MainApp, the last one read decides the project's
                    // display name.
                    m_strDisplayName = module.displayName;
                }
                object id = CSITRegistry.getModuleValue(a_strProjectName, strModule, "ID");
                long nId = (id != null) ? Convert.ToInt64(id) : long.MaxValue;
                if (!sortedModules.ContainsKey(nId))
                {
                    sortedModules[nId] = new List<CUninstallModule>();
                }
                sortedModules[nId].Add(module);
                // Besides returning the tree position, readModuleDataSet adds the module's
                // programs to m_astrApplications.
                m_treePositions[module] = readModuleDataSet(strModule);
            }

            m_rootNode = new TreeNode(m_strDisplayName);
            // The root carries this object as Tag, and module nodes carry their module, so only
            // group nodes have a null Tag, which getGroupNode relies on.
            m_rootNode.Tag = this;
            setState(m_rootNode, STATE_KEEP);
            foreach (List<CUninstallModule> modules in sortedModules.Values)
            {
                foreach (CUninstallModule module in modules)
                {
                    m_modules.Add(module);
                    TreeNode node = new TreeNode(module.displayName);
                    node.Tag = module;
                    setState(node, STATE_KEEP);
                    // Every module gets a node, hidden ones too, because isRemoved and setState
                    // work only through module.treeNode.
                    module.treeNode = node;
                    // hidden modules keep a node for their state, outside the tree
                    if (!module.hidden)
                    {
                        getGroupNode(m_treePositions[module]).Nodes.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the programs (.exe) of a module, to find them running, and returns the module's
        /// TREE_POS with its $key$ texts taken from the module's language table.
        /// </summary>
        private string readModuleDataSet(string a_strModule)
        {
            CTurboDataSet dataset = new CTurboDataSet();
            // The data set is read from CommonProgramFiles\SIT\<project>\<module>.xml, the folder
            // getDataSetName also searches.
            dataset.readXml(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\" + m_strProjectName + "\\" + a_strModule + ".xml");
            CTurboDataTable copyFilesTable = dataset.getTable("_CopyFiles");
            if (copyFilesTable != null)
            {
                for (int i = 0; i < copyFilesTable.getRowCount(); i++)
                {
                    // Lower-casing lets checkForRunningApplications compare exactly. For example,
                    // "Tool.EXE" is stored as "tool".
                    string strFileName = copyFilesTable.getItem("FileName", i).ToLowerInvariant();
                    if (strFileName.EndsWith(".exe"))
                    {
                        m_astrApplications.Add(strFileName.Substring(0, strFileName.Length - 4));
                    }
                }
            }
            string strTreePos = CSITRegistry.getModuleValue(m_strProjectName, a_strModule, "TREE_POS") as string;
            CTurboDataTable languageTable = dataset.getTable("_Language");
            // A position without "$", or a module without a language table, is returned unchanged;
            // a null position later places the module under the root.
            if (strTreePos == null || strTreePos.IndexOf("$") < 0 || languageTable == null)
            {
                return strTreePos;
            }
            CLanguageResourceManager rm = new CLanguageResourceManager(languageTable);
            // Uses the language the module was installed in, else the language of the project's
            // resource manager.
            rm.setLanguage(CSITRegistry.getModuleInstallLanguage(m_strProjectName, a_strModule) ?? m_rm.getLanguage());
            return CInfoClass.lstring(strTreePos, rm);
        }

        /// <summary>
        /// The module name as its data set file in the project folder writes it (a registry that keeps
        /// key names only in lower case loses the case the data set paths need).
        /// </summary>
        private string getDataSetName(string a_strModule)
        {
            string strDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\SIT\\" + m_strProjectName;
            if (Directory.Exists(strDir))
            {
                foreach (string strFile in Directory.GetFiles(strDir, "*.xml"))
                {
                    string strName = Path.GetFileNameWithoutExtension(strFile.Replace("\\", "/"));
                    // The match ignores case, so a registry name "mymod" with a file "MyMod.xml"
                    // gives "MyMod"; without the folder or a match, the registry name is kept.
                    if (string.Equals(strName, a_strModule, StringComparison.OrdinalIgnoreCase))
                    {
                        return strName;
                    }
                }
            }
            return a_strModule;
        }

        /// <summary>
        /// Walks down from the root one path part at a time and creates missing group nodes. For
        /// example, "Tools\Extras" gives root &gt; Tools &gt; Extras, and "\Tools\" lands on the
        /// same Tools node, because empty parts are dropped.
        /// </summary>
        private TreeNode getGroupNode(string a_strTreePos)
        {
            TreeNode node = m_rootNode;
            if (a_strTreePos == null)
            {
                return node;
            }
            foreach (string strGroup in a_strTreePos.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                TreeNode groupNode = null;
                foreach (TreeNode child in node.Nodes)
                {
                    // Only nodes without a Tag count as groups, so a module node with the same
                    // text is never reused as a group. Text comparison is case-sensitive.
                    if (child.Tag == null && child.Text == strGroup)
                    {
                        groupNode = child;
                        break;
                    }
                }
                if (groupNode == null)
                {
                    groupNode = new TreeNode(strGroup);
                    setState(groupNode, STATE_KEEP);
                    node.Nodes.Add(groupNode);
                }
                node = groupNode;
            }
            return node;
        }

        /// <summary>
        /// Both indices are set so that selecting a node does not change its state icon.
        /// </summary>
        private static void setState(TreeNode a_node, int a_nState)
        {
            a_node.ImageIndex = a_nState;
            a_node.SelectedImageIndex = a_nState;
        }

        private static bool isRemoved(CUninstallModule a_module)
        {
            return a_module.treeNode.ImageIndex == STATE_REMOVE;
        }

        /// <summary>
        /// Returns the first module whose name matches regardless of case, or null when none does.
        /// </summary>
        private CUninstallModule findModule(string a_strName)
        {
            foreach (CUninstallModule module in m_modules)
            {
                if (string.Equals(module.name, a_strName, StringComparison.OrdinalIgnoreCase))
                {
                    return module;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at direct dependencies and compares names alone; the version in CModulInfo is
        /// ignored.
        /// </summary>
        private static bool dependsOn(CUninstallModule a_module, CUninstallModule a_needed)
        {
            foreach (CModulInfo info in a_module.dependentModules)
            {
                if (string.Equals(info.strModuleName, a_needed.name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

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

        /// <summary>
        /// True when a program of the project runs.
        /// </summary>
        public bool checkForRunningApplications()
        {
            foreach (Process process in Process.GetProcesses())
            {
                string strName;
                try
                {
                    // Reading the name of a process that has already exited throws, which the
                    // catch skips.
                    strName = process.ProcessName.ToLowerInvariant();
                }
                catch (InvalidOperationException)
                {
                    // the process has ended meanwhile
                    continue;
                }
                if (strName.EndsWith(".exe"))
                {
                    strName = strName.Substring(0, strName.Length - 4);
                }
                // A name must equal a stored program name exactly, after both are lower-cased and
                // stripped of ".exe".
                if (m_astrApplications.Contains(strName))
                {
                    CInstallLog.writeLogLine("CMainUninstallation: running application " + strName);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the project shows at most one module, so only the complete uninstall is offered.
        /// </summary>
        public bool isSingleUninstall()
        {
            int nVisible = 0;
            foreach (CUninstallModule module in m_modules)
            {
                if (!module.hidden)
                {
                    nVisible++;
                }
            }
            // Hidden modules are not counted, so a project with no visible module also returns
            // true.
            return nVisible <= 1;
        }

        public void selectAll()
        {
            foreach (CUninstallModule module in m_modules)
            {
                // Marks every module, hidden ones included, and then only refreshes group states;
                // it does not call checkUnusedModules.
                setState(module.treeNode, STATE_REMOVE);
            }
            afterModuleCheck();
        }

        public int getUninstallActionCount()
        {
            return getUninstallStepsCount();
        }

        /// <summary>
        /// Adds up the steps of all modules, whatever their tree state, the same way
        /// getModulesInUninstallOrder picks them.
        /// </summary>
        internal override int getUninstallStepsCount()
        {
            int nCount = 0;
            foreach (CUninstallModule module in m_modules)
            {
                nCount += module.getUninstallStepsCount();
            }
            return nCount;
        }

        /// <summary>
        /// Starts the removal of the chosen modules on a worker thread; progress events are raised on
        /// the thread of a_invokeControl.
        /// </summary>
        public void uninstall(Control a_invokeControl)
        {
            // The control is stored before the thread starts, so events from the worker are
            // already marshalled to it.
            m_invokeControl = a_invokeControl;
            Thread thread = new Thread(new ThreadStart(uninstall));
            thread.Name = "SIT uninstall";
            thread.Start();
        }

        /// <summary>
        /// Removes the chosen modules, modules that others need after those, then runs the remembered
        /// actions of the project. The last module's final event is held back until all is done, since it
        /// lets the wizard finish.
        /// </summary>
        public override void uninstall()
        {
            CInstallLog.writeLogLine("CMainUninstallation: uninstall of project " + m_strProjectName + " begin.");
            List<CUninstallModule> modules = getModulesInUninstallOrder();
            // Set before the loop so the handler can spot the last module while it runs.
            m_nModulesLeft = modules.Count;
            m_lastArgs = null;
            try
            {
                foreach (CUninstallModule module in modules)
                {
                    // The handler is attached only while this module runs, so each event comes
                    // from the module whose turn it is.
                    module.moduleInstallationEvent += new CInstallObject.ModuleInstallationProgressDelegate(module_moduleInstallationEvent);
                    module.uninstall();
                    module.moduleInstallationEvent -= new CInstallObject.ModuleInstallationProgressDelegate(module_moduleInstallationEvent);
                    m_nModulesLeft--;
                }
                // Runs only after every module has finished without throwing.
                CAddUninstallManager.uninstallPossibleActions(m_strProjectName);
                CInstallLog.writeLogLine("CMainUninstallation: uninstall of project " + m_strProjectName + " end.");
            }
            finally
            {
                // The held event is raised in finally, so it also fires when a module throws,
                // before the exception leaves the thread.
                if (m_lastArgs != null)
                {
                    raiseModuleInstallationEvent(m_lastModule, m_lastArgs);
                }
            }
        }

        /// <summary>
        /// Only modules that report steps take part. Each round takes the first open module that no
        /// other open module needs. For example, with A needing B and B needing C, the order is A,
        /// B, C. If every open module is needed, as in a cycle, open[0] is taken so the loop still
        /// ends.
        /// </summary>
        private List<CUninstallModule> getModulesInUninstallOrder()
        {
            List<CUninstallModule> open = new List<CUninstallModule>();
            foreach (CUninstallModule module in m_modules)
            {
                if (module.getUninstallStepsCount() > 0)
                {
                    open.Add(module);
                }
            }
            List<CUninstallModule> ordered = new List<CUninstallModule>();
            while (open.Count > 0)
            {
                // next: the first module that no other open module needs (the first one on a cycle)
                CUninstallModule next = open[0];
                foreach (CUninstallModule candidate in open)
                {
                    bool bNeeded = false;
                    foreach (CUninstallModule other in open)
                    {
                        if (other != candidate && dependsOn(other, candidate))
                        {
                            bNeeded = true;
                            break;
                        }
                    }
                    if (!bNeeded)
                    {
                        next = candidate;
                        break;
                    }
                }
                open.Remove(next);
                ordered.Add(next);
            }
            return ordered;
        }

        private void module_moduleInstallationEvent(object a_sender, CInstallObject.CModuleInstallationProgressEventArgs a_args)
        {
            // Held only when the last module reaches Value == maxValue; if it does so more than
            // once, the latest args win.
            if (m_nModulesLeft == 1 && a_args.Value == a_args.maxValue)
            {
                m_lastModule = (CUninstallModule)a_sender;
                m_lastArgs = a_args;
                return;
            }
            raiseModuleInstallationEvent(a_sender, a_args);
        }

        private void raiseModuleInstallationEvent(object a_sender, CInstallObject.CModuleInstallationProgressEventArgs a_args)
        {
            // Copies the handler first, so an unsubscribe between the null check and the call
            // cannot cause a null call.
            CInstallObject.ModuleInstallationProgressDelegate handler = moduleInstallationEvent;
            if (handler == null)
            {
                return;
            }
            if (m_invokeControl != null && m_invokeControl.InvokeRequired)
            {
                // Invoke is synchronous, so the worker waits until the UI thread has handled each
                // event.
                m_invokeControl.Invoke(handler, new object[] { a_sender, a_args });
            }
            else
            {
                handler(a_sender, a_args);
            }
        }

        /// <summary>
        /// After a module was marked for removal: hidden and shared modules that only removed modules needed
        /// are removed too; then every module a kept module needs is kept.
        /// </summary>
        public void checkUnusedModules()
        {
            // Repeats until a full pass changes nothing, because removing one module can free
            // another. For example, with removed A needing shared S, and S needing hidden H, S is
            // removed first and then H. A hidden or shared module that nothing depends on is left
            // as it is.
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                foreach (CUninstallModule needed in m_modules)
                {
                    if (isRemoved(needed) || !(needed.hidden || needed.type == CInstallationModule.TModuleType.Shared))
                    {
                        continue;
                    }
                    bool bUsed = false;
                    bool bStillNeeded = false;
                    foreach (CUninstallModule module in m_modules)
                    {
                        if (module != needed && dependsOn(module, needed))
                        {
                            bUsed = true;
                            if (!isRemoved(module))
                            {
                                bStillNeeded = true;
                            }
                        }
                    }
                    if (bUsed && !bStillNeeded)
                    {
                        setState(needed.treeNode, STATE_REMOVE);
                        bChanged = true;
                    }
                }
            }
            // A kept module may still need something this pass marked, so needed modules are set
            // back to keep.
            uncheckNeededModules();
        }

        /// <summary>
        /// Keeps every module that a kept module needs.
        /// </summary>
        public void uncheckNeededModules()
        {
            // Repeats because keeping a module makes its own dependencies needed in the next pass;
            // dependency names without a loaded module are ignored.
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                foreach (CUninstallModule module in m_modules)
                {
                    if (isRemoved(module))
                    {
                        continue;
                    }
                    foreach (CModulInfo info in module.dependentModules)
                    {
                        CUninstallModule needed = findModule(info.strModuleName);
                        if (needed != null && isRemoved(needed))
                        {
                            setState(needed.treeNode, STATE_KEEP);
                            bChanged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets group and root nodes from their modules: all removed, all kept, or partly.
        /// </summary>
        public void afterModuleCheck()
        {
            updateGroupNode(m_rootNode);
        }

        private static void updateGroupNode(TreeNode a_node)
        {
            foreach (TreeNode child in a_node.Nodes)
            {
                // Children are updated first, so each parent is passed to updateParentState after
                // its child nodes have their final states.
                updateGroupNode(child);
            }
            IXRIRIO.TriStateTreeView.CTriStateTreeView.updateParentState(a_node);
        }
    }
}

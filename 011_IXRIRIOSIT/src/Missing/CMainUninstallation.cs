using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;
using System.IO;
using System.Windows.Forms;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    public class CMainUninstallation : CUninstallObject
    {
        public CMainUninstallation(Control a_owner, string a_strProjectName, CLanguageResourceManager a_rm) { }
        public TreeNode rootNode { get; }
        public string displayName { get; }
        public bool checkForRunningApplications() { throw new System.NotImplementedException(); }
        public bool isSingleUninstall() { throw new System.NotImplementedException(); }
        public void selectAll() { throw new System.NotImplementedException(); }
        public int getUninstallActionCount() { throw new System.NotImplementedException(); }
        public void uninstall(Control a_invokeControl) { throw new System.NotImplementedException(); }
        public override void uninstall() { throw new System.NotImplementedException(); }
        internal override int getUninstallStepsCount() { throw new System.NotImplementedException(); }
        public void checkUnusedModules() { throw new System.NotImplementedException(); }
        public void uncheckNeededModules() { throw new System.NotImplementedException(); }
        public void afterModuleCheck() { throw new System.NotImplementedException(); }
    }
}

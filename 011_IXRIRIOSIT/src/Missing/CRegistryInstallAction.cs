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
    public class CRegistryInstallAction : IInstallAction, IUninstallAction
    {
        public CRegistryInstallAction(string a_strKey, string a_strValue, string a_strType, TPlatform a_platform, int a_nModuleVersion, CLanguageResourceManager a_rm) { }
        public int installSortId { get; }
        public int uninstallSortId { get; }
        public void install(CIUninstallActionCollection a_addUninstallActions) { throw new System.NotImplementedException(); }
        public void setInstallPath(string a_strInstallPath) { throw new System.NotImplementedException(); }
        public string getInstallText() { throw new System.NotImplementedException(); }
        public bool uninstall() { throw new System.NotImplementedException(); }
        public void setUninstallPath(string a_strUninstallPath) { throw new System.NotImplementedException(); }
        public string getUninstallText() { throw new System.NotImplementedException(); }
    }
}

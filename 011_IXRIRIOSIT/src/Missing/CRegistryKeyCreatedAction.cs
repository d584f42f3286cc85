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
    public class CRegistryKeyCreatedAction : IUninstallAction
    {
        public CRegistryKeyCreatedAction(string a_strBaseKey, string a_strNewKey, CLanguageResourceManager a_rm, TPlatform a_platform) { }
        public string baseKey { get; }
        public string newKey { get; }
        public TPlatform platform { get; }
        public int uninstallSortId { get; }
        public bool uninstall() { throw new System.NotImplementedException(); }
        public void setUninstallPath(string a_strUninstallPath) { throw new System.NotImplementedException(); }
        public string getUninstallText() { throw new System.NotImplementedException(); }
    }
}

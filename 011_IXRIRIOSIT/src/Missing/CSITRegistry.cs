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
    public static class CSITRegistry
    {
        public static bool anyProjectsInstalled() { throw new System.NotImplementedException(); }
        public static string getModuleInstallLanguage(string a_strProject, string a_strModule) { throw new System.NotImplementedException(); }
        public static string getInstalledPath(string a_strProject, string a_strModule) { throw new System.NotImplementedException(); }
        public static bool getDebugMode() { throw new System.NotImplementedException(); }
    }
}

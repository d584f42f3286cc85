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
    public static class CLoadFile
    {
        public static string datFileName { set { } }
        public static void setLanguageManager(CLanguageResourceManager a_rm) { throw new System.NotImplementedException(); }
        public static void setAlternateSearchPath(string a_strPath) { throw new System.NotImplementedException(); }
        public static Stream loadFile(string a_strFileName, string a_strModuleName, out DateTime a_date) { throw new System.NotImplementedException(); }
    }
}

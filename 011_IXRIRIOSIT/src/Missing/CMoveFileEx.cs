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
    public static class CMoveFileEx
    {
        public static void DeleteFile(string a_strPath) { throw new System.NotImplementedException(); }
        public static void MoveFileEx(string a_strSource, string a_strDestination) { throw new System.NotImplementedException(); }
        public static bool isRestartPending() { throw new System.NotImplementedException(); }
        public static bool willBeDeleted(string a_strPath) { throw new System.NotImplementedException(); }
    }
}

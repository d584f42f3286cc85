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

namespace IXRIRIO.SdcBaseGUI
{
    public class CCOMConnectionDlg : System.Windows.Window
    {
        public CCOMConnectionDlg(IClientConnection a_connection, CBaseLanguageResourceManager a_rm, string[] a_strConnectionNames, string[] a_strConnectionValues, int a_nConnectionCount, bool a_bFlag, string[] a_strExtra, int a_nExtra) { }
    }
}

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

namespace IXRIRIO.Win32Mapi
{
    public class CMapi
    {
        public CMapi() { }
        public void AddRecip(string a_strAddress, string a_strName, bool a_bCC) { throw new System.NotImplementedException(); }
        public void Attach(string a_strFile) { throw new System.NotImplementedException(); }
        public bool Send(string a_strSubject, string a_strBody) { throw new System.NotImplementedException(); }
        public string Error() { throw new System.NotImplementedException(); }
        public static string convertToHTMLString(string a_strText) { throw new System.NotImplementedException(); }
    }
}

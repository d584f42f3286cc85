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

namespace IXRIRIO.ResourceManager
{
    public class CLanguageResourceManager
    {
        public CLanguageResourceManager(string a_strXmlFile) { }
        public CLanguageResourceManager(CTurboDataTable a_languageTable) { }
        public void setLanguage(string a_strIso3Language) { throw new System.NotImplementedException(); }
        public string getLanguage() { throw new System.NotImplementedException(); }
        public string getString(string a_strKey) { throw new System.NotImplementedException(); }
    }
}

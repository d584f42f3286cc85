using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.BaseResourceManager
{
    public class CBaseLanguageResourceManager
    {
        public CBaseLanguageResourceManager(string a_strXmlFile) { }
        public CBaseLanguageResourceManager(CTurboDataTable a_languageTable) { }
        protected CTurboDataTable m_mainTable;
        public string language { get; }
        public string currentLanguage { get; }
        public event EventHandler languageChangedEvent;
        public CultureInfo[] getAvailableLanguages() { throw new System.NotImplementedException(); }
        public string getString(string a_strKey) { throw new System.NotImplementedException(); }
        public string getString(string a_strKey, bool a_bReturnNullIfMissing) { throw new System.NotImplementedException(); }
        public void setLanguage(string a_strIso3Language) { throw new System.NotImplementedException(); }
        public void translateObject(object a_object) { throw new System.NotImplementedException(); }
    }
}

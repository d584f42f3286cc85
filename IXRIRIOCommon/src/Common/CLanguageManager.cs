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

namespace IXRIRIO.Common
{
    public static class CLanguageManager
    {
        public static string currentThreeLetterIsoLanguageName { get; }
        public static CBaseLanguageResourceManager getLanguageResourceManager(string a_strXmlFile) { throw new System.NotImplementedException(); }
        public static void setLanguage(string a_strIso3Language) { throw new System.NotImplementedException(); }
    }
}

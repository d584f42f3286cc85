using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.TurboDataSet
{
    public class CTurboDataSet
    {
        public CTurboDataSet() { }
        public CTurboDataSet(string a_strName) { }
        public void readXml(string a_strFile) { throw new System.NotImplementedException(); }
        public void readXml(string a_strFile, bool a_bUseCache) { throw new System.NotImplementedException(); }
        public void saveXml(string a_strFile) { throw new System.NotImplementedException(); }
        public CTurboDataTable getTable(string a_strName) { throw new System.NotImplementedException(); }
        public void addTable(CTurboDataTable a_table) { throw new System.NotImplementedException(); }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    public struct TServerProperties
    {
        public bool bAdditionalServices;
        public bool bMultiSCM;
        public bool bReadOnly;
        public bool bWebServer;
        public int nMaxGroups;
        public int nMaxItems;
        public int nServerCommandDelay;
        public string strComputerName;
        public string strServer;
        public string strUserName;
    }
}

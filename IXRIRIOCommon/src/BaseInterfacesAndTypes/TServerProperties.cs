/*
 * Value type that getServerProperties returns: feature flags, group and item limits, a command
 * delay and name strings.
 */
using System;
using System.Collections.Generic;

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

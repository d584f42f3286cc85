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
using IXRIRIO.CommonWPFControls;
using IXRIRIO.MemopenAddOn;

namespace MemopenAddOn
{
    internal class TLoggingHeader
    {
        public int nSerialNumber;
        public ushort nVersion;
        public uint nBeginTime;
    }
}

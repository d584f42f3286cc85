using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.PureBaseTools
{
    public class CPerformanceCounter
    {
        public CPerformanceCounter() { }
        public void start() { throw new System.NotImplementedException(); }
        public long endus() { throw new System.NotImplementedException(); }
        public static long getAbsoluteMS() { throw new System.NotImplementedException(); }
    }
}

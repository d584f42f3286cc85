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
    public abstract class CMyBaseWorkerThread
    {
        protected CMyBaseWorkerThread() { }
        protected volatile bool m_bTerminate;
        protected abstract int workerMain();
        public void startThread() { throw new System.NotImplementedException(); }
        public void stopThread() { throw new System.NotImplementedException(); }
        public void waitForTerminate() { throw new System.NotImplementedException(); }
    }
}

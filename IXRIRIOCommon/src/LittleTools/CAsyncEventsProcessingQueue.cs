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

namespace IXRIRIO.LittleTools
{
    public class CAsyncEventsProcessingQueue : IDisposable
    {
        public CAsyncEventsProcessingQueue() { }
        public IInvokeObject invokeObject { get; set; }
        public void queueEvent(CBaseEvent a_event) { throw new System.NotImplementedException(); }
        public void Dispose() { throw new System.NotImplementedException(); }
    }
}

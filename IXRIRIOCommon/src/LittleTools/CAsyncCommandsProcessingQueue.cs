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
    public class CAsyncCommandsProcessingQueue : IDisposable
    {
        public CAsyncCommandsProcessingQueue(IAsyncProcessingQueueCommand a_autoCommand) { }
        public int maxCommandsCount { get; set; }
        public void queueCommand(IAsyncProcessingQueueCommand a_command) { throw new System.NotImplementedException(); }
        public void Dispose() { throw new System.NotImplementedException(); }
    }
}

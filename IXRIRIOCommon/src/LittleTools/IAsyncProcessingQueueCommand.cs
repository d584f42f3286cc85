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
    public interface IAsyncProcessingQueueCommand
    {
        int asyncDelay { get; set; }
        bool isAsync { get; set; }
        bool isCancelled { get; set; }
        void process();
    }
}

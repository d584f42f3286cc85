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
    public interface IInvokeObject
    {
        bool isInvokeRequired { get; }
        object invoke(Delegate a_method);
        object invoke(Delegate a_method, params object[] a_args);
        void beginInvoke(Delegate a_method);
        void beginInvoke(Delegate a_method, params object[] a_args);
        void pumpInvokes();
    }
}

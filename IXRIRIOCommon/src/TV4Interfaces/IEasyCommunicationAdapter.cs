/*
 * Disposable adapter for reading and writing items. It has async read and write calls, read, write
 * and error result events, a settable invokeObject, and a sync read returning a string.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TV4Interfaces
{
    public interface IEasyCommunicationAdapter : IDisposable
    {
        IInvokeObject invokeObject { get; set; }
        event ReadResultEventHandler readAsyncResultEvent;
        event WriteResultEventHandler writeAsyncResultEvent;
        event ErrorEventHandler errorResultEvent;
        IRemoteClientConnection getRemoteClientConnection();
        IClientDeviceCommunication getClientDeviceCommunication();
        string getParameterErrorText(CReadWriteParameter a_parameter);
        void readAsync(string a_strItem);
        void writeAsync(string a_strItem, double a_dValue);
        void writeAsync(string a_strItem, string a_strValue);
        string readSyncWithMessageQueue(string a_strItem);
    }
}

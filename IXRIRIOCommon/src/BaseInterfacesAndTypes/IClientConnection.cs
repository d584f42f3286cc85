/*
 * Declares a client's connection to a device, adding connection choice, language, communication
 * parameters, server properties, additional services, notification settings and monitor functions
 * to the group read/write calls of IClientDeviceCommunication. Only signatures are declared here,
 * so call order and behaviour belong to each implementation.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    public interface IClientConnection : IClientDeviceCommunication
    {
        string connection { get; set; }
        string language { get; set; }
        string scmTypeName { get; }
        string moduleName { get; }
        bool isDeviceConnected { get; }
        bool isServerConnected { get; }
        bool isLocalConnection { get; }
        TimeSpan pingTime { get; }
        /// <summary>
        /// Handlers get the password by ref and return a bool to the code that raises the event.
        /// </summary>
        event RequestPasswordDelegate requestPasswordEvent;
        void setScmTypeName(string a_strTypeName);
        IList<string> getPossibleConnections();
        void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
        string getCommunicationParameter(string a_strParameterName);
        IList<string> getCommunicationParameterNames();
        void connectToDevice();
        void disconnectFromDevice();
        TServerProperties getServerProperties();
        /// <summary>
        /// The returned int handle is what releaseAdditonalService takes to release the service.
        /// </summary>
        int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams);
        void releaseAdditonalService(int a_nHandle);
        string[] getNotificationMethod();
        void setNotificationMethod(string[] a_strParams);
        void testNotification();
        IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions();
        /// <summary>
        /// The description is passed by ref, so an implementation can change the caller's struct.
        /// </summary>
        void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc);
        void unregisterMonitorFunction(Guid a_functionDescGuid);
    }
}

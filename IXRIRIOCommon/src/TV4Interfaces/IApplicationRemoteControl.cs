/*
 * Remote control of the application. It exposes whether the device connection is open and raises
 * events when that state or the version changes. It reads and sets communication parameters.
 * Connecting, disconnecting, showing the connection dialog, and reading or writing tree nodes or
 * the whole device are begin methods; each takes an asyncCommunicationDelegate callback and a tag
 * object.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    public interface IApplicationRemoteControl
    {
        bool isDeviceConnectionOpen { get; }
        event EventHandler isDeviceConnectionOpenChangedEvent;
        event EventHandler versionChangedEvent;
        string getCommunicationParamameter(string a_strName);
        IList<string> getCommunicationParameterNames();
        void setCommunicationParams(SortedList<string, string> a_params);
        void beginConnectToDevice(Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bFlag, object a_tag);
        void beginDisconnectFromDevice(Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag);
        void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag);
        void beginReadTreeNodes(IList<IBaseTreeNode> a_nodes, bool a_b1, bool a_b2, bool a_b3, bool a_b4, asyncCommunicationDelegate a_callback, object a_tag);
        void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag);
        void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bFlag);
    }
}

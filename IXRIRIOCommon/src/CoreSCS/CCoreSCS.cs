/*
 * Keeps a locked list of client connections and releases each one when it is dropped or when the
 * server closes. A connection starts without an SCM. setScmTypeName loads the named type by
 * reflection, creates it with its parameterless constructor and hands it the connection and
 * language stored so far. Until then, only the connection, language, scmTypeName and status
 * members work; every other call throws InvalidOperationException through the scm property.
 * Releasing disconnects a connected device, disposes the SCM if it is IDisposable and forgets it,
 * so the connection can be bound again.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// The communication server: hands out client connections. A client connection is bound to one SCM
    /// (the driver of a device type) by setScmTypeName("Namespace.Type, Assembly"); the SCM type is loaded
    /// by that name, must implement IClientConnection, and every call of the client is forwarded to it.
    /// </summary>
    public class CCoreSCS
    {
        /// <summary>
        /// Locked on itself. createNewClientConnection is the only method that adds to it, so every
        /// entry is a CScsClientConnection.
        /// </summary>
        private readonly List<IClientConnection> m_clientConnections = new List<IClientConnection>();

        public CCoreSCS()
        {
        }

        public IClientConnection createNewClientConnection()
        {
            CScsClientConnection clientConnection = new CScsClientConnection();
            lock (m_clientConnections)
            {
                m_clientConnections.Add(clientConnection);
            }
            return clientConnection;
        }

        public void dropClientConnection(IClientConnection a_connection)
        {
            lock (m_clientConnections)
            {
                // An unknown or already dropped connection returns here, so dropping twice does
                // nothing. release runs after the lock is left, so a slow device disconnect does
                // not hold the list.
                if (!m_clientConnections.Remove(a_connection))
                {
                    return;
                }
            }
            ((CScsClientConnection)a_connection).release();
        }

        public void close()
        {
            IClientConnection[] clientConnections;
            lock (m_clientConnections)
            {
                // A snapshot is needed because dropClientConnection removes entries from the list,
                // which would break a direct enumeration.
                clientConnections = m_clientConnections.ToArray();
            }
            foreach (IClientConnection clientConnection in clientConnections)
            {
                dropClientConnection(clientConnection);
            }
        }

        /// <summary>
        /// Client side of one connection; forwards to the SCM once the SCM type is known.
        /// </summary>
        private class CScsClientConnection : IClientConnection
        {
            /// <summary>
            /// Null until setScmTypeName succeeds, and null again after release.
            /// </summary>
            private IClientConnection m_scm;
            /// <summary>
            /// These values are held until an SCM exists and are copied into each newly created
            /// one, so values set earlier survive a change of SCM type.
            /// </summary>
            private string m_strConnection = "COM1";
            private string m_strLanguage = "eng";
            private string m_strScmTypeName;

            private IClientConnection scm
            {
                get
                {
                    // Every forwarding member below goes through here, so each of them throws
                    // until an SCM type is set.
                    if (m_scm == null)
                    {
                        throw new InvalidOperationException("No SCM selected: call setScmTypeName first.");
                    }
                    return m_scm;
                }
            }

            public void release()
            {
                if (m_scm == null)
                {
                    return;
                }
                // A connected device is disconnected before Dispose. The reference is then
                // cleared, so a second release returns at once.
                if (m_scm.isDeviceConnected)
                {
                    m_scm.disconnectFromDevice();
                }
                IDisposable disposable = m_scm as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                m_scm = null;
            }

            public void setScmTypeName(string a_strTypeName)
            {
                // Asking again for the type that is already loaded keeps the existing SCM and its
                // device connection.
                if (m_scm != null && a_strTypeName == m_strScmTypeName)
                {
                    return;
                }
                // The old SCM is released before the new type is loaded, so if loading throws, the
                // connection is left with no SCM.
                release();
                // Type.GetType with true throws if the name does not resolve. The cast throws
                // InvalidCastException if the type does not implement IClientConnection, and
                // Activator needs a public parameterless constructor.
                Type scmType = Type.GetType(a_strTypeName, true);
                IClientConnection scmInstance = (IClientConnection)Activator.CreateInstance(scmType);
                // The new SCM receives the stored connection and language before it becomes
                // visible through m_scm.
                scmInstance.connection = m_strConnection;
                scmInstance.language = m_strLanguage;
                m_scm = scmInstance;
                m_strScmTypeName = a_strTypeName;
            }

            public string connection
            {
                // Reads come from the SCM when one exists, otherwise from the stored value.
                get { return m_scm != null ? m_scm.connection : m_strConnection; }
                set
                {
                    // The value is stored as well as forwarded, so it also applies to any SCM
                    // created later.
                    m_strConnection = value;
                    if (m_scm != null)
                    {
                        m_scm.connection = value;
                    }
                }
            }

            public string language
            {
                get { return m_scm != null ? m_scm.language : m_strLanguage; }
                set
                {
                    m_strLanguage = value;
                    if (m_scm != null)
                    {
                        m_scm.language = value;
                    }
                }
            }

            public string scmTypeName { get { return m_strScmTypeName; } }
            public string moduleName { get { return scm.moduleName; } }
            /// <summary>
            /// Without an SCM this reports false instead of throwing.
            /// </summary>
            public bool isDeviceConnected { get { return m_scm != null && m_scm.isDeviceConnected; } }
            /// <summary>
            /// Fixed answers: the server is always reported as connected and local, with zero ping
            /// time.
            /// </summary>
            public bool isServerConnected { get { return true; } }
            public bool isLocalConnection { get { return true; } }
            public TimeSpan pingTime { get { return TimeSpan.Zero; } }
            public event RequestPasswordDelegate requestPasswordEvent;

            public IList<string> getPossibleConnections() { return scm.getPossibleConnections(); }
            public void setCommunicationParameters(SortedList<string, string> a_communicationParameters) { scm.setCommunicationParameters(a_communicationParameters); }
            public string getCommunicationParameter(string a_strParameterName) { return scm.getCommunicationParameter(a_strParameterName); }
            public IList<string> getCommunicationParameterNames() { return scm.getCommunicationParameterNames(); }
            public void connectToDevice() { scm.connectToDevice(); }
            public void disconnectFromDevice() { scm.disconnectFromDevice(); }
            public TServerProperties getServerProperties() { return scm.getServerProperties(); }
            public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams) { return scm.requestAdditionalService(a_strName, a_strLocalParams, a_strRemoteParams); }
            public void releaseAdditonalService(int a_nHandle) { scm.releaseAdditonalService(a_nHandle); }
            public string[] getNotificationMethod() { return scm.getNotificationMethod(); }
            public void setNotificationMethod(string[] a_strParams) { scm.setNotificationMethod(a_strParams); }
            public void testNotification() { scm.testNotification(); }
            public IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions() { return scm.getMonitorFunctions(); }
            public void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc) { scm.registerMonitorFunction(ref a_monitorFunctionDesc); }
            public void unregisterMonitorFunction(Guid a_functionDescGuid) { scm.unregisterMonitorFunction(a_functionDescGuid); }
            public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters) { scm.readGroupAsync(a_strGroupName, a_parameters); }
            public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters) { scm.writeGroupAsync(a_strGroupName, a_parameters); }
            /// <summary>
            /// The out values come straight from the SCM.
            /// </summary>
            public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_error, out byte a_nProgress) { scm.getAsyncGroupState(a_strGroupName, out a_error, out a_nProgress); }
            public void clearGroup(string a_strGroupName) { scm.clearGroup(a_strGroupName); }
            public void clearAllGroups() { scm.clearAllGroups(); }
            public void abortAsyncGroupAction(string a_strGroupName) { scm.abortAsyncGroupAction(a_strGroupName); }
            public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_parameters) { scm.readGroupCyclicRegister(a_strGroupName, a_parameters); }
            public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName) { return scm.getGroupMembers(a_strGroupName); }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.CoreSCS;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2SeggerLib.DeviceFunctions;

namespace IXRIRIO.FLoad2SeggerLib
{
    /// <summary>
    /// Base for device managers: owns the SCS client, the current client connection and the device
    /// object, and raises the manager events. Subclasses supply the module-specific parameters, the
    /// SCM type name and the firmware, reboot and registry operations.
    /// </summary>
    public abstract class CBaseDeviceManager : IBaseDeviceManager
    {
        #region Fields
        //
        // The key is the name of the communication parameter.
        // The value is the assigned value.
        //
        private SortedList<string, string> m_commParamsList;

        //
        // The current client-side connection (e.g. COM1).
        //
        protected IClientConnection m_currentClientConnection;

        /// <summary>
        /// Replaced by every initCommunication call. The old instance is disposed before its
        /// connection is disconnected or dropped.
        /// </summary>
        private CDevice m_device;

        //
        // A lock for critical operations with the m_device object
        //
        private object m_deviceLock = new object();

        //
        // The SCS-client object.
        //
        private CCoreSCS m_scs = new CCoreSCS();
        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Protected so that only subclasses, which supply the abstract members, can be created.
        /// </summary>
        protected CBaseDeviceManager() { }
        #endregion

        #region Properties
        public abstract bool isBootloaderConnected { get; }
        public abstract bool isFirmwareLoaded { get; }
        public abstract CBaseHexFile[] loadedFirmwareFiles { get; }
        public abstract int maxErrorRetries { get; set; }

        public bool automaticModeEnabled { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="CDevice"/> object.
        /// </summary>
        /// <value>The <see cref="CDevice"/> object.</value>
        protected CDevice device
        {
            // The lock only guards the read of the reference. A caller still holds the object
            // after the lock is released, so a concurrent initCommunication or Dispose can dispose
            // it while it is in use.
            get {
                // make it multi-thread safe using a lock
                lock(m_deviceLock) {
                    return m_device;                    
                }
            }
            set {
                // make it multi-thread safe using a lock
                lock (m_deviceLock) {
                    m_device = value;
                }
            }
        }

        public IMessageProvider messageProvider { get; set; }
        #endregion

        #region Events
        public event EventHandler communicationChangedEvent;
        public event EventHandler communicationErrorEvent;
        public event EventHandler deviceChangedEvent;
        public event EventHandler deviceDataChangedEvent;
        public event EventHandler deviceFunctionStartedEvent;
        public event FirmwareDataReadEventHandler firmwareDataReadEvent;
        public event EventHandler firmwareUpdateFinishedEvent;
        #endregion

        #region IBaseDeviceManager Members
        /// <summary>
        /// Reads m_device without taking m_deviceLock, so it throws if no communication has been
        /// initialized yet.
        /// </summary>
        public CDeviceFunctionStatusInfo getDeviceFunctionStatus()
        {
            return m_device.getDeviceFunctionStatus();
        }

        /// <summary>
        /// Returns true if the last firmware update thread was successful. A new transaction resets the return value to false.        
        /// </summary>
        public bool wasLastFirmwareUpdateSuccessful { get; protected set; }
        #endregion

        #region ICommunicationManager Members
        /// <summary>
        /// Changes the (low-level) client connection to a new one and raises the communicationChanged event.
        /// </summary>
        /// <param name="a_strConnection">The new connection, e.g. COM1 or Bus Pirate@COM2.</param>
        public void changeCommunication(string a_strConnection)
        {
            // Passing true always drops the current client connection and creates a new one,
            // instead of reusing it.
            this.initCommunication(a_strConnection, null, true); 
        }

        /// <summary>
        /// Changes the (low-level) client connection to a new one and raises the communicationChanged event.
        /// </summary>
        /// <param name="a_strConnection">The new connection, e.g. COM1 or Bus Pirate@COM2.</param>
        /// <param name="a_customCommParamsList">
        /// Additional parameters which either override existing values or define non-existing parameters.
        /// </param>
        public void changeCommunication(string a_strConnection, SortedList<string, string> a_customCommParamsList)
        {
            this.initCommunication(a_strConnection, a_customCommParamsList, true);
        }

        /// <summary>
        /// Gets the current client connection, e.g. COM1.
        /// </summary>
        public string currentConnection
        {
            get {
                if (m_currentClientConnection == null)
                {
                    return null;
                }

                return m_currentClientConnection.connection;
            }
        }

        /// <summary>
        /// Gets the value of a property that is specific for the current selected device.
        /// </summary>
        public virtual object getAdditionalValue(string a_strKey)
        {
            // Throws if no client connection exists yet, unlike currentConnection and
            // getPossibleConnections, which return null in that case.
            return m_currentClientConnection.getCommunicationParameter(a_strKey);
        }

        public abstract void setAdditionalValue(string a_strKey, object a_value);

        /// <summary>
        /// Gets the value of the communication parameter identified by the key a_strCommParamKey.
        /// </summary>
        /// <param name="a_strCommParamKey">The key of the communcation parameter.</param>
        public string getCommunicationParameterValue(string a_strCommParamKey)
        {
            // ToLower is culture-sensitive, while getAllCommunicationParameters stores keys with
            // ToLowerInvariant. Under some cultures, such as Turkish, a key containing 'I' can
            // miss the stored entry.
            a_strCommParamKey = a_strCommParamKey.ToLower();
            if (m_commParamsList != null && m_commParamsList.ContainsKey(a_strCommParamKey))
            {
                return m_commParamsList[a_strCommParamKey];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the possible connections (e.g. COM1, COM2...).
        /// </summary>
        public IList<string> getPossibleConnections()
        {
            if (m_currentClientConnection == null)
            {
                return null;
            }
            else
            {
                return m_currentClientConnection.getPossibleConnections();
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the communication is valid or not.
        /// </summary>
        public bool isCommunicationValid { get; protected set; }

        public abstract string[] loadSettingsFromRegistry(RegistryKey a_registryKey);

        public abstract void saveSettingsToRegistry(RegistryKey a_registryKey, bool a_bFileLoadEnabled);

        public abstract void setFirmwareFiles(CFirmwareFileStorage a_firmwareFileStorage);

        public abstract void startDeviceRebooting();

        public abstract void startFirmwareUpdate();

        public abstract void startService();
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Order matters: device threads are stopped first, while the connection they talk through
        /// is still alive. After that the connection is dropped and SCS is closed.
        /// </summary>
        public void Dispose()
        {
            // make it multi-thread safe using a lock
            lock(m_deviceLock)
            {
                CTracer.traceMethodBegin("CBaseDeviceManager.Dispose");

                // first dispose the device object to stop all activities of the modules communication
                if (m_device != null) {
                    CTracer.traceInfo("CBaseDeviceManager.Dispose", "Disposing device object...");
                    
                    // first cancel a potential previously started async device function
                    this.abortCurrentDeviceFunction();

                    m_device.Dispose();
                    CTracer.traceInfo("CBaseDeviceManager.Dispose", "Device object disposed.");
                }

                // then close the SCS connection
                if (m_currentClientConnection != null) {
                    CTracer.traceInfo("CBaseDeviceManager.Dispose", "Dropping client connection and closing SCS...");
                    // SCS is only closed when a client connection exists. Without one, m_scs stays
                    // open and non-null.
                    m_scs.dropClientConnection(m_currentClientConnection);
                    m_currentClientConnection = null;
                    CTracer.traceInfo("CBaseDeviceManager.Dispose", "Client connection dropped.");

                    // close SCS, client version
                    m_scs.close();
                    // Set to null, so any later initCommunication on this instance throws a
                    // NullReferenceException.
                    m_scs = null;
                    CTracer.traceInfo("CBaseDeviceManager.Dispose", "SCS closed.");
                }
            }

            CTracer.traceMethodEnd("CBaseDeviceManager.Dispose");
        }
        #endregion

        #region Methods
        public void abortCurrentDeviceFunction()
        {
            CTracer.traceMethodBegin("CBaseDeviceManager.abortCurrentDeviceFunction");
            try {
                // Throws if m_device is null, that is, before the first successful
                // initCommunication.
                m_device.abortCurrentDeviceFunction();
            }
            finally {
                CTracer.traceMethodEnd("CBaseDeviceManager.abortCurrentDeviceFunction");    
            }
        }

        /// <summary>
        /// Retrieves all communication parameters needed for the connection.
        /// Depending on the selected device, these parameters are different.
        /// </summary>
        /// <param name="a_customCommParamsDic">Additional parameters which either override existing values or define non-existing parameters.</param>
        private SortedList<string, string> getAllCommunicationParameters(SortedList<string, string> a_customCommParamsDic)
        {
            // Rebuilt from the module defaults on every call, so earlier custom values are lost
            // unless they are passed in again.
            m_commParamsList = this.getModuleSpecificCommunicationParameters();

            if (a_customCommParamsDic != null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in a_customCommParamsDic)
                {
                    // Keys are stored in invariant lower case, so "Baud" and "baud" end up as one
                    // entry and the later one wins.
                    string strKey = keyValuePair.Key.ToLowerInvariant();
                    switch (strKey) {
                        #region keys to be ignored
                        // Consumed only during this initialization. Keeping it out of
                        // m_commParamsList also keeps it out of a later restartCommunication,
                        // which replays that list.
                        case "disableautocommunicationparameterdetection":
                            // do not cache this value, it is necessary only once for init communication!
                            break;
                        #endregion

                        #region default case
                        default:
                            //
                            // Replace a parameter that already exists or add it.
                            //
                            if (m_commParamsList.ContainsKey(strKey))
                            {
                                // Replace value.
                                m_commParamsList[strKey] = keyValuePair.Value;
                            }
                            else
                            {
                                // Add new parameter with value.
                                m_commParamsList.Add(strKey, keyValuePair.Value);
                            }
                            break;
                        #endregion
                    }
                }
            }

            return m_commParamsList;
        }

        protected abstract SortedList<string, string> getModuleSpecificCommunicationParameters();

        /// <summary>
        /// Inits the communication with the selected client connection and selected device.
        /// </summary>
        /// <param name="a_strConnection">Low-level connection string for the device. Pass NULL to select the last used connection.</param>
        /// <param name="a_customCommParamsDic">Additional parameters which either override existing values or define non-existing parameters.</param>
        /// <param name="a_bDropExistingConnection">Pass TRUE to drop an existing connection, otherwise the existing one is reused.</param>
        protected void initCommunication(string a_strConnection, SortedList<string, string> a_customCommParamsDic, bool a_bDropExistingConnection)
        {
            // Callers are never sent an exception. A failure is reported through
            // communicationErrorEvent, and communicationChangedEvent is always queued afterwards.
            // Both run on pool threads, so their order is not guaranteed.
            try {
                // make it multi-thread safe using a lock
                lock (m_deviceLock) {
                    CTracer.traceMethodBegin("CBaseDeviceManager.initCommunication", a_strConnection, a_bDropExistingConnection);

                    //
                    // Get existing client connection or create a new one.
                    //
                    if (m_currentClientConnection != null) {
                        //
                        // Communication is not valid while we change it.
                        //
                        this.isCommunicationValid = false;

                        //
                        // Disconnect the existing device with the existing communication object.
                        //
                        if (m_device != null) {
                            CTracer.traceInfo("CBaseDeviceManager.initCommunication", "m_device.Dispose()");
                            // The device is disposed before the link is disconnected, so its
                            // worker threads have stopped before the connection goes away.
                            m_device.Dispose();
                        }

                        // If the client is connected to a device, stop this connection.
                        try {
                            // Disconnect errors are swallowed, so a broken old link can't stop a
                            // new connection from being set up.
                            if (m_currentClientConnection.isDeviceConnected) {
                                CTracer.traceInfo("CBaseDeviceManager.initCommunication", "m_currentClientConnection.disconnectFromDevice()");
                                m_currentClientConnection.disconnectFromDevice();
                            }
                        }
                        catch {
                            // Ignore exceptions.
                        }

                        if (a_bDropExistingConnection) {
                            //
                            // Drop existing connection.
                            //
                            CTracer.traceInfo("CBaseDeviceManager.initCommunication", "m_scs.dropClientConnection( m_currentClientConnection )");
                            m_scs.dropClientConnection(m_currentClientConnection);
                            m_currentClientConnection = null;
                        }
                    }

                    if (m_currentClientConnection == null) {
                        CTracer.traceInfo("CBaseDeviceManager.initCommunication", "m_scs.createNewClientConnection()");
                        // Null or empty a_strConnection falls back to "COM1", not to the last used
                        // connection.
                        m_currentClientConnection = m_scs.createNewClientConnection();

                        // Fill default connection parameters.
                        m_currentClientConnection.connection = !string.IsNullOrEmpty(a_strConnection) ? a_strConnection : "COM1";
                        m_currentClientConnection.language = CLanguageManager.currentThreeLetterIsoLanguageName;
                        m_currentClientConnection.setScmTypeName(this.scmTypeName);
                    }

                    //
                    // Set/Change all communication parameters.
                    //
                    m_currentClientConnection.setCommunicationParameters(this.getAllCommunicationParameters(a_customCommParamsDic));

                    //
                    // Connect the client to the server.
                    //
                    CTracer.traceInfo("CBaseDeviceManager.initCommunication", "m_currentClientConnection.connectToDevice()");
                    // If this throws, m_device still refers to the disposed instance and
                    // isCommunicationValid stays false.
                    m_currentClientConnection.connectToDevice();

                    CTracer.traceInfo("CBaseDeviceManager.initCommunication", "Creating new Device object");
                    // The new device starts its two worker threads in its constructor.
                    m_device = new CDevice();
                    m_device.clientDeviceCommunication = m_currentClientConnection;

                    //
                    // Finally, the communication is valid.
                    //
                    this.isCommunicationValid = true;
                }
            }
            catch (Exception ex) {
                CTracer.traceException("CBaseDeviceManager.initCommunication", ex);
                // Queued on a pool thread so handlers run outside m_deviceLock and don't block the
                // caller.
                ThreadPool.QueueUserWorkItem(delegate { onCommunicationErrorEvent(); });
            }
            finally {
                //
                // Raise event asynchronously (the finally clause makes this event always be raised,
                // also when exceptions above are generated - which is NOT always the desired behaviour
                // but this is backed up by raising the communicationError event, too).
                //
                ThreadPool.QueueUserWorkItem(delegate { onCommunicationChangedEvent(); });
                CTracer.traceMethodEnd("CBaseDeviceManager.initCommunication");    
            }
        }

        protected virtual void onCommunicationChangedEvent()
        {
            if (communicationChangedEvent != null) {
                CTracer.traceInfo("CBaseDeviceManager.communicationChangedEvent", "Raising communicationChanged event...");
                communicationChangedEvent(this, EventArgs.Empty);
            }
        }
        
        protected virtual void onCommunicationErrorEvent()
        {
            if (communicationErrorEvent != null) {
                CTracer.traceInfo("CBaseDeviceManager.communicationErrorEvent", "Raising communicationError event...");
                communicationErrorEvent(this, EventArgs.Empty);
            }
        }

        protected virtual void onDeviceChangedEvent()
        {
            if (deviceChangedEvent != null) {
                CTracer.traceInfo("CBaseDeviceManager.deviceChangedEvent", "Raising deviceChanged event...");
                deviceChangedEvent(this, EventArgs.Empty);
            }
        }

        protected virtual void onDeviceDataChangedEvent()
        {
            if (deviceDataChangedEvent != null) {
                CTracer.traceInfo("CBaseDeviceManager.deviceDataChangedEvent", "Raising deviceDataChanged event...");
                deviceDataChangedEvent(this, EventArgs.Empty);
            }
        }

        protected virtual void onFirmwareUpdateFinished()
        {
            if (firmwareUpdateFinishedEvent != null) {
                CTracer.traceInfo("CBaseDeviceManager.firmwareUpdateFinishedEvent", "Raising firmwareUpdateFinishedEvent event...");
                // Handlers are invoked on a pool thread, not on the caller's thread, so a UI
                // subscriber must marshal itself onto its own thread.
                ThreadPool.QueueUserWorkItem(delegate { firmwareUpdateFinishedEvent(this, EventArgs.Empty); });
            }
        }

        protected void onDeviceFunctionStartedEvent()
        {
            if (deviceFunctionStartedEvent != null) {
                CTracer.traceInfo("CBaseDeviceManager.deviceFunctionStartedEvent", "Raising deviceFunctionStarted event...");
                ThreadPool.QueueUserWorkItem(delegate { deviceFunctionStartedEvent(this, EventArgs.Empty); });
            }
        }

        /// <summary>
        /// Raises the firmwareDataReadEvent event.
        /// </summary>
        protected virtual void onFirmwareDataReadEvent(CHexDataBlock[] a_firmwareData)
        {
            if (firmwareDataReadEvent != null) {
                CTracer.traceInfo("CBaseDeviceManager.onFirmwareDataReadEvent", "Raising onFirmwareDataRead event...");
                // Raised synchronously on the calling thread, unlike the finished and started
                // events.
                firmwareDataReadEvent(this, new CFirmwareDataReadEventArgs(a_firmwareData));
            }
        }

        /// <summary>
        /// Reuses the existing client connection, without dropping it, and its connection string.
        /// It replays the cached parameters, which are rebuilt and merged again in
        /// initCommunication.
        /// </summary>
        protected void restartCommunication()
        {
            try {
                // make it multi-thread safe using a lock
                lock(m_deviceLock) {
                    CTracer.traceMethodBegin("CBaseDeviceManager.restartCommunication");

                    if (m_currentClientConnection != null) {
                        // m_deviceLock is re-entrant for the same thread, so initCommunication can
                        // take it again here without deadlocking.
                        this.initCommunication(m_currentClientConnection.connection, m_commParamsList, false);
                    }
                }
            }
            finally {
                CTracer.traceMethodEnd("CBaseDeviceManager.restartCommunication");
            }
        }

        protected abstract string scmTypeName { get; }
        #endregion
    }
}

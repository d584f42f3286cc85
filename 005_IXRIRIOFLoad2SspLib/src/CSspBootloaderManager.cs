using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2SspLib.BootloaderCommands;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.LittleTools;
using IXRIRIO.LittleTools.Collections;
using IXRIRIO.PureBaseTools;
using Microsoft.Win32;

namespace IXRIRIO.FLoad2SspLib
{
  //! Provides functions for communicating with a bootloader
  public partial class CSspBootloaderManager : IBaseDeviceManager, ICommunicationManager, IDisposable, IBootloaderCommandActions
  {
    //! Contains the constants of a device name
    private const string MODULE_NAME                = "SSP5_1";

    //! Contains the name of the connection
    private const string CONNECTION_REG_KEY_NAME    = "Connection";

    //! Contains the name of the file name
    private const string FW_FILE_NAME_REG_KEY_NAME  = "FileName";

    //! Contains the name of the last loaded firmwares folder
    private const string FW_FOLDER_REG_SUBKEY_NAME  = "LastLoadedFirmwares";

    //! Contains the string for debugging
    private const string DEBUG_STRING = "DEBUG";

    #region variables
    //! Contains whether the service is started
    private bool m_bServiceStarted;

    //! Contains the guid of the current bootloader device
    private Guid m_currentBootloaderGuid = Guid.Empty;

    //! Stores the bootloader data
    private CBootloaderDataStorage m_bootloaderDataStorage;

    //! Contains the bootloader identification command
    private CSspBootloaderIdentificationCommand m_bootloaderIdentificationCommand;

    //! Queues the commands
    private CAsyncCommandsProcessingQueue m_commandsQueue;

    //! Provides communication with bootloader
    private CSspCommunicationManager m_communicationManager;

    //! Contains the current bootloader command
    private CSspBaseBootloaderCommand m_currentBootloaderCommand;

    //! Handles event queuing
    private CAsyncEventsProcessingQueue m_eventsQueue = new CAsyncEventsProcessingQueue();

    //! Contains the custom communication param list for service start
    private SortedList<string, string> m_customCommParamsForServiceStart;

    //! Stores the firmware files
    private CFirmwareFileStorage m_firmwareFileStorage;

    //! Contains the current connection
    private string m_strCurrentConnection;
    #endregion

    #region properties
    //! Gets or sets whether the automatic mode is enabled
    public bool automaticModeEnabled { get; set; }

    //! Gets the bootloader data storage
    public CBootloaderDataStorage bootloaderDataStorage
    {
      get { return m_bootloaderDataStorage; }
    }

    //! Gets or sets the bootloader scan time after rebooting in seconds
    public int bootloaderScanTimeAfterRebootingInSeconds { get; set; }

    //! Gets or sets the invoke object used for raising queued events
    public IInvokeObject invokeObject
    {
      get { return m_eventsQueue.invokeObject; }
      set { m_eventsQueue.invokeObject = value; }
    }
    #endregion

    #region constructors and destructor
    //! Initializes a new instance of the CSspBootloaderManager class
    public CSspBootloaderManager()
    {
      // init variables
      m_bootloaderDataStorage = new CBootloaderDataStorage();
      m_bootloaderIdentificationCommand = new CSspBootloaderIdentificationCommand(this);
      m_communicationManager = new CSspCommunicationManager(bootloaderDataStorage);
      // Default wait for the bootloader to show up again after a reboot; it is passed to each new
      // reboot command when that command is created.
      bootloaderScanTimeAfterRebootingInSeconds = 7;

      // register event handlers for event queuing
      m_bootloaderDataStorage.DataChanged                   += m_bootloaderDataStorage_DataChanged;
      m_bootloaderIdentificationCommand.BootloaderConnected += m_bootloaderIdentificationCommand_BootloaderConnected;
      m_bootloaderIdentificationCommand.BootloaderDisconnected += m_bootloaderIdentificationCommand_BootloaderDisconnected;
      m_communicationManager.Connected                      += m_communicationManager_Connected;
      m_communicationManager.Disturbed                      += m_communicationManager_Disturbed;

      // initialize command queue with identification command as auto processing command
      m_commandsQueue = new CAsyncCommandsProcessingQueue(m_bootloaderIdentificationCommand); // register command to queue
      // Only one command may wait in the queue at a time; the identification command runs as the
      // queue's automatic command whenever nothing else is queued.
      m_commandsQueue.maxCommandsCount = 1; // restrict queue to descriptor length, because we need the descriptor for auto processing and parameter updating
    }
    #endregion

    #region '' event methods for firmware updating
 
    //! This method is called when the CSspFirmwareUpdateCommand was executed
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void firmwareUpdateCommand_Executed(object a_sender, EventArgs a_eventArgs)
    {
      CSspFirmwareUpdateCommand firmwareUpdateCommand = (CSspFirmwareUpdateCommand)a_sender;

      // unregister to the executed event of the firmware update command
      firmwareUpdateCommand.Executed -= firmwareUpdateCommand_Executed;

      // when command was successful, queue firmware updated event
      if ((!firmwareUpdateCommand.isCancelled) && (!firmwareUpdateCommand.isFailed))
      {
        // Set only on a clean finish; startFirmwareUpdate clears it first, so a cancelled or
        // failed run leaves it false.
        this.wasLastFirmwareUpdateSuccessful = true;
        m_eventsQueue.queueEvent(new CEventHandlerEvent(firmwareUpdateCommand, firmwareUpdateFinishedEvent, "FirmwareUpdateFinished_EventHandlerEvent"));
      }
    }

    #endregion


    #region '' event methods for firmware reading

    //! This method is called when the CSspFirmwareDataReadingCommand was executed
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void firmwareDataReadingCommand_Executed(object a_sender, EventArgs a_eventArgs)
    {
      CSspFirmwareDataReadingCommand firmwareDataReadingCommand = (CSspFirmwareDataReadingCommand)a_sender;

      // unregister to the executed event of the firmware reading command
      firmwareDataReadingCommand.Executed -= firmwareDataReadingCommand_Executed;

      // when command was successful, queue firmware read event
      if ((!firmwareDataReadingCommand.isCancelled) && (!firmwareDataReadingCommand.isFailed) && (firmwareDataReadingCommand.readHexDataBlocks != null))
        m_eventsQueue.queueEvent(new CSspFirmwareDataReadEvent(this, firmwareDataReadEvent, new CFirmwareDataReadEventArgs(firmwareDataReadingCommand.readHexDataBlocks)));
    }

    #endregion


    #region '' event methods for event queuing

    //! This method is called when the device data changed
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void m_bootloaderDataStorage_DataChanged(object a_sender, EventArgs a_eventArgs)
    {
      // The current GUID follows the storage, so later add and remove calls are checked against
      // the bootloader that last changed the data.
      m_currentBootloaderGuid = m_bootloaderDataStorage.guid;

      m_eventsQueue.queueEvent(new CEventHandlerEvent(a_sender, deviceDataChangedEvent, "DeviceDataChanged_EventHandlerEvent"));
    }

    //! This method is called when the bootloader was connected and started operation
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void m_bootloaderIdentificationCommand_BootloaderConnected(object a_sender, EventArgs a_eventArgs)
    {
      CTracer.traceMethodBegin("CSspBootloaderManager.m_bootloaderIdentificationCommand_BootloaderConnected");
      try
      {
        // restart communication manager to force reconnection to device (normally a new port or a new device)
        m_communicationManager.restart();

        // Automatic mode starts an update only when files are loaded; startFirmwareUpdate itself
        // returns quietly when no storage is loaded.
        if (this.automaticModeEnabled && m_firmwareFileStorage != null && m_firmwareFileStorage.firmwareFiles.Length > 0) // check if it's possible to start the automatic firmware update, when automatic mode is enabled
          this.startFirmwareUpdate();

        // queue event for connected bootloader
        m_eventsQueue.queueEvent(new CEventHandlerEvent(m_bootloaderDataStorage, deviceChangedEvent, "DeviceChanged_EventHandlerEvent"));
      }
      finally
      {
        CTracer.traceMethodEnd("CSspBootloaderManager.m_bootloaderIdentificationCommand_BootloaderConnected");
      }
    }

    //! This method is called when the bootloader was disconnected
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void m_bootloaderIdentificationCommand_BootloaderDisconnected(object a_sender, EventArgs a_eventArgs)
    {
      CTracer.traceMethodBegin("CSspBootloaderManager.m_bootloaderIdentificationCommand_BootloaderDisconnected");
      try
      {
        // restart communication manager to force a new port
        m_communicationManager.restart();

        // queue event for disconnected bootloader
        m_eventsQueue.queueEvent(new CEventHandlerEvent(m_bootloaderDataStorage, deviceChangedEvent, "DeviceChanged_EventHandlerEvent"));
      }
      finally
      {
        CTracer.traceMethodEnd("CSspBootloaderManager.m_bootloaderIdentificationCommand_BootloaderDisconnected");
      }
    }

    //! This method is called when the device has shown up
    /*!
     * \param a_sender The sender of this event
     * \param a_clientConnectionConnectedEventArgs The arguments of the event
     */
    private void m_communicationManager_Connected(object a_sender, CClientConnectionConnectedEventArgs a_clientConnectionConnectedEventArgs)
    {
      m_eventsQueue.queueEvent(new CEventHandlerEvent(this, communicationChangedEvent, "CommunicationChanged_EventHandlerEvent"));
    }

    //! This method is called when the communication is disturbed
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void m_communicationManager_Disturbed(object a_sender, EventArgs a_eventArgs)
    {
      m_eventsQueue.queueEvent(new CEventHandlerEvent(this, communicationErrorEvent, "CommunicationError_EventHandlerEvent"));
    }

    #endregion


    #region '' event methods for device functions

    //! This method is called when the bootloader command finished executing
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void m_currentBootloaderCommand_Executed(object a_sender, EventArgs a_eventArgs)
    {
      CSspBaseBootloaderCommand bootloaderCommand = (CSspBaseBootloaderCommand)a_sender;

      // unregister command from events
      bootloaderCommand.Executed  -= m_currentBootloaderCommand_Executed;
      bootloaderCommand.Executing -= m_currentBootloaderCommand_Executing;
    }

    //! This method is called when the bootloader command was started
    /*!
     * \param a_sender The sender of this event
     * \param a_eventArgs The arguments of the event
     */
    private void m_currentBootloaderCommand_Executing(object a_sender, EventArgs a_eventArgs)
    {
      // The queued event passes the current command as sender, not a_sender; when a newer command
      // has been queued since, that newer one is reported.
      m_eventsQueue.queueEvent(new CEventHandlerEvent(m_currentBootloaderCommand, BootloaderCommandExecuting, "BootloaderCommandExecuting_EventHandlerEvent"));
    }

    #endregion


    #region methods

    //! Aborts the current device function
    public void abortCurrentDeviceFunction()
    {
      CTracer.traceMethodBegin("CSspBootloaderManager.abortCurrentDeviceFunction");

      // With no command running this does nothing; cancelling only sets a flag that the command
      // checks while it runs.
      if (m_currentBootloaderCommand != null)
        m_currentBootloaderCommand.isCancelled = true;

      CTracer.traceMethodEnd("CSspBootloaderManager.abortCurrentDeviceFunction");
    }

    //! This event is raised when the bootloader has been changed
    public event EventHandler communicationChangedEvent;

    //! This event is raised when a communication error occurs
    public event EventHandler communicationErrorEvent;

    //! This event is raised when the bootloader connection state was changed
    public event EventHandler deviceChangedEvent;

    //! This event is raised when the bootloader data has changed
    public event EventHandler deviceDataChangedEvent;

    //! This event is raised when a device function was started
    public event EventHandler deviceFunctionStartedEvent;

    //! This event is raised when the binary data of the whole flash content has been read
    public event FirmwareDataReadEventHandler firmwareDataReadEvent;

    //! This event is raised when the firmware update has been finished
    public event EventHandler firmwareUpdateFinishedEvent;

    //! Gets the device function status information
    /*!
     * \return The device function status information
     */
    public CDeviceFunctionStatusInfo getDeviceFunctionStatus()
    {
      // when there is a command, retrieve info
      if (m_currentBootloaderCommand != null)
      {
        EDeviceFunctionErrorEnum eDeviceFunctionErrorEnum = EDeviceFunctionErrorEnum.None;

        // Any non-empty error text counts as a failure; only a reboot command that ran into its
        // timeout is reported as Timeout.
        if (string.IsNullOrEmpty(m_currentBootloaderCommand.errorText) == false)
        {
          eDeviceFunctionErrorEnum = EDeviceFunctionErrorEnum.Failed;

          if ((m_currentBootloaderCommand is CSspRebootCommand) && (((CSspRebootCommand)m_currentBootloaderCommand).isTimeout))
          {
            eDeviceFunctionErrorEnum = EDeviceFunctionErrorEnum.Timeout;
          }
        }

        // Returns null when no command has ever been queued, so callers must check the result
        // before use.
        return new CDeviceFunctionStatusInfo(
          getActionText(m_currentBootloaderCommand),
          (byte)m_currentBootloaderCommand.progress,
          (m_currentBootloaderCommand.currentSubCommand != null ? getActionText(m_currentBootloaderCommand.currentSubCommand) : null),
          (m_currentBootloaderCommand.currentSubCommand != null ? (byte)m_currentBootloaderCommand.currentSubCommand.progress : (byte)0),
          eDeviceFunctionErrorEnum,
          m_currentBootloaderCommand.errorText);
      }
      else return null;
    }

    //! Gets the loaded firmware files
    /*!
     * \return The loaded firmware files (or null, if no firmware is loaded)
     */
    public CBaseHexFile[] loadedFirmwareFiles
    {
      get
      {
        if (m_firmwareFileStorage == null)
          return null;
        return m_firmwareFileStorage.firmwareFiles;
      }
    }

    //! Gets whether a bootloader is connected
    public bool isBootloaderConnected
    {
      get { return m_bootloaderDataStorage.isDataAvailable; }
    }

    //! Gets whether a firmware is loaded
    public bool isFirmwareLoaded
    {
      // True as soon as a storage exists, even if it holds no firmware files.
      get { return m_firmwareFileStorage != null; }
    }

    /*!
     * \brief Loads the settings from the registry
     * \param a_registryKey The registry key to load settings from
     * \return List of last loaded firmware file names (usually it should be always one file)
     */
    public string[] loadSettingsFromRegistry(RegistryKey a_registryKey)
    {
      if (a_registryKey != null)
      {
        // A missing module key or firmware subkey returns null, but the stored connection is still
        // loaded when only the subkey is missing.
        using (RegistryKey registryKey = a_registryKey.OpenSubKey(MODULE_NAME))
        {
          if (registryKey != null)
          {
            m_strCurrentConnection = (string)registryKey.GetValue(CONNECTION_REG_KEY_NAME);

            string[] strFileNameList = null;

            using (RegistryKey fileListRegistryKey = registryKey.OpenSubKey(FW_FOLDER_REG_SUBKEY_NAME))
            {
              if (fileListRegistryKey != null)
              {
                // The value names are replaced by their data in place, so the array holds file
                // names in the order GetValueNames returns them.
                strFileNameList = fileListRegistryKey.GetValueNames();
                for (int i = 0; i < strFileNameList.Length; i++)
                  strFileNameList[i] = (string)fileListRegistryKey.GetValue(strFileNameList[i]);
                return strFileNameList;
              }
            }
          }
        }
      }
      return null;
    }

    /*!
     * \brief Stores the settings to the registry
     * \param a_registryKey The registry key to store settings
     * \param a_bFileLoadEnabled true=file loading enabled; false=file loading disabled
     */
    public void saveSettingsToRegistry(RegistryKey a_registryKey, bool a_bFileLoadEnabled)
    {
      // a_registryKey must not be null here, unlike in loadSettingsFromRegistry.
      using (RegistryKey registryKey = a_registryKey.CreateSubKey(MODULE_NAME))
      {
        if (registryKey != null)
        {
          // Save firmware file name or WP file name (if no WP file name just delete the "LastLoadedFirmwares" sub key
          foreach (string name in registryKey.GetSubKeyNames())
          {
            if (name == FW_FOLDER_REG_SUBKEY_NAME)
            {
              // The old list is removed first so that no stale names are left from an earlier,
              // longer list.
              registryKey.DeleteSubKey(FW_FOLDER_REG_SUBKEY_NAME);
              break;
            }
          }
          if (m_firmwareFileStorage != null)
          {
            using (RegistryKey fileListRegistryKey = registryKey.CreateSubKey(FW_FOLDER_REG_SUBKEY_NAME))
            {
              // Save WP file name
              if (string.IsNullOrEmpty(m_firmwareFileStorage.samlFileName) == false)
              {
                fileListRegistryKey.SetValue(FW_FILE_NAME_REG_KEY_NAME, m_firmwareFileStorage.samlFileName);
              }
              // Save firmware file name
              else if (m_firmwareFileStorage.firmwareFiles != null)
              {
                // Value names are numbered from 1, e.g. three files give FileName1..FileName3;
                // files of another protocol are skipped, which leaves gaps in the numbering.
                for (int i = 1; i <= m_firmwareFileStorage.firmwareFiles.Length; i++)
                {
                  CBootloaderProtocol.Variants eProtocol = CBootloaderProtocol.getProtocolTypeOfFile(m_firmwareFileStorage.firmwareFiles[i - 1]);
                  if (CBootloaderProtocol.isSSP(eProtocol)
                    || (eProtocol==CBootloaderProtocol.Variants.SSP6)
                    )
                    fileListRegistryKey.SetValue(FW_FILE_NAME_REG_KEY_NAME + i.ToString(), m_firmwareFileStorage.firmwareFiles[i - 1].fileName);
                }
              }
            }
          }

          // write current connection
          if (isCommunicationValid)
            registryKey.SetValue(CONNECTION_REG_KEY_NAME, currentConnection);
        }
      }
    }

    //! Starts the device rebooting
    public void startDeviceRebooting()
    {
      // check if service is started
      if (m_bServiceStarted == false)
        startService();

      // The availability check is skipped because the device may have already left bootloader
      // mode.
      queueBootloaderCommand(new CSspRebootCommand(this, m_bootloaderIdentificationCommand, bootloaderScanTimeAfterRebootingInSeconds), false); // queue reboot command, disable detection for available data, because we are in a situation where this info is not valid anymore
    }

    //! Starts the firmware updating
    public void startFirmwareUpdate()
    {
      // check if service is started
      if (m_bServiceStarted == false)
        startService();

      this.wasLastFirmwareUpdateSuccessful = false;

      // check if we do have a firmware file
      if ((m_firmwareFileStorage == null) || (m_firmwareFileStorage.firmwareFiles == null) || (m_firmwareFileStorage.firmwareFiles.Length < 1))
        return; // no file, just return

      // check bootloader version, to use the appropriate firmware updating command
      CSspBaseBootloaderCommand firmwareUpdateCommand;

      // SSP5 takes the bare file list and SSP52 takes the whole storage; every other protocol
      // throws before anything is queued.
      switch (m_firmwareFileStorage.bootloaderProtocol)
      {
        case CBootloaderProtocol.Variants.SSP5:
          firmwareUpdateCommand = new CSspFirmwareUpdateCommand(this, m_firmwareFileStorage.firmwareFiles);
          break;

        case CBootloaderProtocol.Variants.SSP52:
          firmwareUpdateCommand = new CSsp52FirmwareUpdateCommand(this, m_firmwareFileStorage);
          break;
        default:
          throw new NotSupportedException(CSspLibLanguageManager.getString("BootloaderTypeNotSupported").Replace("$BootloaderType$", m_firmwareFileStorage.bootloaderProtocol.ToString())); // bootloader version is not supported
      }

      // The handler is attached before queueing, so it cannot miss a command that finishes
      // quickly.
      firmwareUpdateCommand.Executed += firmwareUpdateCommand_Executed;

      queueBootloaderCommand(firmwareUpdateCommand);
    }

    //! Starts the service
    public void startService()
    {
      CTracer.traceMethodBegin("CSspBootloaderManager.startService");
      try
      {
        // save start flag
        m_bServiceStarted = true;

        // init communication manager
        changeCommunication(m_strCurrentConnection, null);
      }
      finally
      {
        CTracer.traceMethodEnd("CSspBootloaderManager.startService");
      }
    }

    //! Gets the value indicating whether the last firmware update was successful
    public bool wasLastFirmwareUpdateSuccessful { get; private set; }

    #endregion

    #region '' IBootloaderDataStorageProvider implementation

    //! Adds a data value
    /*!
     * \param a_strKey The key of the data value
     * \param a_strValue The value itself
     * \return True, if data value has been added; false, if data value has not been added because of wrong bootloader GUID
     * \sa getData, removeData
     */
    [DebuggerStepThrough]
    public bool addBootloaderData(string a_strKey, object a_strValue)
    {
      return m_bootloaderDataStorage.addData(m_currentBootloaderGuid, a_strKey, a_strValue);
    }

    //! Gets bootloader data values
    /*!
     * \param a_strKeys The keys of the searched values
     * \return Dictionary of bootloader data values (when data storage has wrong bootloader GUID, a dictionary with empty values is returned !)
     * \sa addBootloaderData, removeBootloaderData
     */
    [DebuggerStepThrough]
    public Dictionary<string, object> getBootloaderData(string[] a_strKeys)
    {
      return m_bootloaderDataStorage.getData(a_strKeys);
    }

    //! Initializes the bootloader data storage with new data
    /*!
     * \param a_dataDic Dictionary with bootloader data
     * \sa resetBootloaderDataStorage
     */
    [DebuggerStepThrough]
    public void initBootloaderDataStorage(Dictionary<string, object> a_dataDic)
    {
      m_bootloaderDataStorage.init(a_dataDic);
    }

    //! Gets whether any bootloader data is available
    /*!
     * \return True, if data is available; false otherwise
     */
    public bool isBootloaderDataAvailable
    {
      [DebuggerStepThrough]
      get { return m_bootloaderDataStorage.isDataAvailable; }
    }

    //! Overall handling when bootloader data has changed and raises the event
    [DebuggerStepThrough]
    public void onBootloaderDataChanged()
    {
      m_bootloaderDataStorage.onDataChanged();
    }

    //! Queues an event
    /*!
     * \param a_event The event
     */
    [DebuggerStepThrough]
    public void queueEvent(CBaseEvent a_event)
    {
      m_eventsQueue.queueEvent(a_event);
    }

    //! Read parameters from the device
    /*!
     * \param a_paramsList The list of parameters
     */
    [DebuggerStepThrough]
    public void readParameters(IList<CReadWriteParameter> a_paramsList)
    {
      m_communicationManager.readParameters(a_paramsList);
    }

    //! Removes a data value
    /*!
     * \param a_strKey The key of the searched value
     * \return True, if data value has been removed; false, if data value has not been found or not removed because of wrong bootloader GUID
     * \sa addBootloaderData, getData
     */
    [DebuggerStepThrough]
    public bool removeBootloaderData(string a_strKey)
    {
      return m_bootloaderDataStorage.removeData(m_currentBootloaderGuid, a_strKey);
    }

    //! Resets the bootloader data storage
    [DebuggerStepThrough]
    public void resetBootloaderDataStorage()
    {
      m_bootloaderDataStorage.reset();
    }

    //! Writes parameters to the device
    /*!
     * \param a_paramsList The list of parameters
     */
    [DebuggerStepThrough]
    public void writeParameters(IList<CReadWriteParameter> a_paramsList)
    {
      m_communicationManager.writeParameters(a_paramsList);
    }

    #endregion

    #region '' ICommunicationManager implementation

    //! Changes the communication
    /*!
     * \param a_strConnection The new communication connection
     * \sa currentConnection
     */
    [DebuggerStepThrough]
    public void changeCommunication(string a_strConnection)
    {
      changeCommunication(a_strConnection, null);
    }

    /*!
    * \brief Changes the communication
    * \param a_strConnection The new communication connection
    * \param a_customCommParamsList Set communication parameter which overrides the device and user settings temporary
    * \sa changeCommunication(string), currentConnection
    */
    public void changeCommunication(string a_strConnection, SortedList<string, string> a_customCommParamsList)
    {
      if (m_bServiceStarted == false)
      {
        // Before start only the latest custom parameters are kept, and a null or empty connection
        // keeps the one already saved.
        m_customCommParamsForServiceStart = a_customCommParamsList;
        // save connection for starting service
        if (string.IsNullOrEmpty(a_strConnection) == false)
          m_strCurrentConnection = a_strConnection;
      }
      else
      {
        if (m_customCommParamsForServiceStart != null)
        {
          if (a_customCommParamsList != null)
          {
            // Parameters saved before start overwrite same-named keys in the caller's list, and
            // the caller's list is changed in place.
            foreach (KeyValuePair<string, string> pair in m_customCommParamsForServiceStart)
            {
              a_customCommParamsList[pair.Key] = pair.Value;
            }
          }
          else
            a_customCommParamsList = m_customCommParamsForServiceStart;
          // The saved parameters apply to the first init after start only.
          m_customCommParamsForServiceStart = null;
        } 
        m_communicationManager.init(a_strConnection, a_customCommParamsList);
      }
    }

    //! Gets the current connection
    public string currentConnection
    {
      get { return m_communicationManager.connection; }
    }

    //! Gets an additional value
    /*!
     * \param a_strKey The key of the value
     * \return The value (or null, if value does not exists!)
     * \sa setAdditionalValue
     */
    public object getAdditionalValue(string a_strKey)
    {
      throw new NotSupportedException();
    }

    /*!
     * \brief Gets the communication setting of the communication manager
     *
     * \param a_strCommParamKey Communication parameter key
     * \return string with value of settings, if no value found ""
     */
    public string getCommunicationParameterValue(string a_strCommParamKey)
    {
      return m_communicationManager.getCommunicationParameterValue(a_strCommParamKey);
    }
    
    //! Gets a list of possible connections
    /*!
     * \return List of possible connections
     */
    public IList<string> getPossibleConnections()
    {
      return m_communicationManager.getPossibleConnections();
    }

    //! Gets whether the communication settings are valid
    public bool isCommunicationValid
    {
      get { return m_communicationManager.state == ECommunicationStates.Connected; }
    }

    //! Gets or sets the maximum number of error retries
    public int maxErrorRetries
    {
      get { return m_communicationManager.maxErrorRetries; }
      set { m_communicationManager.maxErrorRetries = value; }
    }

    //! Sets an additional value
    /*!
     * \param a_strKey The key of the value
     * \param a_value The value
     * \sa getAdditionalValue
     */
    public void setAdditionalValue(string a_strKey, object a_value)
    {
      throw new NotSupportedException();
    }

    #endregion

    #region '' IDisposable implementation

    //! Releases acquired resources
    public void Dispose()
    {
      CTracer.traceMethodBegin("CSspBootloaderManager.Dispose");
      try
      {
        m_eventsQueue.Dispose();
        m_commandsQueue.Dispose();
        m_communicationManager.Dispose();
      }
      finally
      {
        CTracer.traceMethodEnd("CSspBootloaderManager.Dispose");
      }
    }

    #endregion

    #region '' private methods

    //! Gets the action text describing the state of a command
    private string getActionText(CSspBaseBootloaderCommand a_command)
    {
      string actionText = null;

      if (a_command.isFailed)
        actionText = a_command.failedInfoText;
      else if (a_command.isCancelled)
        actionText = a_command.cancelledInfoText;
      else
        actionText = (a_command.progress < 100 ? a_command.executingInfoText : a_command.executedInfoText);

      return actionText;
    }

    //! Queues a bootloader command
    /*!
     * \param a_bootloaderCommand The bootloader command
     */
    [DebuggerStepThrough]
    private void queueBootloaderCommand(CSspBaseBootloaderCommand a_bootloaderCommand)
    {
      queueBootloaderCommand(a_bootloaderCommand, true);
    }
    private void queueBootloaderCommand(CSspBaseBootloaderCommand a_bootloaderCommand, bool a_bIsDataAvailableCheckEnabled)
    {
      // check if data is available
      if ((a_bIsDataAvailableCheckEnabled) && (m_bootloaderDataStorage.isDataAvailable == false))
        throw new InvalidOperationException(CSspLibLanguageManager.getString("strBootloaderNotConnected"));

      // The command becomes current before queueing, so status queries and abort refer to it at
      // once.
      m_currentBootloaderCommand = a_bootloaderCommand;
      m_currentBootloaderCommand.Executed += m_currentBootloaderCommand_Executed;
      m_currentBootloaderCommand.Executing += m_currentBootloaderCommand_Executing;

      m_commandsQueue.queueCommand(m_currentBootloaderCommand);

      // queue device command started event
      m_eventsQueue.queueEvent(new CEventHandlerEvent(a_bootloaderCommand, deviceFunctionStartedEvent, "DeviceFunctionStarted_EventHandlerEvent"));
    }
    #endregion

    #region '' IBootloaderCommandActions implementation

    //! Starts a application command
    [DebuggerStepThrough]
    public void startApplication()
    {
      queueBootloaderCommand(new CSspApplicationStartCommand(this));
    }

    //! Starts a bootloader version reading command
    [Conditional(DEBUG_STRING)]
    [DebuggerStepThrough]
    public void startBootloaderVersionReading()
    {
      queueBootloaderCommand(new CSspBootloaderVersionReadingCommand(this));
    }

    //! Starts a checksum calculation command
    /*!
     * \param a_nFirmwareIndex Firmware index. Index starting with 1 (SAML firmware not supported)
     */
    [Conditional(DEBUG_STRING)]
    [DebuggerStepThrough]
    public void startChecksumCalculation(int a_nFirmwareIndex)
    {
      queueBootloaderCommand(new CSspChecksumCalculationStartCommand(this, a_nFirmwareIndex));
    }

    //! Starts a checksum status reading command
    [Conditional(DEBUG_STRING)]
    [DebuggerStepThrough]
    public void startChecksumStatusReading()
    {
      queueBootloaderCommand(new CSspChecksumCalculationStatusReadingCommand(this));
    }

    //! Starts a firmware area clearing command
    [DebuggerStepThrough]
    public void startFirmwareAreaClearing()
    {
      queueBootloaderCommand(new CSspChipErasingCommand(this));
    }

    //! Starts firmware data reading command
    /*!
     * \details During reading you can check the progress on getDeviceFunctionStatus
     */
    public void startFirmwareDataReading()
    {
      CSspFirmwareDataReadingCommand firmwareDataReadingCommand = new CSspFirmwareDataReadingCommand(this);

      firmwareDataReadingCommand.Executed += firmwareDataReadingCommand_Executed;

      queueBootloaderCommand(firmwareDataReadingCommand);
    }

    //! Starts a firmware data writing command
    /*!
     * \param a_firmwareFile The firmware file
     */
    [Conditional(DEBUG_STRING)]
    [DebuggerStepThrough]
    public void startFirmwareDataWriting(CBaseHexFile a_firmwareFile)
    {
      Dictionary<string, object> bootloaderDataDic = getBootloaderData(new string[]{"SSPBootloaderInfo"});
      // Throws only on a null dictionary; a missing key raises KeyNotFoundException, and only the
      // first bootloader info is used.
      if (bootloaderDataDic==null)
        throw new InvalidOperationException(CSspLibLanguageManager.getString("strBootloaderNotConnected"));
      CSspBootloaderInfo sspBootloaderInfo = ((CSspBootloaderInfo[])bootloaderDataDic["SSPBootloaderInfo"])[0];

      queueBootloaderCommand(new CSspFirmwareDataWritingCommand(this, sspBootloaderInfo, a_firmwareFile, 1, 1, 1));
    }

    //! Starts a firmware description command
    /*!
     * \param a_nFirmwareIndex Firmware index. Index starting with 1 (SAML firmware not supported)
     */
    [Conditional(DEBUG_STRING)]
    [DebuggerStepThrough]
    public void startFirmwareDescriptionReading(int a_nFirmwareIndex)
    {
      queueBootloaderCommand(new CSspFirmwareDescriptionReadingCommand(this, a_nFirmwareIndex));
    }

    //! This event is raised when a bootloader command starts executing
    public event EventHandler BootloaderCommandExecuting;


    #endregion
  }
}

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Implements device specific device commands and data
  /// </summary>
  public interface IBaseDeviceManager : IXRIRIO.FLoad2BaseLib.ICommunicationManager,
                                        System.IDisposable
  {
    /// <summary>
    /// Is invoked when a new firmware data has been read
    /// </summary>
    event FirmwareDataReadEventHandler firmwareDataReadEvent;

    /// <summary>
    /// Gets the the currently running processes status
    /// </summary>
    /// <returns>Returns the the currently running processes as CDeviceFunctionStatusInfo</returns>
    CDeviceFunctionStatusInfo getDeviceFunctionStatus();

    /// <summary>
    /// Starts the overall service
    /// </summary>
    void startService();

    /// <summary>
    /// Starts the bootloader firmware upload
    /// </summary>
    void startFirmwareUpdate();

    /// <summary>
    /// Sets the firmware files
    /// </summary>
    /// <param name="a_firmwareFileStorage">The firmware file storage</param>
    void setFirmwareFiles(CFirmwareFileStorage a_firmwareFileStorage);

    /// <summary>
    /// Gets the loaded firmware files
    /// </summary>
    HexDataComponents.CBaseHexFile[] loadedFirmwareFiles { get; }

    /// <summary>
    /// Starts the device rebooting
    /// </summary>
    void startDeviceRebooting();

    /// <summary>
    /// Is invoked when a device function has been started
    /// </summary>
    event System.EventHandler deviceFunctionStartedEvent;

    /// <summary>
    /// Aborts the current device function
    /// </summary>
    void abortCurrentDeviceFunction();

    /// <summary>
    /// Is invoked when the device has changed
    /// </summary>
    event System.EventHandler deviceChangedEvent;

    /// <summary>
    /// Is invoked when a communication error occurred
    /// </summary>
    event System.EventHandler communicationErrorEvent;

    /// <summary>
    /// Is invoked when the communication has changed
    /// </summary>
    event System.EventHandler communicationChangedEvent;

    /// <summary>
    /// Is invoked when the device has changed (e.g. the user has restarted the device)
    /// </summary>
    event System.EventHandler deviceDataChangedEvent;

    /// <summary>
    /// Is invoked when the firmware update has been finished
    /// </summary>
    event System.EventHandler firmwareUpdateFinishedEvent;

    /// <summary>
    /// Gets, whether the bootloader is connected
    /// </summary>
    bool isBootloaderConnected { get; }

    /// <summary>
    /// Gets, whether the last firmware update has been successful
    /// </summary>
    bool wasLastFirmwareUpdateSuccessful { get; }

    /// <summary>
    /// Gets, whether a valid firmware has been loaded
    /// </summary>
    bool isFirmwareLoaded { get; }

    /// <summary>
    /// Loads all settings from a given registry key
    /// </summary>
    string[] loadSettingsFromRegistry(Microsoft.Win32.RegistryKey a_registryKey);

    /// <summary>
    /// Save settings to a given registry key
    /// </summary>
    void saveSettingsToRegistry(Microsoft.Win32.RegistryKey a_registryKey, bool a_bFileLoadEnabled);
  }
}

/*
 * Keeps one device manager for the active bootloader protocol and replaces it when loaded firmware
 * files or a caller ask for a different protocol. loadFirmwareFiles reads the files, takes the
 * protocol from the first one, switches through setProtocol and then hands the files to the
 * manager. setProtocol saves the old manager's settings to the registry and disposes it, then
 * builds a Segger or SSP manager and restores that manager's settings and remembered files. It
 * raises protocolChanging before the swap and protocolChanged after it. The manager's finish event
 * is forwarded as FirmwareUpdateFinished on a thread-pool thread.
 */
using Microsoft.Win32;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2SeggerLib;
using IXRIRIO.FLoad2SspLib;
using System;
using System.Diagnostics;
using System.Security;
using System.Threading;

namespace IXRIRIO.FLoad2Logic
{
    public class CFLoad2ControlManager : IDisposable
    {
        /// <summary>
        /// Backing field; setProtocol copies it into each newly created manager, while the setter
        /// itself only stores the value and raises the event.
        /// </summary>
        private bool m_bIsAutomaticModeEnabled;
        /// <summary>
        /// True only while loadFirmwareFiles runs, so that a setProtocol call made from there does
        /// not start the new manager's service before the files are handed over.
        /// </summary>
        private bool m_bIsFileCurrentlyLoading;

        /// <summary>
        /// Is called when the automatic mode changes.
        /// </summary>
        public event EventHandler isAutomaticModeEnabledChanged;

        /// <summary>
        /// Is called if firmware update finished automatically.
        /// </summary>
        public event EventHandler<CFirmwareUpdateFinishedEventArgs> FirmwareUpdateFinished;

        public event EventHandler protocolChanging;

        public event ProtocolChangedEventHandler protocolChanged;

        /// <summary>
        /// Null until setProtocol builds a manager for a supported protocol, and null again after
        /// Dispose.
        /// </summary>
        public IBaseDeviceManager currentDeviceManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by setProtocol before the new manager is built.
        /// </summary>
        public CBootloaderProtocol.Variants currentProtocol
        {
            get;
            private set;
        }

        public bool isAutomaticModeEnabled
        {
            get
            {
                return m_bIsAutomaticModeEnabled;
            }
            set
            {
                m_bIsAutomaticModeEnabled = value;
                if ( isAutomaticModeEnabledChanged != null )
                {
                    isAutomaticModeEnabledChanged( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// When false, setProtocol skips reloading the files remembered in the registry; the flag
        /// is also passed to saveSettingsToRegistry.
        /// </summary>
        public bool isFileLoadEnabled
        {
            get;
            set;
        }

        public CBaseHexFile[] loadedFirmwareFiles
        {
            get
            {
                if ( currentDeviceManager == null )
                {
                    return null;
                }
                return currentDeviceManager.loadedFirmwareFiles;
            }
        }

        /// <summary>
        /// Sub key under HKEY_CURRENT_USER holding device settings; when null or empty, settings
        /// are neither loaded nor saved.
        /// </summary>
        public String mainRegistryKeyName
        {
            get;
            set;
        }

        /// <summary>
        /// Passed only to Segger managers, at the time they are created.
        /// </summary>
        public IMessageProvider messageProvider
        {
            get;
            set;
        }

        public Boolean wasLastFirmwareUpdateSuccessful
        {
            get
            {
                if ( currentDeviceManager == null )
                {
                    return false;
                }
                return currentDeviceManager.wasLastFirmwareUpdateSuccessful;
            }
        }

        /// <summary>
        /// Reloading remembered files is on by default.
        /// </summary>
        public CFLoad2ControlManager()
        {
            isFileLoadEnabled = true;
        }

        /// <summary>
        /// Handlers run on a thread-pool thread, not on the thread that raised the manager's event,
        /// and the success flag is read from whichever manager is current when the work item runs.
        /// </summary>
        private void currentDeviceManager_firmwareUpdateFinishedEvent( object a_sender, EventArgs a_eventArgs )
        {
            ThreadPool.QueueUserWorkItem( delegate
            {
                if ( FirmwareUpdateFinished != null )
                {
                    FirmwareUpdateFinished.Invoke( this, new CFirmwareUpdateFinishedEventArgs( wasLastFirmwareUpdateSuccessful ) );
                }
            } );
        }

        /// <summary>
        /// Exceptions during teardown are traced and not rethrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                disposeCurrentDeviceManager();
            }
            catch ( Exception _ex )
            {
                CTracer.traceException( "CFLoad2ControlManager.Dispose", _ex );
            }
        }

        private void disposeCurrentDeviceManager()
        {
            CTracer.traceMethodBegin( "CFLoad2ControlManager.disposeCurrentDeviceManager" );
            try
            {
                // Settings are saved before the manager is disposed; any exception while saving is
                // swallowed so the manager is still unsubscribed and disposed.
                if ( !String.IsNullOrEmpty( mainRegistryKeyName ) )
                {
                    try
                    {
                        //save settings to registry
                        CTracer.traceInfo( "CFLoad2ControlManager.disposeCurrentDeviceManager", "Saving device manager settings to registry..." );
                        using ( RegistryKey _regKey = Registry.CurrentUser.CreateSubKey( mainRegistryKeyName ) )
                        {
                            currentDeviceManager.saveSettingsToRegistry( _regKey, isFileLoadEnabled );
                        }
                        CTracer.traceInfo( "CFLoad2ControlManager.disposeCurrentDeviceManager", "Device manager settings saved." );
                    }
                    catch { }
                }

                if ( currentDeviceManager != null )
                {
                    // Unsubscribing first keeps late finish events from the old manager from being
                    // forwarded.
                    currentDeviceManager.firmwareUpdateFinishedEvent -= currentDeviceManager_firmwareUpdateFinishedEvent;
                    ( (IDisposable)currentDeviceManager ).Dispose();
                    currentDeviceManager = null;
                }
            }
            finally
            {
                CTracer.traceMethodEnd( "CFLoad2ControlManager.disposeCurrentDeviceManager" );
            }
        }

        [DebuggerStepThrough]
        public void loadFirmwareFiles( String[] a_strFileNames )
        {
            // Passing None as the default protocol means no fallback manager is created when the
            // files name no protocol.
            loadFirmwareFiles( a_strFileNames, CBootloaderProtocol.Variants.None );
        }

        /// <summary>
        /// The first file's protocol wins; the default is used only if no manager exists
        /// afterwards. Example: with an SSP_UART manager active, Segger files switch to
        /// SEGGER_J_LINK, while files without a protocol keep the SSP manager and the default is
        /// ignored. This method never starts the service, so call startService afterwards.
        /// </summary>
        public void loadFirmwareFiles( String[] a_strFileNames, CBootloaderProtocol.Variants a_defaultProtocol )
        {
            CTracer.traceMethodBegin( "CFLoad2ControlManager.loadFirmwareFiles", a_strFileNames, a_defaultProtocol );

            m_bIsFileCurrentlyLoading = true;
            try
            {
                CFirmwareFileStorage _fileStorage = null;

                //load files
                _fileStorage = CFirmwareFileStorage.loadFromFirmwareFiles( a_strFileNames );

                if ( _fileStorage.firmwareFiles.Length != 0 )
                {
                    CBootloaderProtocol.Variants _newProtocol = CBootloaderProtocol.getProtocolTypeOfFile( _fileStorage.firmwareFiles[ 0 ] );
                    if ( _newProtocol != CBootloaderProtocol.Variants.None )
                    {
                        // A change between two SSP variants is ignored inside setProtocol, so the
                        // SSP manager is kept.
                        if ( currentDeviceManager == null || _newProtocol != currentProtocol )
                        {
                            setProtocol( _newProtocol );
                        }
                    }
                }

                // Reached when the files name no protocol and no manager exists yet; with a
                // default of None nothing is created and the files are not stored anywhere.
                if ( currentDeviceManager == null )
                {
                    setProtocol( a_defaultProtocol );
                }

                if ( currentDeviceManager != null )
                {
                    currentDeviceManager.setFirmwareFiles( _fileStorage );
                }
            }
            catch
            {
                // On any failure the manager is handed null files before the exception is
                // rethrown, so it is not left with files from an earlier load.
                if ( currentDeviceManager != null )
                {
                    currentDeviceManager.setFirmwareFiles( null );
                }
                throw;
            }
            finally
            {
                CTracer.traceMethodEnd( "CFLoad2ControlManager.loadFirmwareFiles" );
                m_bIsFileCurrentlyLoading = false;
            }
        }

        /// <summary>
        /// Returns without change for None, for the current protocol while a manager exists, and
        /// for a move between two SSP variants, because all three SSP variants use the same manager
        /// type.
        /// </summary>
        public void setProtocol( CBootloaderProtocol.Variants a_protocol )
        {
            CTracer.traceMethodBegin( "CFLoad2ControlManager.setProtocol", a_protocol );

            if ( a_protocol == CBootloaderProtocol.Variants.None )
            {
                return;
            }

            if ( currentDeviceManager != null )
            {
                if ( a_protocol == currentProtocol )
                {
                    return;
                }
            }

            if ( CBootloaderProtocol.isSSP( currentProtocol ) && CBootloaderProtocol.isSSP( a_protocol ) )
            {
                return;
            }

            try
            {
                // Raised before the old manager is disposed, so listeners can detach from it.
                if ( protocolChanging != null )
                {
                    protocolChanging.Invoke( this, EventArgs.Empty );
                }

                currentProtocol = a_protocol;

                if ( currentDeviceManager != null )
                {
                    disposeCurrentDeviceManager();
                }

                switch ( a_protocol )
                {
                    case CBootloaderProtocol.Variants.SEGGER_J_LINK:
                        CSeggerDeviceManager _seggerDeviceManager = new CSeggerDeviceManager();
                        _seggerDeviceManager.automaticModeEnabled = isAutomaticModeEnabled;
                        _seggerDeviceManager.messageProvider = messageProvider;
                        currentDeviceManager = _seggerDeviceManager;
                        break;

                    case CBootloaderProtocol.Variants.SSP_I2C:
                    case CBootloaderProtocol.Variants.SSP_UART:
                    case CBootloaderProtocol.Variants.SSP_USB:
                        // SSP managers get no message provider, and their bootloader scan after a
                        // reboot is set to 8 seconds.
                        currentDeviceManager = new CSspBootloaderManager { automaticModeEnabled = isAutomaticModeEnabled, bootloaderScanTimeAfterRebootingInSeconds = 8 };
                        break;

                    default:
                        // At this point currentProtocol already holds the new value and the old
                        // manager is disposed, so currentDeviceManager stays null.
                        throw new NotSupportedException( "Not supported protocol!" );
                }

                currentDeviceManager.firmwareUpdateFinishedEvent += currentDeviceManager_firmwareUpdateFinishedEvent;

                //load settings of device
                if ( !String.IsNullOrEmpty( mainRegistryKeyName ) )
                {
                    // Restores the settings of the new manager and, when file loading is enabled,
                    // the files it remembered.
                    String[] _files = null;

                    try
                    {
                        // Any exception while reading leaves _files null, so no files are
                        // restored.
                        using ( RegistryKey _regKey = Registry.CurrentUser.OpenSubKey( mainRegistryKeyName ) )
                        {
                            _files = currentDeviceManager.loadSettingsFromRegistry( _regKey );
                        }
                    }
                    catch { }

                    if ( _files != null && _files.Length != 0 && isFileLoadEnabled )
                    {
                        try
                        {
                            CFirmwareFileStorage _fileStorage = CFirmwareFileStorage.loadFromFirmwareFiles( _files );

                            if ( _fileStorage.firmwareFiles.Length != 0 )
                            {
                                CBootloaderProtocol.Variants _newProtocol = CBootloaderProtocol.getProtocolTypeOfFile( _fileStorage.firmwareFiles[ 0 ] );

                                // Example: with SSP_USB current, remembered SSP_I2C files are
                                // loaded, while remembered Segger files are dropped.
                                if ( _newProtocol == currentProtocol ||
                                    _newProtocol == CBootloaderProtocol.Variants.None ||
                                    ( CBootloaderProtocol.isSSP( _newProtocol ) && CBootloaderProtocol.isSSP( currentProtocol ) ) )
                                {
                                    //only load firmware file if protocol is same or no protocol available or we switch over in SSP protocol version
                                    currentDeviceManager.setFirmwareFiles( _fileStorage );
                                }
                            }
                        }
                        catch { }
                    }
                }

                // Subscribers receive the new manager, which is already configured and may already
                // hold restored files.
                if ( protocolChanged != null )
                {
                    protocolChanged( this, new CProtocolChangedEventArgs( currentDeviceManager ) );
                }

                // From inside loadFirmwareFiles the service is left stopped, and the caller starts
                // it once the new files are set.
                if ( !m_bIsFileCurrentlyLoading )
                {
                    currentDeviceManager.startService();
                }
            }
            finally
            {
                CTracer.traceMethodEnd( "CFLoad2ControlManager.setProtocol" );
            }
        }

        /// <summary>
        /// Needs a manager created earlier by setProtocol or loadFirmwareFiles.
        /// </summary>
        [DebuggerStepThrough]
        public void startService()
        {
            currentDeviceManager.startService();
        }
    }
}

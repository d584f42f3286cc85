/*
 * Drives a serial bootloader device: it reads the device description, adapts the baud rate, and
 * starts device functions such as firmware update, reading, writing, deleting and checksum
 * calculation. When communication becomes valid, a read-description function is started
 * asynchronously, and each result goes through acceptDeviceDescription. That method stores any
 * change in the shared instance data and raises onDeviceChangedEvent. The handler reads the
 * firmware version and maximum baud rate, may switch the port to a faster rate, and restores the
 * earlier rate when the device is lost. All access to the instance data goes through
 * doWithLockedDeviceInstanceData under one lock, where a null description stands for "no device",
 * and most base-class notifications are queued to the thread pool after that lock is released.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2SeggerLib.DeviceFunctions;
using IXRIRIO.Common.Security;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.FLoad2SeggerLib
{
    public partial class CSeggerDeviceManager : CBaseDeviceManager
    {
        #region private members
        private const string BAUD_RATE_REG_KEY_NAME = "BaudRate";
        private const string CONNECTION_REG_KEY_NAME = "Connection";
        private const string FW_FILE_NAME_REG_KEY_NAME = "FileName";
        private const string MAX_BAUD_RATE_REG_KEY_NAME = "MaxBaudRate";
        private const string MODULE_NAME = "Legacy";

        /// <summary>
        /// Callback run under the instance-data lock; it receives the shared instance, or null when
        /// no device description is stored.
        /// </summary>
        private delegate void DeviceInstanceDataDelegate(CSeggerDeviceInstanceData a_deviceInstanceData);

        /// <summary>
        /// Flags, so FirmwareUpdateInitiated can be added to or removed from a connection state
        /// with bitwise operations.
        /// </summary>
        [Flags]
        private enum LegacyDeviceStates
        {
            NotConnected = 0x00,
            Connected = 0x01,
            ConnectedWithPasswordProtection = 0x02,
            FirmwareUpdateInitiated = 0x04
        }

        /// <summary>
        /// The single shared instance for the current device; it is read or written only while
        /// m_deviceInstanceDataLock is held.
        /// </summary>
        private CSeggerDeviceInstanceData m_deviceInstanceData = new CSeggerDeviceInstanceData();

        /// <summary>
        /// Time of the last switch to a faster baud rate; acceptDeviceDescription uses it to ignore
        /// brief loss of the device right after the switch.
        /// </summary>
        private DateTime m_baudrateChangingStartTime;
        private bool m_bConnectionEstablishedByFileLoad;
        private List<KeyValuePair<string, string>> m_bootloaderPasswordsList;
        private LegacyDeviceStates m_deviceState;
        private CBaseHexFile m_firmwareFile;
        private object m_deviceInstanceDataLock = new object();
        /// <summary>
        /// Baud rate to restore when the device is lost; zero means no switch is pending
        /// restoration.
        /// </summary>
        private int m_nInitialBaudRate;
        private int m_nMaxErrorRetries = 3;
        private int m_nMaxBaudRateFromFile;
        private string m_strInitialBaudRate = "19200";
        private string m_strInitialConnection = "COM1";
        /// <summary>
        /// The text "default" means no user limit, so the limit comes from m_nMaxBaudRateFromFile
        /// or falls back to 115200.
        /// </summary>
        private string m_strMaxBaudRateFromUser = "default";
        private CSeggerReadDeviceDescriptionDeviceFunction m_readDeviceDescriptionFunction;
        #endregion
        #region public interface

        #region constructor
        public CSeggerDeviceManager()
            : base()
        {}
        #endregion 

        public override object getAdditionalValue(string a_strKey)
        {
            // Keys are matched case-insensitively; any key other than maxbaudrate is passed to the
            // base class.
            string strKeyInLowercase = a_strKey.ToLowerInvariant();
            if (strKeyInLowercase == "maxbaudrate")
            {
                return m_strMaxBaudRateFromUser;
            }
            else
            {
                return base.getAdditionalValue(a_strKey);
            }
        }

        public override void setAdditionalValue(string a_strKey, object a_value)
        {
            // Unlike getAdditionalValue, unknown keys are not passed to the base class and throw
            // ArgumentException instead.
            switch (a_strKey.ToLowerInvariant())
            {
                case "maxbaudrate":
                    {
                        m_strMaxBaudRateFromUser = a_value.ToString();
                        break;
                    }
                case "initialbaudrate":
                    {
                        // Setting this directly changes which rate is restored when the device is
                        // lost, because zero disables the restore.
                        m_nInitialBaudRate = Convert.ToInt32(a_value);
                        break;
                    }
                default:
                    {
                        throw new ArgumentException("Unknown value key: \"" + a_strKey + "\"!");
                    }
            }
        }

        public override CBaseHexFile[] loadedFirmwareFiles
        {
	        get
            {
                // Always a one-element array holding the current file reference.
                return new CBaseHexFile[] {m_firmwareFile};
            }
        }

        protected override SortedList<string, string> getModuleSpecificCommunicationParameters()
        {
            // The bootloader database file is expected in the same directory as the executing
            // assembly.
            string basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string strDatabaseFileFullName = Path.Combine(basePath, "LegacyBootloaderDatabase.xml");

            SortedList<string, string> moduleSpecificCommunicationParameters = new SortedList<string, string>();

            moduleSpecificCommunicationParameters["dtrenable"] = "True";
            moduleSpecificCommunicationParameters["rtsenable"] = "True";
            moduleSpecificCommunicationParameters["baudrate"] = "115200";
            moduleSpecificCommunicationParameters["parity"] = "Odd";
            // The value is taken from maxErrorRetries when this method is called, so setting that
            // property later has no effect on a list already built.
            moduleSpecificCommunicationParameters["maxerrorretries"] = maxErrorRetries.ToString();
            
            moduleSpecificCommunicationParameters["databasefilename"] = strDatabaseFileFullName;

            return moduleSpecificCommunicationParameters;
        }

        public override bool isBootloaderConnected
        {
            get
            {
                // Takes a snapshot copy under the lock; a present but empty description, meaning
                // password protection, still counts as connected.
                return getDeviceMemoryCopy() != null;
            }
        }

        public override bool isFirmwareLoaded
        {
            get
            {
                return (m_firmwareFile != null);
            }
        }

        public override string[] loadSettingsFromRegistry(RegistryKey a_registryKey)
        {
            if (a_registryKey != null)
            {
                // Settings live under the "Legacy" subkey; if it is missing, nothing is changed
                // and null is returned.
                using (RegistryKey mainKey = a_registryKey.OpenSubKey(MODULE_NAME))
                {
                    if (mainKey != null)
                    {
                        // Missing or empty values fall back to COM1 and 19200, the same defaults
                        // the fields start with.
                        m_strInitialConnection = (string)mainKey.GetValue(CONNECTION_REG_KEY_NAME);
                        if (String.IsNullOrEmpty(m_strInitialConnection))
                        {
                            m_strInitialConnection = "COM1";
                        }

                        m_strInitialBaudRate = (string)mainKey.GetValue(BAUD_RATE_REG_KEY_NAME);
                        if (String.IsNullOrEmpty(m_strInitialBaudRate))
                        {
                            m_strInitialBaudRate = "19200";
                        }

                        Object maxBaudRate = mainKey.GetValue(MAX_BAUD_RATE_REG_KEY_NAME);
                        if (maxBaudRate != null)
                        {
                            m_strMaxBaudRateFromUser = maxBaudRate.ToString();
                        }

                        // A stored firmware path is returned so the caller can load the file; the
                        // path is not opened here.
                        string strfirmwareFilePath = (string)mainKey.GetValue(FW_FILE_NAME_REG_KEY_NAME);
                        if (!String.IsNullOrEmpty(strfirmwareFilePath))
                        {
                            return new string[] { strfirmwareFilePath };
                        }
                    }
                }
            }

            return null;
        }

        public override int maxErrorRetries
        {
            get
            {
                return m_nMaxErrorRetries;
            }
            set
            {
                m_nMaxErrorRetries = value;
            }
        }

        protected override void onCommunicationChangedEvent()
        {
	        try
            {
	            // A fresh read-description function is created for each valid connection, so
	            // password changes and error handling are attached to the current device link.
	            if (isCommunicationValid)
                {
                    m_readDeviceDescriptionFunction = new CSeggerReadDeviceDescriptionDeviceFunction();
                    m_readDeviceDescriptionFunction.communicationErrorEvent += this.m_readDeviceDescriptionFunction_communicationErrorEvent;
                    m_readDeviceDescriptionFunction.setBootloaderPasswords(m_bootloaderPasswordsList);
                    // The result arrives through readDeviceDescription_functionFinishedEvent,
                    // which feeds acceptDeviceDescription.
                    device.startDeviceFunctionAsync(m_readDeviceDescriptionFunction, readDeviceDescription_functionFinishedEvent, true);
                }

	            // The base event is queued, so this method returns without waiting for the
	            // base-class handlers.
	            ThreadPool.QueueUserWorkItem((a_obj) => base.onCommunicationChangedEvent());
	        }
	        catch (Exception ex)
            {
	            CTracer.traceException("CSeggerDeviceManager.onCommunicationChangedEvent", ex);
	            // Any failure while setting up the read function restarts communication instead of
	            // leaving it half-initialized.
	            restartCommunication();
	        }
        }

        protected override void onDeviceChangedEvent()
        {
            CTracer.traceMethodBegin("CSeggerDeviceManager.onDeviceChangedEvent");

            try
            {
                // The whole reaction runs under the instance-data lock, so a concurrent
                // description change cannot swap the device while versions and rates are being
                // read.
                doWithLockedDeviceInstanceData((deviceInstanceData) =>
                {
                    if (deviceInstanceData != null)
                    {
                        CTracer.traceInfo("CSeggerDeviceManager.onDeviceChangedEvent", "New device found");

                        if (!deviceInstanceData.passwordProtectionEnabled)
                        {
                            try
                            {
                                // Cyclic functions are paused while the synchronous functions run,
                                // and the finally block turns them back on even when a function
                                // throws.
                                device.setCyclicFunctionEnabling(false);

                                CSeggerReadFirmwareVersionDeviceFunction readFirmwareVersionFunction = new CSeggerReadFirmwareVersionDeviceFunction();
                                device.executeDeviceFunction(readFirmwareVersionFunction);
                                if (!String.IsNullOrEmpty(readFirmwareVersionFunction.result))
                                {
                                    deviceInstanceData.firmwareVersion = readFirmwareVersionFunction.result;
                                    CTracer.traceInfo("CSeggerDeviceManager.onDeviceChangedEvent", "Device contains firmware version \"" + readFirmwareVersionFunction.result + "\"");
                                }

                                int nMaxBaudRateValue;
                                // Example: user value "default" with no file limit gives 115200,
                                // which is passed to the device function as the upper bound. A
                                // non-numeric user value makes Int32.Parse throw into the empty
                                // catch, and the baud rate is left unchanged.
                                if (m_strMaxBaudRateFromUser == "default")
                                {
                                    nMaxBaudRateValue = m_nMaxBaudRateFromFile > 0 ? m_nMaxBaudRateFromFile : 115200;
                                }
                                else
                                {
                                    nMaxBaudRateValue = Int32.Parse(m_strMaxBaudRateFromUser);
                                }

                                CSeggerReadMaxBaudRateDeviceFunction readMaxBaudRateFunction = new CSeggerReadMaxBaudRateDeviceFunction(nMaxBaudRateValue);
                                device.executeDeviceFunction(readMaxBaudRateFunction);

                                // From here on, the device-reported value replaces the requested
                                // limit.
                                nMaxBaudRateValue = readMaxBaudRateFunction.result;
                                int nInitialBaudRateValue = Int32.Parse(getCommunicationParameterValue("baudrate"));

                                // Only a rate other than the one in use is set, so a later
                                // description change keeps the rate stored on the first change.
                                if ((nMaxBaudRateValue > m_nInitialBaudRate) && (nMaxBaudRateValue != nInitialBaudRateValue))
                                {
                                    CTracer.traceInfo("CSeggerDeviceManager.onDeviceChangedEvent", "Device supports higher baud rate \"" + nMaxBaudRateValue + "\" ... changing baud rate ...");

                                    // Example: the port runs at 19200, the stored rate is 0, and
                                    // the device reports 115200. Both conditions hold, so 19200 is
                                    // stored for later restoration, the port switches to 115200,
                                    // and the switch time is recorded.
                                    m_nInitialBaudRate = nInitialBaudRateValue;
                                    changeCommunication(currentConnection, new SortedList<string, string> { { "baudrate", nMaxBaudRateValue.ToString() } });
                                    m_baudrateChangingStartTime = DateTime.Now;
                                }
                            }
                            catch
                            { }
                            finally
                            {
                                device.setCyclicFunctionEnabling(true);
                            }

                            // Assigning the whole state clears FirmwareUpdateInitiated, which
                            // startFirmwareUpdate checks to detect a device change during its
                            // pre-update checks.
                            m_deviceState = LegacyDeviceStates.Connected;

                            if (automaticModeEnabled && m_firmwareFile != null)
                            {
                                // The update is queued, so its user-feedback checks do not run
                                // inside this lock or block this handler.
                                ThreadPool.QueueUserWorkItem((a_obj) => startFirmwareUpdate());
                            }
                        }
                        else
                        {
                            // An empty description marks a password-protected device; no version
                            // or baud rate is read in that case.
                            m_deviceState = LegacyDeviceStates.ConnectedWithPasswordProtection;
                        }
                    }
                    else
                    {
                        CTracer.traceInfo("CSeggerDeviceManager.onDeviceChangedEvent", "Device lost");

                        // Example: the port was switched to 115200 with 19200 stored, so it
                        // switches back to 19200 and the stored rate is reset to 0, which stops a
                        // second restore.
                        if ((m_nInitialBaudRate > 0) && (Int32.Parse(getCommunicationParameterValue("baudrate")) != m_nInitialBaudRate))
                        {
                            CTracer.traceInfo("CSeggerDeviceManager.onDeviceChangedEvent", "Changing baud rate to initial value");

                            changeCommunication(currentConnection, new SortedList<string, string> { { "baudrate", m_nInitialBaudRate.ToString() } });

                            m_nInitialBaudRate = 0;
                        }

                        m_deviceState = LegacyDeviceStates.NotConnected;
                    }
                });

                // Queued only after the lock is released, so base-class listeners see the state
                // already updated.
                ThreadPool.QueueUserWorkItem((a_obj) => base.onDeviceChangedEvent());
            }
            finally
            {
                CTracer.traceMethodEnd("CSeggerDeviceManager.onDeviceChangedEvent");
            }
        }

        public override void saveSettingsToRegistry(RegistryKey a_registryKey, bool a_bFileLoadEnabled)
        {
            using (RegistryKey mainKey = a_registryKey.CreateSubKey(MODULE_NAME))
            {
                if (mainKey != null)
                {
                    // The firmware path is saved only when file loading is allowed and the file
                    // uses protocol variant V1 or V2.
                    if ((m_firmwareFile != null) && a_bFileLoadEnabled)
                    {
                        CBootloaderProtocol.Variants eProtocol = CBootloaderProtocol.getProtocolTypeOfFile(m_firmwareFile);
                        if ((eProtocol == CBootloaderProtocol.Variants.V1) || (eProtocol == CBootloaderProtocol.Variants.V2))
                        {
                            mainKey.SetValue(FW_FILE_NAME_REG_KEY_NAME, m_firmwareFile.fileName);
                        }
                    }

                    // Communication settings are written only while communication is valid, so
                    // stale values from a failed connection are not stored.
                    if (isCommunicationValid)
                    {
                        string baudRateValue = getCommunicationParameterValue("baudrate");
                        if (!String.IsNullOrEmpty(baudRateValue))
                        {
                            mainKey.SetValue(BAUD_RATE_REG_KEY_NAME, baudRateValue);
                        }

                        Object maxBaudRate = getAdditionalValue("maxbaudrate");
                        if (!String.IsNullOrEmpty(baudRateValue))
                        {
                            mainKey.SetValue(MAX_BAUD_RATE_REG_KEY_NAME, maxBaudRate);
                        }

                        if (!String.IsNullOrEmpty(currentConnection))
                        {
                            mainKey.SetValue(CONNECTION_REG_KEY_NAME, currentConnection);
                        }
                    }
                }
            }
        }

        protected override string scmTypeName
        {
            get
            {
                return "IXRIRIO.SeggerScm2.CSeggerScm2, LegacyScm2";
            }
        }

        public override void startDeviceRebooting()
        {
            // Started without a finished handler, so no instance data changes when it completes.
            device.startDeviceFunctionAsync(new CSeggerFakeDeviceRebootingDeviceFunction());
            onDeviceFunctionStartedEvent();
        }

        public override void startFirmwareUpdate()
        {
            // The flag is set before the user-feedback checks. Any reassignment of m_deviceState
            // by onDeviceChangedEvent during those checks removes it.
            m_deviceState |= LegacyDeviceStates.FirmwareUpdateInitiated;
            // Reset first, so every early return leaves the last update marked as unsuccessful
            // until firmwareUpdate_functionFinishedEvent sets it.
            wasLastFirmwareUpdateSuccessful = false;
            
            if (m_firmwareFile == null)
            {
                return;
            }

	        if (!executeUserFeedbackRequiringPreUpdateChecks())
            {
		        return;
	        }

	        // A missing flag means the device state changed while the checks were waiting, so the
	        // update is refused with a localized message.
	        if ((m_deviceState & LegacyDeviceStates.FirmwareUpdateInitiated) != LegacyDeviceStates.FirmwareUpdateInitiated)
            {
		        throw new Exception(CSeggerLibLanguageManager.getString("strConnectionLostBeforeStartingFirmwareUpdate"));
	        }

	        ensureValidDeviceFunctionStart((deviceMemory) =>
            {
                // The address range comes from the device description; a missing key or
                // non-numeric value throws before any function is started.
                uint nStartAddress = UInt32.Parse(deviceMemory.deviceDescription["StartAddress"]);
                uint nEndAddress = UInt32.Parse(deviceMemory.deviceDescription["EndAddress"]);
                device.startDeviceFunctionAsync(new CSeggerUpdateFirmwareDeviceFunction(m_firmwareFile, deviceMemory.deviceDescription["BootloaderString"], nStartAddress, nEndAddress), firmwareUpdate_functionFinishedEvent);
            });
            // The flag is cleared once the asynchronous update has been started, or after
            // ensureValidDeviceFunctionStart throws because no device is present.
            m_deviceState &= ~LegacyDeviceStates.FirmwareUpdateInitiated;
        }

        public override void startService()
        {
            if (!m_bConnectionEstablishedByFileLoad)
            {
                initCommunication(m_strInitialConnection, new SortedList<string, string> { { "baudrate", m_strInitialBaudRate } }, true);
            }
        }

        private void acceptDeviceDescription(Dictionary<string, string> a_devDesc)
        {
            // A null description means the device did not answer. Within 700 ms of a baud-rate
            // switch this is dropped, because the link is still changing rates. Example: a switch
            // at t=0 and a null result at 500 ms is ignored, while one at 800 ms is processed.
            if (a_devDesc == null)
            {
                TimeSpan elapsedTime = DateTime.Now - m_baudrateChangingStartTime;
                if (elapsedTime.TotalMilliseconds < 700.0)
                {
                    return;
                }
            }

            lock (m_deviceInstanceDataLock)
            {
                // No device before and none now, so there is no change to report.
                if (m_deviceInstanceData.deviceDescription == null && a_devDesc == null)
                {
                    return;
                }

                if (a_devDesc != null)
                {
                    // No change => we can leave immediately
                    bool bIsSame = false;
                    // Descriptions count as equal only when they have the same size and every key
                    // maps to an equal value.
                    if (m_deviceInstanceData.deviceDescription != null && m_deviceInstanceData.deviceDescription.Count == a_devDesc.Count)
                    {
                        bIsSame = true;
                        foreach (KeyValuePair<string, string> kvp in m_deviceInstanceData.deviceDescription)
                        {
                            string strValue;
                            if (!a_devDesc.TryGetValue(kvp.Key, out strValue) || kvp.Value != strValue)
                            {
                                bIsSame = false;
                                break;
                            }
                        }
                    }

                    if (bIsSame)
                    {
                        return;
                    }
                }

                // The reference is replaced, not updated in place, so snapshots from
                // getDeviceMemoryCopy keep their old dictionary.
                m_deviceInstanceData.deviceDescription = a_devDesc;
            }
            // Raised on a pool thread after the lock is released; onDeviceChangedEvent takes the
            // same lock again itself.
            ThreadPool.QueueUserWorkItem((a_obj) => onDeviceChangedEvent());
        }

        private void doWithLockedDeviceInstanceData(DeviceInstanceDataDelegate a_deviceInstanceDataDelegate)
        {
            doWithLockedDeviceInstanceData(a_deviceInstanceDataDelegate, false);
        }

        private void doWithLockedDeviceInstanceData(DeviceInstanceDataDelegate a_deviceInstanceDataDelegate, bool a_bRaiseDeviceDataChangedEvent)
        {
            lock (m_deviceInstanceDataLock)
            {
                // A null description is reported to the callback as a null instance, which every
                // caller treats as "no device".
                if (m_deviceInstanceData.deviceDescription == null)
                {
                    a_deviceInstanceDataDelegate(null);
                }
                else
                {
                    a_deviceInstanceDataDelegate(m_deviceInstanceData);

                }
            }

            // The data-changed event is queued after the lock is released, so listeners may lock
            // the instance data again without waiting on this call.
            if (a_bRaiseDeviceDataChangedEvent)
            {
                ThreadPool.QueueUserWorkItem((a_obj) => onDeviceDataChangedEvent());
            }
        }

        private void ensureValidDeviceFunctionStart(DeviceInstanceDataDelegate a_deviceInstanceDataDelegate)
        {
            doWithLockedDeviceInstanceData(new DeviceInstanceDataDelegate((deviceInstanceData) =>
                {
                    if (deviceInstanceData == null)
                    {
                        // Thrown inside the lock, which stops the function from starting and skips
                        // onDeviceFunctionStartedEvent below.
                        throw new InvalidOperationException("No device connected!");
                    }

                    a_deviceInstanceDataDelegate(deviceInstanceData);
            }));

            // Reached only if the callback did not throw, so the started event follows a
            // successfully started function.
            onDeviceFunctionStartedEvent();
        }

        public CSeggerDeviceInstanceData getDeviceMemoryCopy()
        {
            CSeggerDeviceInstanceData returnValue = null;

            doWithLockedDeviceInstanceData((deviceInstanceData) =>
                {
                    if (deviceInstanceData != null)
                    {
                        // MemberwiseClone copies the fields but shares the description dictionary
                        // with the stored instance.
                        returnValue = (CSeggerDeviceInstanceData)deviceInstanceData.Clone();
                    }
                });

            return returnValue;
        }

        private void handleCorruptCommunication()
        {
            // The device is disposed and communication is marked invalid before the error event is
            // queued, so handlers see the link already closed.
            this.device.Dispose();
            this.isCommunicationValid = false;
            ThreadPool.QueueUserWorkItem((a_obj) => this.onCommunicationErrorEvent());
        }

        private void setBootloaderPasswords(Dictionary<string, string> a_bootloaderPasswords)
        {
            // Null or empty input turns password protection off by clearing the list.
            if (a_bootloaderPasswords == null || a_bootloaderPasswords.Count == 0)
            {
                CTracer.traceInfo("CSeggerDeviceManager.setBootloaderPasswords", "Password protection disabled");
                m_bootloaderPasswordsList = null;
            }
            else
            {
                CTracer.traceInfo("CSeggerDeviceManager.setBootloaderPasswords", "Password protection enabled");
                m_bootloaderPasswordsList = new List<KeyValuePair<string, string>>(a_bootloaderPasswords.Count);
                foreach (KeyValuePair<string, string> kvp in a_bootloaderPasswords)
                {
                    // Non-empty values are decrypted before storage; empty values are kept as they
                    // are.
                    if (!String.IsNullOrEmpty(kvp.Value))
                    {
                        m_bootloaderPasswordsList.Add(new KeyValuePair<string, string>(kvp.Key, CTripleDesCryptography.decryptString(kvp.Value)));
                    }
                    else
                    {
                        m_bootloaderPasswordsList.Add(kvp);
                    }
                }
            }

            // The current read-description function is updated, so the new passwords apply without
            // restarting communication.
            if (m_readDeviceDescriptionFunction != null)
            {
                m_readDeviceDescriptionFunction.setBootloaderPasswords(m_bootloaderPasswordsList);
            }
        }

        public void startApplication()
        {
            ensureValidDeviceFunctionStart((deviceMemory) =>
                {
                    device.startDeviceFunctionAsync(new CSeggerStartApplicationDeviceFunction());
                });
        }

        public void startBlanknessChecking()
        {
            ensureValidDeviceFunctionStart((deviceMemory) =>
                {
                    device.startDeviceFunctionAsync(new CSeggerCheckBlanknessDeviceFunction());
                });
        }

        public void startChecksumCalculation()
        {
            ensureValidDeviceFunctionStart((deviceMemory) =>
                {
                    // The checksum covers the start and end addresses from the current
                    // description; the result is stored by
                    // checksumCalculation_functionFinishedEvent.
                    uint nStartAddress = UInt32.Parse(deviceMemory.deviceDescription["StartAddress"]);
                    uint nEndAddress = UInt32.Parse(deviceMemory.deviceDescription["EndAddress"]);
                    device.startDeviceFunctionAsync(new CSeggerCalculateChecksumDeviceFunction(nStartAddress, nEndAddress), checksumCalculation_functionFinishedEvent);
                });
        }

        public void startFirmwareDeleting()
        {
            ensureValidDeviceFunctionStart((deviceMemory) =>
                {
                    device.startDeviceFunctionAsync(new CSeggerClearFirmwareAreaDeviceFunction(), firmwareDeleting_functionFinishedEvent);
                });
        }

        public void startFirmwareReading()
        {
            ensureValidDeviceFunctionStart((deviceMemory) =>
                {
                    uint nStartAddress = UInt32.Parse(deviceMemory.deviceDescription["StartAddress"]);
                    uint nEndAddress = UInt32.Parse(deviceMemory.deviceDescription["EndAddress"]);
                    device.startDeviceFunctionAsync(new CSeggerReadFirmwareDataDeviceFunction(nStartAddress, nEndAddress), firmwareReading_functionFinishedEvent);
                });
        }

        public void startFirmwareValidation()
        {
            ensureValidDeviceFunctionStart((deviceMemory) =>
                {
                    device.startDeviceFunctionAsync(new CSeggerValidateFirmwareDeviceFunction());
                });
        }

        public void startFirmwareWriting()
        {
            // Without a loaded file this returns silently, before any device check.
            if (m_firmwareFile == null)
            {
                return;
            }
            ensureValidDeviceFunctionStart((deviceMemory) =>
            {
                uint nStartAddress = UInt32.Parse(deviceMemory.deviceDescription["StartAddress"]);
                uint nEndAddress = UInt32.Parse(deviceMemory.deviceDescription["EndAddress"]);
                device.startDeviceFunctionAsync(new CSeggerWriteFirmwareDataDeviceFunction(m_firmwareFile, nStartAddress, nEndAddress));
            });
        }
        #endregion
        #region private interface
        private void raiseFirmwareDataReadEvent(CHexDataBlock[] a_firmwareData)
        {
            onFirmwareDataReadEvent(a_firmwareData);
        }

        private void checksumCalculation_functionFinishedEvent(object a_sender, EventArgs a_eventArgs)
        {
            doWithLockedDeviceInstanceData((deviceInstanceData) =>
            {
                if (deviceInstanceData == null)
                {
                    return;
                }
                // Results from other function types are ignored.
                CSeggerCalculateChecksumDeviceFunction function = a_sender as CSeggerCalculateChecksumDeviceFunction;

                if (function != null)
                {
                    // The true argument below raises onDeviceDataChangedEvent once the stored
                    // checksum changes.
                    deviceInstanceData.crc = function.result;
                }
            }, true);
        }

        private void firmwareDeleting_functionFinishedEvent(object a_sender, EventArgs a_eventArgs)
        {
            doWithLockedDeviceInstanceData((deviceInstanceData) =>
                {
                    if (deviceInstanceData == null)
                    {
                        return;
                    }
                    // After deletion the stored checksum and firmware version no longer describe
                    // the device, so they are reset.
                    deviceInstanceData.crc = 0;
                    deviceInstanceData.firmwareVersion = null;
                }, true);
        }

        private void firmwareReading_functionFinishedEvent(object a_sender, EventArgs a_eventArgs)
        {
            doWithLockedDeviceInstanceData((deviceInstanceData) =>
                {
                    if (deviceInstanceData == null)
                    {
                        return;
                    }
                    CSeggerReadFirmwareDataDeviceFunction function = a_sender as CSeggerReadFirmwareDataDeviceFunction;
                    if (function != null)
                    {
                        if (function.result != null)
                        {
                            // The event is raised on a pool thread, so listeners do not run while
                            // the instance-data lock is held.
                            ThreadPool.QueueUserWorkItem((a_obj) =>
                                {
                                    this.raiseFirmwareDataReadEvent(new CHexDataBlock[] { function.result });
                                });
                        }
                    }
                });
        }

        private void firmwareUpdate_functionFinishedEvent(object a_sender, EventArgs a_eventArgs)
        {
            doWithLockedDeviceInstanceData((deviceInstanceData) =>
                {
                    if (deviceInstanceData == null)
                    {
                        return;
                    }

                    // The checksum and version are reset first, so a failed or resultless update
                    // leaves them cleared rather than stale.
                    deviceInstanceData.crc = 0;
                    deviceInstanceData.firmwareVersion = null;
                    CSeggerUpdateFirmwareDeviceFunction function = a_sender as CSeggerUpdateFirmwareDeviceFunction;
                    if (function == null)
                    {
                        return;
                    }

                    if (function.result == null)
                    {
                        return;
                    }

                    deviceInstanceData.crc = function.result.checksum;
                    deviceInstanceData.firmwareVersion = function.result.firmwareversion;
                    // Success is recorded only when the function returned a result; every other
                    // path leaves the flag false as set by startFirmwareUpdate.
                    this.wasLastFirmwareUpdateSuccessful = true;
                }, true);
            // Called after the lock is released, even when no device was present and nothing was
            // recorded.
            onFirmwareUpdateFinished();
        }

        private void m_readDeviceDescriptionFunction_communicationErrorEvent(object a_sender, EventArgs a_eventArgs)
        {
            // Handled on a pool thread, so the failing function's callback returns before the
            // device is disposed.
            ThreadPool.QueueUserWorkItem((a_obj) =>
            {
                handleCorruptCommunication();
            });
        }

        private void readDeviceDescription_functionFinishedEvent(object a_sender, EventArgs a_eventArgs)
        {
            CSeggerReadDeviceDescriptionDeviceFunction function = a_sender as CSeggerReadDeviceDescriptionDeviceFunction;

            if (function == null)
            {
                return;
            }

            // A null result is passed on and handled by acceptDeviceDescription as possible device
            // loss.
            acceptDeviceDescription(function.result);
        }

        #endregion
    }
}

// Stand-in for the legacy bootloader's SCM (the communication server's driver for the serial legacy
// bootloader). Together with CSimulatedLegacyBootloader it also stands in for the device on the port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using ECommand = IXRIRIO.SeggerScm2.CSimulatedLegacyBootloader.ECommand;

namespace IXRIRIO.SeggerScm2
{
    /// <summary>
    /// Serves the $$BOOTLOADER_... parameters of one client connection: a write sends the command to
    /// the device on the connection's port, a read takes the device's answer. Groups are worked at
    /// once, so getAsyncGroupState reports them finished. The device only hears frames sent with the
    /// connection's "baudrate" and "parity" it listens at.
    /// </summary>
    public class CSeggerScm2 : IClientConnection, IDisposable
    {
        public const string SCM_TYPE_NAME = "IXRIRIO.SeggerScm2.CSeggerScm2, LegacyScm2";

        private static readonly Dictionary<string, CSimulatedLegacyBootloader> s_devices = new Dictionary<string, CSimulatedLegacyBootloader>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Write parameters and the command each sends.
        /// </summary>
        private static readonly Dictionary<string, ECommand> s_commands = new Dictionary<string, ECommand>
        {
            { "$$BOOTLOADER_00_START_DEVICE_DESCRIPTION", ECommand.Description },
            { "$$BOOTLOADER_01_START_CLEARING", ECommand.Clear },
            { "$$BOOTLOADER_02_WRITE_FIRMWARE_DATA", ECommand.Write },
            { "$$BOOTLOADER_03_START_VALIDATION", ECommand.Validate },
            { "$$BOOTLOADER_04_START_BLANKNESS_CHECK", ECommand.BlanknessCheck },
            { "$$BOOTLOADER_05_START_CHECKSUM_CALCULATION", ECommand.StartChecksum },
            { "$$BOOTLOADER_05_REQUEST_CHECKSUM_PORTION", ECommand.ChecksumPortion },
            { "$$BOOTLOADER_07_START_APPLICATION", ECommand.StartApplication },
            { "$$BOOTLOADER_08_START_READ_FIRMWARE_DATA", ECommand.Read },
            { "$$BOOTLOADER_20_START_FW_VERSION", ECommand.FirmwareVersion },
            { "$$BOOTLOADER_20_FW_VERSION", ECommand.FirmwareVersion },
            { "$$BOOTLOADER_21_BAUD_RATE", ECommand.BaudRate },
            { "$$BOOTLOADER_22_COMPATIBILITY_CODE", ECommand.CompatibilityCode }
        };

        /// <summary>
        /// Read parameters and whether an empty answer is a valid one.
        /// </summary>
        private static readonly Dictionary<string, bool> s_answers = new Dictionary<string, bool>
        {
            { "$$BOOTLOADER_ACKNOWLEDGE_BYTE", false },
            { "$$BOOTLOADER_00_DEVICE_DESCRIPTION", false },
            { "$$BOOTLOADER_04_BLANKNESS_CHECK_RESULT", true },
            { "$$BOOTLOADER_05_CHECKSUM_PORTION", false },
            { "$$BOOTLOADER_08_READ_FIRMWARE_DATA", false },
            { "$$BOOTLOADER_20_FW_VERSION", false },
            { "$$BOOTLOADER_21_BAUD_RATE", false },
            { "$$BOOTLOADER_22_COMPATIBILITY_CODE", false }
        };

        private class CGroup
        {
            public IList<CReadWriteParameter> parameters;
            public RWParameterErrorEnum errorEnum;
        }

        private readonly Dictionary<string, CGroup> m_groups = new Dictionary<string, CGroup>();
        private SortedList<string, string> m_communicationParameters = new SortedList<string, string>();
        private bool m_bPortOpen;

        public CSeggerScm2()
        {
            connection = "COM1";
            language = "eng";
        }

        /// <summary>
        /// The simulated device on a serial port, attached on first use.
        /// </summary>
        public static CSimulatedLegacyBootloader getDevice(string a_strPort)
        {
            lock (s_devices)
            {
                CSimulatedLegacyBootloader device;
                if (!s_devices.TryGetValue(a_strPort, out device))
                {
                    device = new CSimulatedLegacyBootloader(0x2000, 0x6000);
                    s_devices.Add(a_strPort, device);
                }
                return device;
            }
        }

        #region IClientConnection
        public string connection { get; set; }
        public string language { get; set; }
        public string scmTypeName { get { return SCM_TYPE_NAME; } }
        public string moduleName { get { return "LegacyScm2"; } }
        public bool isDeviceConnected { get { return m_bPortOpen; } }
        public bool isServerConnected { get { return true; } }
        public bool isLocalConnection { get { return true; } }
        public TimeSpan pingTime { get { return TimeSpan.Zero; } }
        public event RequestPasswordDelegate requestPasswordEvent;

        public void setScmTypeName(string a_strTypeName)
        {
            if (a_strTypeName != SCM_TYPE_NAME)
            {
                throw new NotSupportedException(a_strTypeName);
            }
        }

        public IList<string> getPossibleConnections()
        {
            getDevice("COM1");
            lock (s_devices)
            {
                List<string> ports = new List<string>(s_devices.Keys);
                ports.Sort(StringComparer.OrdinalIgnoreCase);
                return ports;
            }
        }

        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            SortedList<string, string> parameters = new SortedList<string, string>();
            foreach (KeyValuePair<string, string> parameter in a_communicationParameters)
            {
                parameters[parameter.Key.ToLowerInvariant()] = parameter.Value;
            }
            m_communicationParameters = parameters;
        }

        public string getCommunicationParameter(string a_strParameterName)
        {
            string strValue;
            return m_communicationParameters.TryGetValue(a_strParameterName.ToLowerInvariant(), out strValue) ? strValue : null;
        }

        public IList<string> getCommunicationParameterNames()
        {
            return new List<string>(m_communicationParameters.Keys);
        }

        /// <summary>
        /// Opens the serial port named by connection.
        /// </summary>
        public void connectToDevice()
        {
            if (connection == null || !Regex.IsMatch(connection, @"^COM\d+$", RegexOptions.IgnoreCase))
            {
                throw new IOException("The port \"" + connection + "\" does not exist.");
            }
            CTracer.traceInfo("CSeggerScm2.connectToDevice", connection + " " + getCommunicationParameter("baudrate") + " " + getCommunicationParameter("parity"));
            m_bPortOpen = true;
        }

        public void disconnectFromDevice()
        {
            m_bPortOpen = false;
        }

        public TServerProperties getServerProperties() { throw new NotSupportedException(); }
        public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams) { throw new NotSupportedException(); }
        public void releaseAdditonalService(int a_nHandle) { throw new NotSupportedException(); }
        public string[] getNotificationMethod() { throw new NotSupportedException(); }
        public void setNotificationMethod(string[] a_strParams) { throw new NotSupportedException(); }
        public void testNotification() { throw new NotSupportedException(); }
        public IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions() { throw new NotSupportedException(); }
        public void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc) { throw new NotSupportedException(); }
        public void unregisterMonitorFunction(Guid a_functionDescGuid) { throw new NotSupportedException(); }
        #endregion

        #region IClientDeviceCommunication
        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters)
        {
            runGroup(a_strGroupName, a_parameters, false);
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_parameters)
        {
            runGroup(a_strGroupName, a_parameters, true);
        }

        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_error, out byte a_nProgress)
        {
            lock (m_groups)
            {
                CGroup group;
                a_error = m_groups.TryGetValue(a_strGroupName, out group) ? group.errorEnum : RWParameterErrorEnum.RPE_ERROR_TEXT;
                a_nProgress = 100;
            }
        }

        public void clearGroup(string a_strGroupName)
        {
            lock (m_groups)
            {
                m_groups.Remove(a_strGroupName);
            }
        }

        public void clearAllGroups()
        {
            lock (m_groups)
            {
                m_groups.Clear();
            }
        }

        public void abortAsyncGroupAction(string a_strGroupName)
        {
            // Groups are finished when they are started, so there is nothing left to abort.
        }

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_parameters) { throw new NotSupportedException(); }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            lock (m_groups)
            {
                CGroup group;
                return m_groups.TryGetValue(a_strGroupName, out group) ? group.parameters : null;
            }
        }
        #endregion

        public void Dispose()
        {
            disconnectFromDevice();
            clearAllGroups();
        }

        private void runGroup(string a_strGroupName, IList<CReadWriteParameter> a_parameters, bool a_bWrite)
        {
            CGroup group = new CGroup { parameters = a_parameters, errorEnum = RWParameterErrorEnum.NOERROR };
            foreach (CReadWriteParameter parameter in a_parameters)
            {
                transfer(parameter, a_bWrite);
                parameter.timeStamp = DateTime.Now.Ticks;
                if (group.errorEnum == RWParameterErrorEnum.NOERROR)
                {
                    group.errorEnum = parameter.errorEnum;
                }
            }
            lock (m_groups)
            {
                m_groups[a_strGroupName] = group;
            }
        }

        private void transfer(CReadWriteParameter a_parameter, bool a_bWrite)
        {
            a_parameter.errorEnum = RWParameterErrorEnum.NOERROR;
            a_parameter.errorText = null;
            ECommand command = ECommand.Description;
            bool bEmptyAnswerValid = false;
            if (a_bWrite ? !s_commands.TryGetValue(a_parameter.id, out command) : !s_answers.TryGetValue(a_parameter.id, out bEmptyAnswerValid))
            {
                setError(a_parameter, RWParameterErrorEnum.RPE_ERROR_TEXT, "Unknown parameter \"" + a_parameter.id + "\"");
                return;
            }
            if (!m_bPortOpen)
            {
                setError(a_parameter, RWParameterErrorEnum.RPE_ERROR_TEXT, "The port " + connection + " is not open.");
                return;
            }

            CSimulatedLegacyBootloader device = getDevice(connection);
            int nBaudRate;
            Int32.TryParse(getCommunicationParameter("baudrate"), out nBaudRate);
            if (!device.isListening(nBaudRate, getCommunicationParameter("parity")))
            {
                setError(a_parameter, RWParameterErrorEnum.Timeout, "No answer from the device at " + connection + ".");
                return;
            }

            if (a_bWrite)
            {
                device.command(command, String.IsNullOrEmpty(a_parameter.data) ? new byte[0] : CHexEncoding.getBytes(a_parameter.data));
                return;
            }

            bool bAcknowledge = a_parameter.id == "$$BOOTLOADER_ACKNOWLEDGE_BYTE";
            byte[] answer = device.receive(bAcknowledge ? 1 : -1);
            if (answer.Length == 0 && !bEmptyAnswerValid)
            {
                setError(a_parameter, RWParameterErrorEnum.Timeout, "No answer from the device at " + connection + ".");
                return;
            }
            a_parameter.data = CHexEncoding.getString(answer);
            if ((bAcknowledge && answer[0] != CSimulatedLegacyBootloader.ACK) || (answer.Length == 1 && answer[0] == CSimulatedLegacyBootloader.NAK))
            {
                // A refused command: the rest of its answer is dropped.
                device.receive(-1);
                setError(a_parameter, RWParameterErrorEnum.DATA, "The device refused the command (" + a_parameter.data + ").");
            }
        }

        private static void setError(CReadWriteParameter a_parameter, RWParameterErrorEnum a_errorEnum, string a_strErrorText)
        {
            a_parameter.errorEnum = a_errorEnum;
            a_parameter.errorText = a_strErrorText;
        }
    }
}

/*
 * Runs a memory-pen client and its "server" inside one process. Server connect calls only flip a
 * flag, while group reads and writes are mapped onto EEPROM blocks that an IMemPenCommunication
 * object transfers. setCommunicationParameters chooses that object and appends CRC blocks to the
 * two default blocks; until it is called, file-based communication and only the default blocks are
 * used. readGroupAsync and writeGroupAsync wrap each parameter in a CCommunicationCommand, select
 * the blocks that contain the commands, and process those blocks on a thread-pool worker. One set
 * of progress, error and abort fields serves every group name, so actions run one at a time and
 * callers poll getAsyncGroupState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using Microsoft.Win32;


namespace IXRIRIO.SdcMemoryPen
{
	#region remote client connection

	/// <summary>
	/// Control Object for SMC. It manages the client and the server run time
	/// within the same executable.
	/// </summary>
	public class CSdcMemoryPen: 
		IRemoteClientConnection
	{
        /// <summary>
        /// Set by connectToServer and cleared by disconnectFromServer; no server process is
        /// contacted.
        /// </summary>
        private bool m_bIsServerConnected = false;
        /// <summary>
        /// Reports no throughput limit, since data never crosses a network.
        /// </summary>
        public int bytesPerSecondFromServer { get { return int.MaxValue; } }
        public int bytesPerSecondToServer { get { return int.MaxValue; } }

        /// <summary>
        /// a_args is ignored; connecting only marks the in-process server as available.
        /// </summary>
        public void connectToServer(object[] a_args)
        {
            m_bIsServerConnected = true;
        }
        public void disconnectFromServer()
        {
            m_bIsServerConnected = false;
            // Clearing the device flag here means a later setCommunicationParameters call will not
            // reconnect the transport it creates.
            m_bConnectedToDevice = false;
        }
		#region IClientConnection Member

		public bool isServerConnected
		{
            get{ return m_bIsServerConnected;}
		}

		public bool isLocalConnection
		{
            get { return true; }
		}

		public TimeSpan pingTime
		{
            get { return TimeSpan.FromMilliseconds(1);}
		}

		public event RequestPasswordDelegate requestPasswordEvent;

		#endregion

		#endregion

        #region SMC Client API

        #region IClientConnectionMembers
        #region Communication
        /// <summary>
        /// No-op, because there is no server-side group list to clear.
        /// </summary>
        public void clearAllGroups()
        {
          
        }
        public void setScmTypeName(string a_strTypeName)
        {
            
        }

        /// <summary>
        /// Starts as the file-based transport; setCommunicationParameters replaces it with a new
        /// object on every call.
        /// </summary>
        private IMemPenCommunication m_memPenCommunication = new CMemPenFileCommunication();
        /// <summary>
        /// Passed into every CCommunicationCommand built by readGroupAsync and writeGroupAsync.
        /// </summary>
        private bool m_bParametersInLargeMempen;
        /// <summary>
        /// The first two entries are the defaults from the constructor and are never removed; any
        /// further entries come from CRC parameters and are rebuilt by setCommunicationParameters.
        /// </summary>
        private List<CEEpromBlock> m_eepromBlocks;

        /// <summary>
        /// Shared with the blocks and the serial transport for localized error texts; the language
        /// property switches its language.
        /// </summary>
        private CBaseLanguageResourceManager m_rm = new CBaseLanguageResourceManager("SdcMemPenGUILanguages.xml");

        public CSdcMemoryPen()
        {
           // Default blocks that stay in the list across every setCommunicationParameters call,
           // which trims the list back to these two.
           m_eepromBlocks = new List<CEEpromBlock>()
                                {
                                    new CEEpromBlock(0, 6, 6, false, m_rm),
                                    new CEEpromBlock(8, 6, 14, false, m_rm)
                                };

        }

        /// <summary>
        /// Records whether connectToDevice was called, so setCommunicationParameters can disconnect
        /// the old transport and connect the new one.
        /// </summary>
        private bool m_bConnectedToDevice = false;
        

        public void connectToDevice()
        {
            m_memPenCommunication.connectToDevice();
            // Set only after the transport call returns, so an exception from connectToDevice
            // leaves the flag false.
            m_bConnectedToDevice = true;
        }
        public void disconnectFromDevice()
        {
            // Cleared before the transport call, so the flag stays false even if the transport's
            // disconnect throws.
            m_bConnectedToDevice = false;
            m_memPenCommunication.disconnectFromDevice();
        }
        public string connection
        {
            get
            {
                // Falls back to a fixed port name when no transport exists.
                if (m_memPenCommunication == null)
                    return "COM1";
                return m_memPenCommunication.connection;
            }
            set
            {
                m_memPenCommunication.connection = value;
            }
        }

        public IList<string> getPossibleConnections()
        {
            List<string> _ports = new List<string>();
            // This COM0 to COM255 list is returned only if an exception occurs before it is
            // cleared below.
            for(int i = 0; i < 256; i++)
            {
                _ports.Add("COM" + i.ToString());    
            }
            try
            {
                List<int> possiblePorts = new List<int>();
                // Windows lists the serial ports it currently knows about as values under this
                // registry key.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
                if (rk != null)
                {
                    foreach (string s in rk.GetValueNames()) // COM...
                    {
                        string portStr = rk.GetValue(s).ToString();
                        if (portStr.StartsWith("COM"))
                        {
                            try
                            {
                                // A value such as "COM12" yields 12; a suffix that is not a number
                                // is skipped by the empty catch.
                                possiblePorts.Add(int.Parse(portStr.Substring(3)));
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    rk.Close();
                }
                // Sorting the numbers puts COM2 before COM10, which sorting the names as strings
                // would not.
                possiblePorts.Sort();
                // Cleared even when the registry key was missing, in which case the method returns
                // an empty list.
                _ports.Clear();
                foreach (int port in possiblePorts)
                {
                    _ports.Add("COM" + port.ToString());
                }
            }
            catch (Exception)
            {}
            return _ports;

        }

        /// <summary>
        /// When true, writeGroupAsync zero-fills the partly used blocks instead of reading them
        /// from the device.
        /// </summary>
        private bool fillWithZeroMode { get; set; }
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            // Drops the CRC blocks added by an earlier call, so repeated calls do not accumulate
            // blocks.
            while (m_eepromBlocks.Count > 2)
            {
                m_eepromBlocks.RemoveAt(m_eepromBlocks.Count - 1);
            }
            // Keeps the current port name so it can be restored on the new transport.
            string connection = "COM1";
            if (m_memPenCommunication != null)
                connection = m_memPenCommunication.connection;
            if (m_bConnectedToDevice)
                m_memPenCommunication.disconnectFromDevice();
            // Defaults to CMemPenCommunication; a "Filename" key in the loop below swaps in the
            // file transport instead.
            m_memPenCommunication = new CMemPenCommunication(m_rm);
            foreach (KeyValuePair<string, string> keyValuePair in a_communicationParameters)
            {
                if (keyValuePair.Key == "FillWithZero")
                {
                    fillWithZeroMode = bool.Parse(keyValuePair.Value);
                    
                }
                // Each key starting with "CRC" adds one block parsed from its value, so "CRC1" and
                // "CRC2" add two blocks. SortedList enumerates keys in order, so blocks are
                // appended in key order.
                if (keyValuePair.Key.StartsWith("CRC"))
                {
                    m_eepromBlocks.Add(new CEEpromBlock(keyValuePair.Value, m_rm));
                }
                if (keyValuePair.Key == "Filename")
                {
                    // Only the presence of the key matters here; its value goes to the transport
                    // through its own setCommunicationParameters call below.
                    m_memPenCommunication = new CMemPenFileCommunication();
                }
                if (keyValuePair.Key == "ParametersInLargeMempen")
                {
                    m_bParametersInLargeMempen = bool.Parse(keyValuePair.Value);
                }
            }
            // The port name must be on the new transport before it receives the parameters and
            // before it is reconnected.
            m_memPenCommunication.connection = connection;
            m_memPenCommunication.setCommunicationParameters(a_communicationParameters);
            if (m_bConnectedToDevice)
                m_memPenCommunication.connectToDevice();
        }

        #endregion

        #region Add. Communication

        public string getCommunicationParameter(string a_strParameterName)
        {
            throw new NotSupportedException();
        }

        public IList<string> getCommunicationParameterNames()
        {
            throw new NotSupportedException();
        }

        #endregion
        #region Tools

        /// <summary>
        /// nMaxGroups is 1 because every group shares one set of action state fields.
        /// </summary>
        public TServerProperties getServerProperties()
        {
            return new TServerProperties()
            {
                bAdditionalServices = false,
                bMultiSCM = false,
                bReadOnly = false,
                bWebServer = false,
                nMaxGroups = 1,
                nMaxItems = int.MaxValue,
                nServerCommandDelay = 1,
                strComputerName = Environment.MachineName,
                strServer = "local Mempen Server",
                strUserName = Environment.UserName
            };
        }

        public string language
        {
            set{m_rm.setLanguage(value);}
            get{return m_rm.currentLanguage;}
        }

        public void releaseAdditonalService(int a_nHandle)
        {
            throw new NotSupportedException();
        }

        public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region Notification
        public string[] getNotificationMethod()
        {
            throw new NotSupportedException();
        }

        public void setNotificationMethod(string[] a_strParams)
        {
            throw new NotSupportedException();
        }

        public void testNotification()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Online monitoring
        public IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions()
        {
            throw new NotSupportedException();
        }

        public void unregisterMonitorFunction(Guid a_functionDescGuid)
        {
            throw new NotSupportedException();
        }

        public void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region properties

        public string scmTypeName
        {
            get { return "SdcMemoryPen"; }
        }

        public string moduleName
        {
            get { return "SdcMemoryPen"; }
        }

        
        public bool isDeviceConnected
        {
            get { return m_memPenCommunication.isMempenConnected; }
        }

        #endregion
        #region read/write/clear

        /// <summary>
        /// Total bytes the current action will transfer, used as the progress denominator.
        /// </summary>
        private int m_nCurrentActionBytesCount = 0;
        /// <summary>
        /// Bytes of blocks already finished; the worker adds a block's length only after that block
        /// is done.
        /// </summary>
        private int m_nCurrentActionBytesDone = 0;
        /// <summary>
        /// Set by abortAsyncGroupAction; checked by the worker between steps and passed to the
        /// transport through progressCallback.
        /// </summary>
        private bool m_bAbortCurrentAction = false;
        /// <summary>
        /// True from just before a worker is queued until that worker finishes; new actions and
        /// aborts wait on it.
        /// </summary>
        private bool m_bCurrentActionRunning = false;

        private RWParameterErrorEnum m_currentErrorState = RWParameterErrorEnum.eNoError;
        private byte m_nCurrentProgress = 0;

        /// <summary>
        /// Resets only the shared progress and error state; the group name is ignored.
        /// </summary>
        public void clearGroup(string a_strGroupName)
        {
            m_nCurrentProgress = 0;
            m_currentErrorState = RWParameterErrorEnum.eNoError;
        }



        /// <summary>
        /// Progress is scaled to 0..99, so only the end of the worker reaches 100. Example: total
        /// 20 bytes, 6 done in earlier blocks and 3 in the current block gives 99*9/20 = 44.
        /// </summary>
        private void progressCallback(int a_nByteProgress, out bool a_bAbort)
        {
            // Passes the abort request down, so a transfer can stop in the middle of a block.
            a_bAbort = m_bAbortCurrentAction;
            var bytesDone = m_nCurrentActionBytesDone + a_nByteProgress;
            m_nCurrentProgress = (byte)(99*bytesDone/m_nCurrentActionBytesCount);
        }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            // Polls every 20 ms until any earlier read or write finishes, because the state fields
            // are shared.
            while (m_bCurrentActionRunning)
                Thread.Sleep(20);
            m_nCurrentProgress = 0;
            m_currentErrorState = RWParameterErrorEnum.eNoError;
            m_bAbortCurrentAction = false;
            // A lone "isLargeMempen" parameter is answered synchronously from the transport,
            // without touching any EEPROM block.
            if (a_Parameters.Count == 1 && a_Parameters[0].id == "isLargeMempen")
            {
                try
                {
                        a_Parameters[0].data = m_memPenCommunication.isLargeMempen.ToString();
                        a_Parameters[0].errorEnum = RWParameterErrorEnum.eNoError;
                }
                catch (Exception e)
                {
                    a_Parameters[0].errorText = e.Message;
                    a_Parameters[0].errorEnum = RWParameterErrorEnum.eReadError;
                }
                a_Parameters[0].timeStamp = IXRIRIO.PureBaseTools.CPerformanceCounter.getAbsoluteMS();
                // Setting 100 here tells callers polling getAsyncGroupState that the query is
                // complete, even though no worker runs.
                m_nCurrentProgress = 100;
                return;
            }


            List<CCommunicationCommand> commands = new List<CCommunicationCommand>(a_Parameters.Count);

            foreach (var a_Parameter in a_Parameters)
            {
                var command = new CCommunicationCommand(a_Parameter, m_bParametersInLargeMempen);
                commands.Add(command);
            }

           

            // Selects every block that contains at least one requested parameter. The query is
            // lazy and is evaluated again each time it is enumerated, both here and on the worker.
            var blocksToRead = m_eepromBlocks.Where(currentBlockToTest =>commands.Any(command => currentBlockToTest.containsCommand(command)));

            var eEpromBlockInformations = blocksToRead.GroupBy(block => new {block.address, block.crcAddress, block.isInLargeEEProm});
            // Two selected blocks with the same address, CRC address and EEPROM flag make this
            // throw in the caller's thread, before any worker is queued or the running flag is
            // set.
            if (eEpromBlockInformations.Where(g => g.Count() > 1).Select(g => g.Key).Any())
                throw new Exception("Duplicate block information. Please check CRC-Blocks-Information in _SDC_ Table. (do not include the default header of the 32 first bytes)");
    
            m_nCurrentActionBytesCount = 0;
            m_nCurrentActionBytesDone = 0;
            foreach (CEEpromBlock blockToRead in blocksToRead)
            {
                m_nCurrentActionBytesCount += blockToRead.length;
            }

            



            // Set before queuing, so a call right after readGroupAsync returns already sees it as
            // running.
            m_bCurrentActionRunning = true;
            // From here on, results reach the caller only through the parameter objects and
            // getAsyncGroupState.
            ThreadPool.QueueUserWorkItem(g =>
            {
                try
                {
                    foreach (var currentBlockToRead in blocksToRead)
                    {
                        var commandsInBlock = commands.Where(command => currentBlockToRead.containsCommand(command));
                        try
                        {
                            // Abort is checked before and after each block read, so a block that
                            // was read but aborted does not fill its parameters.
                            if (m_bAbortCurrentAction)
                                break;
                            currentBlockToRead.readBlock(m_memPenCommunication, progressCallback);
                            if (m_bAbortCurrentAction)
                                break;
                            foreach (CCommunicationCommand command in commandsInBlock)
                            {
                                // Copies this parameter's bytes out of the block that was just
                                // read; the timestamp marks it as served.
                                currentBlockToRead.getData(command);
                                command.rwParameter.timeStamp = IXRIRIO.PureBaseTools.CPerformanceCounter.getAbsoluteMS();
                            }
                        }
                        catch (Exception e)
                        {
                            // Every parameter in the failed block gets the exception message, and
                            // the shared error state gains the read error.
                            foreach (CCommunicationCommand command in commandsInBlock)
                            {
                                m_currentErrorState |= RWParameterErrorEnum.eReadError;
                                command.rwParameter.errorEnum = RWParameterErrorEnum.eReadError;
                                command.rwParameter.errorText = e.Message;
                                command.rwParameter.timeStamp = IXRIRIO.PureBaseTools.CPerformanceCounter.getAbsoluteMS();
                            }
                        }
                        finally
                        {
                            // Counted even when the read fails or the loop breaks, so progress
                            // keeps moving past failed blocks.
                            m_nCurrentActionBytesDone += currentBlockToRead.length;
                        }
                    }
                    // Skipped after an abort, so parameters that were never reached are not
                    // reported as missing from the EEPROM.
                    if (!m_bAbortCurrentAction)
                    {
                        //nicht einlesbare werte ausweisen
                        foreach (CCommunicationCommand command in commands)
                        {
                            // A timeStamp still at 0 is taken to mean that no block handled this
                            // parameter.
                            if (command.rwParameter.timeStamp == 0)
                            {
                                m_currentErrorState |= RWParameterErrorEnum.eReadError;
                                command.rwParameter.errorEnum = RWParameterErrorEnum.eReadError;
                                command.rwParameter.errorText = "Parameter is not part of any EEprom area!";
                                command.rwParameter.timeStamp = IXRIRIO.PureBaseTools.CPerformanceCounter.getAbsoluteMS();
                            }
                        }
                    }
                    // Also reached after an abort break, so an aborted read still reports 100.
                    m_nCurrentProgress = 100;
                }
                finally
                {
                    // Runs on every exit, so waiting callers are released even if the worker
                    // throws.
                    m_bCurrentActionRunning = false;
                }
            });

           
        }

        /// <summary>
        /// Blocks the caller until the worker stops; the worker sees the flag between blocks or
        /// through progressCallback.
        /// </summary>
        public void abortAsyncGroupAction(string a_strGroupName)
        {
            m_bAbortCurrentAction = true;
            while (m_bCurrentActionRunning)
                Thread.Sleep(20);
        }

        /// <summary>
        /// Waits for any running action, then resets the shared state as readGroupAsync does.
        /// </summary>
        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            while (m_bCurrentActionRunning)
                Thread.Sleep(20);
            m_nCurrentProgress = 0;
            m_currentErrorState = RWParameterErrorEnum.eNoError;
            m_bAbortCurrentAction = false;
          
            var commands = new List<CCommunicationCommand>(a_Parameters.Count);

            foreach (var a_Parameter in a_Parameters)
            {
                var command = new CCommunicationCommand(a_Parameter, m_bParametersInLargeMempen);
                commands.Add(command);
            }

            // Blocks that isPartelyUsedByCommands selects are read, or zero-filled in
            // fill-with-zero mode, before anything is written.
            var blocksToRead = m_eepromBlocks.Where(
                currentBlockToTest => currentBlockToTest.isPartelyUsedByCommands(commands));

            // Every block containing at least one parameter is filled with that parameter's data
            // and written back whole.
            var blocksToWrite =
                m_eepromBlocks.Where(currentBlockToTest
                                     => commands.Any(command
                                                     => currentBlockToTest.containsCommand(command)));

            m_nCurrentActionBytesDone = 0;
            m_nCurrentActionBytesCount = 0;
            // Zero-filling transfers nothing, so read lengths count only in normal mode. Example:
            // one 6-byte block that is both read and written counts 12 bytes normally and 6 with
            // fill-with-zero.
            if(!fillWithZeroMode)
            foreach (CEEpromBlock blockToRead in blocksToRead)
            {
                m_nCurrentActionBytesCount += blockToRead.length;
            }
            foreach (CEEpromBlock blockToWrite in blocksToWrite)
            {
                m_nCurrentActionBytesCount += blockToWrite.length;
            }

            
            m_bCurrentActionRunning = true;
            ThreadPool.QueueUserWorkItem(g =>
            {
                try
                {
                    // Blocks whose read failed; the write loop skips them.
                    var faultedBlocks = new List<CEEpromBlock>();
                    if (!fillWithZeroMode)
                    {
                        foreach (var currentBlockToRead in blocksToRead)
                        {
                            try
                            {
                                try
                                {
                                    currentBlockToRead.readBlock(m_memPenCommunication, progressCallback);
                                }
                                catch (Exception e)
                                {
                                    faultedBlocks.Add(currentBlockToRead);
                                    m_currentErrorState |= RWParameterErrorEnum.eReadError;
                                    foreach (CCommunicationCommand command in
                                        commands.Where(
                                            command => currentBlockToRead.containsCommand(command)))
                                    {
                                        command.rwParameter.errorEnum = RWParameterErrorEnum.eReadError;
                                        command.rwParameter.errorText = e.Message;
                                        command.rwParameter.timeStamp = IXRIRIO.PureBaseTools.CPerformanceCounter.getAbsoluteMS();
                                    }
                                }
                                // A return inside the try still runs the finally block, but it
                                // leaves the progress below 100.
                                if (m_bAbortCurrentAction)
                                    return;
                            }
                            finally
                            {
                                m_nCurrentActionBytesDone += currentBlockToRead.length;
                            }
                        }
                    }
                    else
                    {
                        foreach (var blockToRead in blocksToRead)
                        {
                            // Replaces the read, so the written block carries zeros wherever no
                            // parameter supplied data.
                            blockToRead.fillWithZero();
                        }
                    }

                    foreach (var blockToWrite in blocksToWrite)
                    {
                        if (m_bAbortCurrentAction)
                            return;
                        var commandsInBlock =
                            commands.Where(command => blockToWrite.containsCommand(command));
                        try
                        {
                            // continue still runs the finally block, so a skipped block still
                            // counts toward progress; its parameters already carry the read error.
                            if (faultedBlocks.Contains(blockToWrite))
                                continue;
                            foreach (CCommunicationCommand command in commandsInBlock)
                            {
                                // Stores each parameter's value into the block before the single
                                // writeBlock call.
                                blockToWrite.setData(command);
                            }
                            if (m_bAbortCurrentAction)
                                return;
                            blockToWrite.writeBlock(m_memPenCommunication, progressCallback);
                            if (m_bAbortCurrentAction)
                                return;
                            foreach (CCommunicationCommand command in commandsInBlock)
                            {
                                // Timestamps are set only after writeBlock succeeds, so they mark
                                // written parameters.
                                command.rwParameter.timeStamp = IXRIRIO.PureBaseTools.CPerformanceCounter.getAbsoluteMS();
                            }
                        }
                        catch (Exception e)
                        {
                            // Write failures set the same eReadError flag and value that read
                            // failures use.
                            m_currentErrorState |= RWParameterErrorEnum.eReadError;
                            foreach (CCommunicationCommand command in commandsInBlock)
                            {
                                command.rwParameter.errorEnum = RWParameterErrorEnum.eReadError;
                                command.rwParameter.errorText = e.Message;
                                command.rwParameter.timeStamp = IXRIRIO.PureBaseTools.CPerformanceCounter.getAbsoluteMS();
                            }
                        }
                        finally
                        {
                            m_nCurrentActionBytesDone += blockToWrite.length;
                        }
                    }
                    
                    m_nCurrentProgress = 100;
                }
                finally
                {
                    m_bCurrentActionRunning = false;
                }
            });

          
        }

        /// <summary>
        /// The group name is ignored; this returns the state of the last or current action.
        /// </summary>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            a_Error = m_currentErrorState;
            a_nProgress = m_nCurrentProgress;
        }

        #endregion

       
      


        #region unsupported

        /// <summary>
        /// Unsupported; memory-pen groups are read and written only on request.
        /// </summary>
        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            throw new NotSupportedException();
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            throw new NotSupportedException();
        }

        #endregion


        #endregion

        #endregion
    }
}

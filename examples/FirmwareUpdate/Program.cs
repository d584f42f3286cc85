/*
 * Updates a device's firmware from the command line: the first argument is the connection, and the
 * rest are firmware files. Main loads the files into a CFLoad2ControlManager and subscribes to its
 * events before it changes the connection. It then reboots the device into the bootloader on an
 * SSP protocol, or starts the service otherwise, and blocks in waitForUpdate. The device-changed
 * handler starts the update once, when a bootloader is connected. The finished handler records the
 * outcome. Finishing and fail both set the one shared event that ends the wait, and fail keeps
 * only the first error. Exit code 0 needs no error and a successful finish.
 */
using System;
using System.Threading;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2Logic;

namespace IXRIRIO.Examples
{
    //! Updates the firmware of a device as the firmware wizard does it with CFLoad2ControlManager:
    //! loads the files, changes the communication, reboots into the bootloader (SSP) or connects (legacy),
    //! starts the update when the bootloader is there and waits for FirmwareUpdateFinished.
    public static class CProgram
    {
        /// <summary>
        /// Limits the whole wait in waitForUpdate, measured by the wall clock from the moment the
        /// wait starts.
        /// </summary>
        private const int TIMEOUT_SECONDS = 120;

        private static CFLoad2ControlManager m_manager;
        /// <summary>
        /// A ManualResetEvent stays set once set, so after a failure every later wait returns at
        /// once.
        /// </summary>
        private static ManualResetEvent m_finishedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Makes sure startFirmwareUpdate is called only once when deviceChangedEvent fires several
        /// times.
        /// </summary>
        private static bool m_bUpdateStarted;
        private static bool m_bSuccess;
        private static string m_strError;

        public static int Main(string[] a_args)
        {
            if (a_args.Length < 2)
            {
                Console.WriteLine("Usage: FirmwareUpdate <connection> <firmware file> [<firmware file> ...]");
                return 2;
            }

            string[] strFileNames = new string[a_args.Length - 1];
            // For example, "conn a.bin b.bin" gives the file list "a.bin", "b.bin".
            Array.Copy(a_args, 1, strFileNames, 0, strFileNames.Length);

            using (m_manager = new CFLoad2ControlManager())
            {
                try
                {
                    m_manager.protocolChanged += (s, e) => Console.WriteLine("Device manager " + e.deviceManager.GetType().Name);
                    // Both handlers are attached before files are loaded and the connection
                    // changes, so events raised during these steps are not missed.
                    m_manager.FirmwareUpdateFinished += manager_FirmwareUpdateFinished;
                    m_manager.loadFirmwareFiles(strFileNames);
                    foreach (var firmwareFile in m_manager.loadedFirmwareFiles)
                    {
                        Console.WriteLine("Loaded " + firmwareFile.fileName + " " + firmwareFile.range);
                    }

                    IBaseDeviceManager deviceManager = m_manager.currentDeviceManager;
                    deviceManager.communicationErrorEvent += (s, e) => fail("Communication error");
                    deviceManager.deviceChangedEvent += deviceManager_deviceChangedEvent;
                    deviceManager.changeCommunication(a_args[0]);
                    Console.WriteLine("Connection " + a_args[0]);
                    // The protocol is read after changeCommunication, so the branch follows the
                    // connection just set.
                    if (CBootloaderProtocol.isSSP(m_manager.currentProtocol))
                    {
                        deviceManager.startDeviceRebooting();
                    }
                    else
                    {
                        deviceManager.startService();
                    }

                    waitForUpdate(deviceManager);
                }
                catch (Exception ex)
                {
                    // An exception anywhere in the setup or the wait becomes the reported error.
                    fail(ex.Message);
                }
            }

            // A finish reported as unsuccessful, with no recorded error, prints "failed" with no
            // reason.
            Console.WriteLine(m_strError == null && m_bSuccess ? "Firmware update successful" : "Firmware update failed" + (m_strError != null ? ": " + m_strError : ""));
            return (m_strError == null && m_bSuccess) ? 0 : 1;
        }

        //! Prints the progress until the update has finished or failed
        private static void waitForUpdate(IBaseDeviceManager a_deviceManager)
        {
            string strLastLine = null;
            DateTime endTime = DateTime.Now.AddSeconds(TIMEOUT_SECONDS);
            // Checks every 100 ms, and leaves the loop as soon as finish or fail sets the event.
            while (!m_finishedEvent.WaitOne(100))
            {
                // A timeout goes through fail, which records "Timeout" only if no earlier error
                // exists.
                if (DateTime.Now > endTime)
                {
                    fail("Timeout");
                    return;
                }

                CDeviceFunctionStatusInfo status = a_deviceManager.getDeviceFunctionStatus();
                if (status == null)
                {
                    // A missing status is skipped, and the timeout still applies.
                    continue;
                }
                if (status.errorEnum != EDeviceFunctionErrorEnum.Success)
                {
                    fail(status.errorText);
                    return;
                }

                // {0,3} right-aligns the progress to three characters: progress 7 with name "X"
                // gives "  7% X".
                string strLine = string.Format("{0,3}% {1}", status.progress, status.name);
                if (!string.IsNullOrEmpty(status.subFunctionName) && status.subFunctionName != status.name)
                {
                    strLine += " / " + status.subFunctionName;
                }
                // A line is printed only when it differs from the last one, so repeated polls stay
                // quiet.
                if (strLine != strLastLine)
                {
                    Console.WriteLine(strLine);
                    strLastLine = strLine;
                }
            }
        }

        private static void deviceManager_deviceChangedEvent(object a_sender, EventArgs a_eventArgs)
        {
            IBaseDeviceManager deviceManager = m_manager.currentDeviceManager;
            // Reads the manager's current device manager again instead of keeping one. Events
            // before the bootloader connects, or after the update has started, are ignored.
            if (deviceManager == null || !deviceManager.isBootloaderConnected || m_bUpdateStarted)
            {
                return;
            }

            Console.WriteLine("Bootloader connected, starting the update");
            m_bUpdateStarted = true;
            try
            {
                deviceManager.startFirmwareUpdate();
            }
            catch (Exception ex)
            {
                fail(ex.Message);
            }
        }

        private static void manager_FirmwareUpdateFinished(object a_sender, CFirmwareUpdateFinishedEventArgs a_eventArgs)
        {
            // The outcome is stored before the event is set, so Main reads it after waking.
            m_bSuccess = a_eventArgs.wasFirmwareUpdateSuccessful;
            m_finishedEvent.Set();
        }

        private static void fail(string a_strError)
        {
            // Only the first error is kept, e.g. a later "Timeout" after a communication error is
            // dropped. The event is set every time.
            if (m_strError == null)
            {
                m_strError = a_strError;
            }
            m_finishedEvent.Set();
        }
    }
}

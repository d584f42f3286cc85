/*
 * Runs each job of the legacy bootloader device manager against a simulated device, reached
 * through CSeggerScm2 by port name. Covered: connection, baud rate raise, update, write, validate,
 * checksum, read, delete, blank check, application start, reboot, cancel and registry settings.
 * Every test begins with connect, which waits for the description and the raised rate. Single jobs
 * go through start, which retries on InvalidOperationException, and run, which polls
 * getDeviceFunctionStatus until the named function reports 100 percent. update waits for the
 * finished event instead. Firmware comes from Intel HEX files written to the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2SeggerLib;
using IXRIRIO.SeggerScm2;
using Microsoft.Win32;
using Xunit;

namespace IXRIRIO.Tests.FLoad2Segger
{
    /// <summary>
    /// The legacy bootloader jobs of 003 against the simulated device of LegacyScm2; every test uses
    /// its own serial port, so its own device.
    /// </summary>
    public class CSeggerDeviceManagerTests
    {
        /// <summary>
        /// Flash start of the simulated device: the description reports it as StartAddress, and
        /// flash index 0 maps to it.
        /// </summary>
        private const uint START = 0x2000;

        private class CMessageProvider : IMessageProvider
        {
            /// <summary>
            /// Returned for every warning, so warnings are declined until a test sets it; every
            /// warning text is kept.
            /// </summary>
            public bool bAnswer;
            public List<string> warnings = new List<string>();
            public bool showWarningMessage(string a_strWarningText) { warnings.Add(a_strWarningText); return bAnswer; }
            public void showErrorMessage(string a_strErrorText) { }
            public void showInformationMessage(string a_strInfoText) { }
        }

        private static void waitFor(Func<bool> a_condition, string a_strWhat)
        {
            // Polls every 10 ms for up to 20 s and fails the test with the reason when time runs
            // out.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!a_condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting for " + a_strWhat);
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// An Intel HEX file with 16-byte records and KEY=value lines.
        /// </summary>
        private static CFirmwareFileStorage writeFirmwareFile(string a_strPort, uint a_nAddress, byte[] a_data, params string[] a_metaData)
        {
            StringBuilder hex = new StringBuilder();
            foreach (string strLine in a_metaData)
            {
                hex.AppendLine(strLine);
            }
            // Type 00 records carry only the low 16 bits of each address, and no extended address
            // record is written, so the data must lie below 0x10000.
            for (int nOffset = 0; nOffset < a_data.Length; nOffset += 16)
            {
                int nCount = Math.Min(16, a_data.Length - nOffset);
                uint nAddress = a_nAddress + (uint)nOffset;
                List<byte> record = new List<byte> { (byte)nCount, (byte)(nAddress >> 8), (byte)nAddress, 0 };
                record.AddRange(a_data.Skip(nOffset).Take(nCount));
                // The checksum is the two's complement of the byte sum.
                record.Add((byte)(-record.Sum(a_n => a_n)));
                hex.AppendLine(":" + string.Concat(record.Select(a_n => a_n.ToString("X2"))));
            }
            hex.AppendLine(":00000001FF");
            // The file name contains the port, so tests on different ports never share a file.
            string strFile = Path.Combine(Path.GetTempPath(), "segger003_" + a_strPort + ".hex");
            File.WriteAllText(strFile, hex.ToString());
            return CFirmwareFileStorage.loadFromFirmwareFiles(new string[] { strFile });
        }

        private static byte[] firmwareData(int a_nLength)
        {
            // Values run 3, 10, 17 and so on, wrapping modulo 256, so a shifted or missing byte
            // changes the compared data.
            return Enumerable.Range(0, a_nLength).Select(a_n => (byte)(a_n * 7 + 3)).ToArray();
        }

        private static CFirmwareFileStorage firmwareFile(string a_strPort)
        {
            // 1000 bytes start at START + 0x100, so the flash before and after stays erased.
            // FW_VER 105 and FW_SUB_VER 3 end up as "105.3" on the device and "1.05.3" in the
            // manager.
            return writeFirmwareFile(a_strPort, START + 0x100, firmwareData(1000), "PROT_TYPE=Segger", "APP_DESC=LEGACY_BL", "FW_VER=105", "FW_SUB_VER=3");
        }

        /// <summary>
        /// Connects at 19200 Bd and waits until the description is read and the baud rate raised.
        /// </summary>
        private static CSeggerDeviceManager connect(string a_strPort, out CSimulatedLegacyBootloader a_device)
        {
            a_device = CSeggerScm2.getDevice(a_strPort);
            CSeggerDeviceManager manager = new CSeggerDeviceManager();
            // The manager connects at 19200 Bd and then raises the rate, to 115200 unless the
            // device limits it.
            manager.changeCommunication(a_strPort, new SortedList<string, string> { { "baudrate", "19200" } });
            waitFor(() => manager.isBootloaderConnected && manager.getCommunicationParameterValue("baudrate") == "115200", "the device");
            return manager;
        }

        /// <summary>
        /// Starts a single function, retrying while the previous one still leaves its thread.
        /// </summary>
        private static void start(Action a_start, string a_strFunction)
        {
            waitFor(() =>
            {
                try
                {
                    a_start();
                    return true;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }, "the start of " + a_strFunction);
        }

        /// <summary>
        /// Starts a single function and waits for its end.
        /// </summary>
        private static CDeviceFunctionStatusInfo run(CSeggerDeviceManager a_manager, Action a_start, string a_strFunction)
        {
            start(a_start, a_strFunction);
            CDeviceFunctionStatusInfo status = null;
            // The status must carry this function's name and progress 100, so an earlier finished
            // function or one still running is not taken; the lambda captures the status it read.
            waitFor(() => (status = a_manager.getDeviceFunctionStatus()) != null && status.name == a_strFunction && status.progress == 100, a_strFunction);
            return status;
        }

        private static bool update(CSeggerDeviceManager a_manager)
        {
            // Subscribed before the start so the event cannot be missed; after 30 s without it the
            // test fails.
            ManualResetEvent finished = new ManualResetEvent(false);
            a_manager.firmwareUpdateFinishedEvent += (a_sender, a_args) => finished.Set();
            start(a_manager.startFirmwareUpdate, "the update");
            Assert.True(finished.WaitOne(30000), "update finished");
            return a_manager.wasLastFirmwareUpdateSuccessful;
        }

        [Fact]
        public void connectReadsDescriptionAndRaisesBaudRate()
        {
            bool bDeviceChanged = false;
            CSimulatedLegacyBootloader device = CSeggerScm2.getDevice("COM21");
            // Caps the device below the 115200 reached in the other tests, so the manager settles
            // on 57600.
            device.maxBaudRate = 57600;
            using (CSeggerDeviceManager manager = new CSeggerDeviceManager())
            {
                manager.deviceChangedEvent += (a_sender, a_args) => bDeviceChanged = true;
                manager.changeCommunication("COM21", new SortedList<string, string> { { "baudrate", "19200" } });
                waitFor(() => manager.getCommunicationParameterValue("baudrate") == "57600" && manager.isBootloaderConnected, "the raised baud rate");

                Dictionary<string, string> description = manager.getDeviceMemoryCopy().deviceDescription;
                Assert.Equal("LEGACY_BL", description["BootloaderString"]);
                Assert.Equal("ARM7TDMI", description["CPUDescription"]);
                Assert.Equal("2", description["BootloaderVersion"]);
                Assert.Equal(START.ToString(), description["StartAddress"]);
                // The flash holds 0x6000 bytes, so the last address is START + 0x5FFF.
                Assert.Equal((START + 0x6000 - 1).ToString(), description["EndAddress"]);
                // Empty flash reports no firmware version.
                Assert.Null(manager.getDeviceMemoryCopy().firmwareVersion);
                Assert.Equal(57600, device.baudRate);
                Assert.Equal("COM21", manager.currentConnection);
                waitFor(() => bDeviceChanged, "deviceChangedEvent");
            }
        }

        [Fact]
        public void firmwareUpdateWritesFileAndVersion()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM22", out device))
            {
                manager.setFirmwareFiles(firmwareFile("COM22"));
                Assert.True(manager.isFirmwareLoaded);
                Assert.True(update(manager));

                // Flash index 0x100 is address START + 0x100, where the file begins; every other
                // byte is 0xFF.
                Assert.Equal(firmwareData(1000), device.flash.Skip(0x100).Take(1000).ToArray());
                Assert.True(device.flash.Take(0x100).Concat(device.flash.Skip(0x100 + 1000)).All(a_n => a_n == 0xFF));
                Assert.Equal("105.3", device.firmwareVersion);
                Assert.Equal("1.05.3", manager.getDeviceMemoryCopy().firmwareVersion);
                // After the update, the memory copy holds a nonzero checksum.
                Assert.NotEqual(0u, manager.getDeviceMemoryCopy().crc);
            }

            // After a restart the device reports the version it holds.
            device.powerOn();
            using (CSeggerDeviceManager manager = connect("COM22", out device))
            {
                Assert.Equal("1.05.3", manager.getDeviceMemoryCopy().firmwareVersion);
            }
        }

        [Fact]
        public void writeValidateChecksumAndReadBack()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM23", out device))
            {
                CHexDataBlock[] readData = null;
                manager.firmwareDataReadEvent += (a_sender, a_args) => readData = a_args.hexDataBlocks;
                manager.setFirmwareFiles(firmwareFile("COM23"));

                // The functions run one after another, each finishing before the next one starts.
                Assert.Equal(EDeviceFunctionErrorEnum.NoError, run(manager, manager.startFirmwareWriting, "CSeggerWriteFirmwareDataDeviceFunction").errorEnum);
                Assert.Equal(EDeviceFunctionErrorEnum.NoError, run(manager, manager.startFirmwareValidation, "CSeggerValidateFirmwareDeviceFunction").errorEnum);
                Assert.Equal(EDeviceFunctionErrorEnum.NoError, run(manager, manager.startChecksumCalculation, "CSeggerCalculateChecksumDeviceFunction").errorEnum);
                // The checksum reaches the memory copy after the function ends, hence the extra
                // wait.
                waitFor(() => manager.getDeviceMemoryCopy().crc != 0, "the checksum");

                Assert.Equal(EDeviceFunctionErrorEnum.NoError, run(manager, manager.startFirmwareReading, "CSeggerReadFirmwareDataDeviceFunction").errorEnum);
                waitFor(() => readData != null, "firmwareDataReadEvent");
                Assert.Equal(START, readData[0].startAddress);
                // The read returns one block from START covering the whole flash, erased bytes
                // included.
                Assert.Equal(device.flash, readData[0].data);
                Assert.Equal(firmwareData(1000), readData[0].data.Skip(0x100).Take(1000).ToArray());
            }
        }

        [Fact]
        public void deleteAndBlankCheck()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM24", out device))
            {
                manager.setFirmwareFiles(firmwareFile("COM24"));
                Assert.True(update(manager));
                // Written flash fails the blank check with FirmwareAreaNotEmpty; after the delete,
                // the same check passes.
                Assert.Equal(EDeviceFunctionErrorEnum.FirmwareAreaNotEmpty, run(manager, manager.startBlanknessChecking, "CSeggerCheckBlanknessDeviceFunction").errorEnum);

                Assert.Equal(EDeviceFunctionErrorEnum.NoError, run(manager, manager.startFirmwareDeleting, "CSeggerClearFirmwareAreaDeviceFunction").errorEnum);
                Assert.True(device.flash.All(a_n => a_n == 0xFF));
                Assert.Null(device.firmwareVersion);
                // Version and checksum are cleared in the memory copy only after the delete, hence
                // the wait.
                waitFor(() => manager.getDeviceMemoryCopy().firmwareVersion == null && manager.getDeviceMemoryCopy().crc == 0, "the cleared version");
                Assert.Equal(EDeviceFunctionErrorEnum.NoError, run(manager, manager.startBlanknessChecking, "CSeggerCheckBlanknessDeviceFunction").errorEnum);
            }
        }

        [Fact]
        public void startApplicationLeavesBootloader()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM25", out device))
            {
                manager.setFirmwareFiles(firmwareFile("COM25"));
                Assert.True(update(manager));
                // A second description while connected keeps the rate to restore on loss.
                device.bootloaderVersion++;
                // The manager must show the raised version before the application is started.
                waitFor(() => manager.getDeviceMemoryCopy().deviceDescription["BootloaderVersion"] == device.bootloaderVersion.ToString(), "the changed description");
                Assert.Equal(EDeviceFunctionErrorEnum.NoError, run(manager, manager.startApplication, "CSeggerStartApplicationDeviceFunction").errorEnum);
                Assert.True(device.isApplicationRunning);
                waitFor(() => !manager.isBootloaderConnected, "the device lost");
                // Once the device leaves the bootloader, the connection is lost and the rate falls
                // back to the initial 19200.
                waitFor(() => manager.getCommunicationParameterValue("baudrate") == "19200", "the initial baud rate");
            }
        }

        [Fact]
        public void rebootAsksUserToRestartDevice()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM26", out device))
            {
                CDeviceFunctionStatusInfo status = run(manager, manager.startDeviceRebooting, "CSeggerFakeDeviceRebootingDeviceFunction");
                // The function ends as UserAbort; the power cycle below then restarts the device,
                // and the manager reconnects and raises the rate again.
                Assert.Equal(EDeviceFunctionErrorEnum.UserAbort, status.errorEnum);

                device.powerOff();
                waitFor(() => !manager.isBootloaderConnected, "the device lost");
                device.powerOn();
                waitFor(() => manager.isBootloaderConnected && manager.getCommunicationParameterValue("baudrate") == "115200", "the restarted device");
            }
        }

        [Fact]
        public void progressAndCancel()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM27", out device))
            {
                // 2 ms per command slows the read enough to catch it between 0 and 100 percent.
                device.commandDurationMs = 2;
                manager.startFirmwareReading();
                waitFor(() => manager.getDeviceFunctionStatus().progress > 0, "progress");
                Assert.True(manager.getDeviceFunctionStatus().progress < 100);
                // After the abort, the function still ends at 100 percent, with Cancelled as its
                // error.
                manager.abortCurrentDeviceFunction();
                waitFor(() => manager.getDeviceFunctionStatus().progress == 100, "the end of the read");
                Assert.Equal(EDeviceFunctionErrorEnum.Cancelled, manager.getDeviceFunctionStatus().errorEnum);
            }
        }

        [Fact]
        public void settingsRoundTripThroughRegistry()
        {
            CSimulatedLegacyBootloader device;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\IXRIRIO.Tests\FLoad2Segger"))
            {
                CFirmwareFileStorage storage = firmwareFile("COM28");
                using (CSeggerDeviceManager manager = connect("COM28", out device))
                {
                    // The key is written in mixed case here and read back in lower case below, so
                    // the lookup ignores case.
                    manager.setAdditionalValue("MaxBaudRate", "57600");
                    manager.setFirmwareFiles(storage);
                    manager.saveSettingsToRegistry(key, true);
                }
                // The device is powered on again so that the restored manager can connect.
                device.powerOn();

                using (CSeggerDeviceManager manager = new CSeggerDeviceManager())
                {
                    // loadSettingsFromRegistry returns the stored firmware file names.
                    Assert.Equal(new string[] { storage.firmwareFiles[0].fileName }, manager.loadSettingsFromRegistry(key));
                    Assert.Equal("57600", manager.getAdditionalValue("maxbaudrate"));
                    manager.startService();
                    // startService connects on the stored port, and the stored maximum keeps the
                    // rate at 57600.
                    waitFor(() => manager.isBootloaderConnected && manager.getCommunicationParameterValue("baudrate") == "57600", "the stored connection");
                    Assert.Equal("COM28", manager.currentConnection);
                }
            }
            // Removes the test key along with all values written under it.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\IXRIRIO.Tests\FLoad2Segger");
        }

        [Fact]
        public void updateFailsWhenDeviceIsLost()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM29", out device))
            {
                manager.setFirmwareFiles(firmwareFile("COM29"));
                // Power fails after the compatibility check, clear, blank check and two written chunks.
                device.commandsUntilPowerLoss = 5;
                Assert.False(update(manager));
                Assert.Equal(EDeviceFunctionErrorEnum.CommunicationError, manager.getDeviceFunctionStatus().errorEnum);
                waitFor(() => !manager.isBootloaderConnected, "the device lost");
            }
        }

        [Fact]
        public void validationFailsOnCorruptedFlash()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM30", out device))
            {
                manager.setFirmwareFiles(firmwareFile("COM30"));
                Assert.True(update(manager));
                // Flips one bit at flash offset 0x180, inside the written data from 0x100 to
                // 0x4E7.
                device.flash[0x180] ^= 0x10;
                // A content mismatch is reported as CommunicationError.
                Assert.Equal(EDeviceFunctionErrorEnum.CommunicationError, run(manager, manager.startFirmwareValidation, "CSeggerValidateFirmwareDeviceFunction").errorEnum);
            }
        }

        [Fact]
        public void fileOutsideDeviceRangeIsNotWritten()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM31", out device))
            {
                // 64 bytes from START - 0x10 begin below the device range, so the update stops
                // with DeviceRangeViolation before anything is written.
                manager.setFirmwareFiles(writeFirmwareFile("COM31", START - 0x10, firmwareData(64), "FW_VER=105"));
                Assert.False(update(manager));
                Assert.Equal(EDeviceFunctionErrorEnum.DeviceRangeViolation, manager.getDeviceFunctionStatus().errorEnum);
                Assert.True(device.flash.All(a_n => a_n == 0xFF));
            }
        }

        [Fact]
        public void updateChecksBootloaderAndCompatibility()
        {
            CSimulatedLegacyBootloader device;
            using (CSeggerDeviceManager manager = connect("COM32", out device))
            {
                CMessageProvider messageProvider = new CMessageProvider();
                manager.messageProvider = messageProvider;
                // APP_DESC OTHER_BL differs from the device's bootloader string LEGACY_BL, which
                // raises the warning.
                manager.setFirmwareFiles(writeFirmwareFile("COM32", START, firmwareData(32), "APP_DESC=OTHER_BL", "FW_VER=99"));

                // Declined: nothing is started.
                manager.startFirmwareUpdate();
                // Exactly one warning, and it names the file's bootloader.
                Assert.Single(messageProvider.warnings);
                Assert.Contains("OTHER_BL", messageProvider.warnings[0]);
                // getDeviceFunctionStatus stays null because no function has run on this manager.
                Assert.Null(manager.getDeviceFunctionStatus());

                // Accepted: the device refuses version 0.99 by its compatibility code.
                messageProvider.bAnswer = true;
                Assert.False(update(manager));
                Assert.Equal(EDeviceFunctionErrorEnum.IncompatibleFirmware, manager.getDeviceFunctionStatus().errorEnum);
                Assert.True(device.flash.All(a_n => a_n == 0xFF));

                // Without a message provider nothing can be asked: the update goes on to the device.
                manager.messageProvider = null;
                Assert.False(update(manager));
            }
        }
    }
}

/*
 * Tests the control manager, which picks a device manager from the protocol of the loaded firmware
 * files. The tests run updates on simulated SSP and legacy devices and check that settings are
 * kept in the registry. Each test creates and disposes its own managers. The update helper loads
 * the file, chooses the connection, starts the service, waits for the bootloader, starts the
 * update and waits for the finished event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2Logic;
using IXRIRIO.FLoad2SeggerLib;
using IXRIRIO.FLoad2SspLib;
using IXRIRIO.SSPSCM2;
using IXRIRIO.Tests.FLoad2Ssp;
using Xunit;

namespace IXRIRIO.Tests.FLoad2Logic
{
    public class CFLoad2ControlManagerTests
    {
        /// <summary>
        /// Static fields write both files once for the test class; the two differ only in SSP
        /// variant and data seed.
        /// </summary>
        private static readonly string SSP_FILE = CSspTestHelper.writeHexFile("logic-ssp.hex", 0x4000, CSspTestHelper.createData(512, 11), "PROT_TYPE=SSP_5_2");
        private static readonly string SSP51_FILE = CSspTestHelper.writeHexFile("logic-ssp51.hex", 0x4000, CSspTestHelper.createData(512, 12), "PROT_TYPE=SSP_5_1");

        //! Runs the update as the wizard does and returns the finished event's result (null: no event)
        private static bool? update(CFLoad2ControlManager a_manager, string a_strFile, string a_strConnection)
        {
            bool? bResult = null;
            // Subscribed before loading so no finished event is missed; bResult stays null if none
            // arrives within 60 s.
            a_manager.FirmwareUpdateFinished += (s, e) => bResult = e.wasFirmwareUpdateSuccessful;
            a_manager.loadFirmwareFiles(new[] { a_strFile });
            IBaseDeviceManager deviceManager = a_manager.currentDeviceManager;
            deviceManager.changeCommunication(a_strConnection);
            deviceManager.startService();
            // Each wait gives up after 10 s and fails the test with its message.
            Assert.True(CSspTestHelper.waitFor(() => deviceManager.isBootloaderConnected, 10000), "no bootloader");
            // the legacy manager refuses the start while its connection handler still runs
            Assert.True(CSspTestHelper.waitFor(() =>
            {
                try
                {
                    deviceManager.startFirmwareUpdate();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }, 10000), "update not started");
            // The result of this wait is ignored; a missing event shows up as a null return.
            CSspTestHelper.waitFor(() => bResult != null, 60000);
            return bResult;
        }

        [Fact]
        public void picksAndSwitchesTheManagerByTheFilesProtocol()
        {
            List<string> events = new List<string>();
            using (CFLoad2ControlManager manager = new CFLoad2ControlManager())
            {
                // The events record their order: changing comes before changed.
                manager.protocolChanging += (s, e) => events.Add("changing");
                manager.protocolChanged += (s, e) => events.Add("changed " + e.deviceManager.GetType().Name);

                manager.loadFirmwareFiles(new[] { SSP_FILE });
                IBaseDeviceManager sspManager = manager.currentDeviceManager;
                Assert.IsType<CSspBootloaderManager>(sspManager);

                // another SSP variant keeps the manager
                manager.loadFirmwareFiles(new[] { SSP51_FILE });
                // The same instance is kept, yet the new file replaces the loaded one.
                Assert.Same(sspManager, manager.currentDeviceManager);
                Assert.Equal(SSP51_FILE, manager.loadedFirmwareFiles[0].fileName);

                string strLegacyFile = CSspTestHelper.writeHexFile("logic-legacy.hex", 0x2000, CSspTestHelper.createData(256, 13), "PROT_TYPE=SEGGER_J_LINK");
                manager.loadFirmwareFiles(new[] { strLegacyFile });
                Assert.IsType<CSeggerDeviceManager>(manager.currentDeviceManager);
                Assert.Equal(CBootloaderProtocol.Variants.Segger, manager.currentProtocol);
            }
            // Only two switches: loading the SSP 5.1 file raised no events.
            Assert.Equal(new[] { "changing", "changed CSspBootloaderManager", "changing", "changed CSeggerDeviceManager" }, events);
        }

        [Fact]
        public void passesOnTheFinishedEventWithSuccessOrFailure()
        {
            // The simulated device is found through the name that is later passed as the
            // connection.
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-LOGIC", false);
            using (CFLoad2ControlManager manager = new CFLoad2ControlManager())
            {
                Assert.True(update(manager, SSP_FILE, "SSP-LOGIC"));
                Assert.True(manager.wasLastFirmwareUpdateSuccessful);
            }
            // Read after the manager is disposed; this checks the state of the first description
            // of the first target.
            Assert.Equal(1, device.targets[0].descriptions[0].state);

            // the legacy device's flash ends at 0x7FFF
            string strLegacyFile = CSspTestHelper.writeHexFile("logic-legacy-big.hex", 0x7F00, CSspTestHelper.createData(512, 14), "PROT_TYPE=SEGGER_J_LINK");
            using (CFLoad2ControlManager manager = new CFLoad2ControlManager())
            {
                // 512 bytes from 0x7F00 run to 0x80FF, past the flash end, so the update fails and
                // the finished event reports false.
                Assert.False(update(manager, strLegacyFile, "COM7"));
                Assert.False(manager.wasLastFirmwareUpdateSuccessful);
            }
        }

        [Fact]
        public void savesSettingsOnDisposeAndRestoresThem()
        {
            CSimulatedSspDevice.create("SSP-LOGIC-REG", false);
            const string REGISTRY_KEY = @"Software\ssp005tests\logic";
            // Deleting the key first keeps values from earlier runs out of the test.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(REGISTRY_KEY, false);
            using (CFLoad2ControlManager manager = new CFLoad2ControlManager { mainRegistryKeyName = REGISTRY_KEY })
            {
                manager.loadFirmwareFiles(new[] { SSP_FILE });
                manager.currentDeviceManager.changeCommunication("SSP-LOGIC-REG");
                // Disposing at the end of the block saves the file and the connection under the
                // key.
                manager.startService();
            }
            using (CFLoad2ControlManager manager = new CFLoad2ControlManager { mainRegistryKeyName = REGISTRY_KEY })
            {
                // After the SSP protocol is set, the manager holds the stored file list and the
                // stored SSP connection.
                manager.setProtocol(CBootloaderProtocol.Variants.SSP_USB);
                Assert.Equal(SSP_FILE, manager.loadedFirmwareFiles[0].fileName);
                Assert.Equal("SSP-LOGIC-REG", ((CSspBootloaderManager)manager.currentDeviceManager).currentConnection);
            }
        }
    }
}

/*
 * Tests that drive a CSspBootloaderManager against simulated SSP devices, which are registered
 * under a port name, and check identification, rebooting, firmware update, address routing, range
 * and checksum failures, reading, erasing, starting the application and registry settings. Most
 * tests create a simulated device, may seed flash and a firmware description with flashFirmware,
 * and connect through connect. They then start one manager operation and wait for its end through
 * an event, through polling with CSspTestHelper.waitFor, or through waitForError. After that they
 * compare the simulated target's flash bytes and description fields with what the operation should
 * have left.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2SspLib;
using IXRIRIO.FLoad2SspLib.BootloaderCommands;
using IXRIRIO.SSPSCM2;
using Microsoft.Win32;
using Xunit;

namespace IXRIRIO.Tests.FLoad2Ssp
{
    public class CSspBootloaderManagerTests
    {
        /// <summary>
        /// The port must be set before startService. The helper then polls for up to 5000 ms until
        /// a bootloader answers, and fails the test if none does. The caller owns the returned
        /// manager and disposes it through using.
        /// </summary>
        private static CSspBootloaderManager connect(string a_strPort)
        {
            CSspBootloaderManager manager = new CSspBootloaderManager();
            manager.changeCommunication(a_strPort);
            manager.startService();
            Assert.True(CSspTestHelper.waitFor(() => manager.isBootloaderConnected, 5000), "bootloader not found");
            return manager;
        }

        //! Puts a valid firmware into the main target as a finished update leaves it
        private static void flashFirmware(CSimulatedSspDevice a_device, uint a_nAddress, byte[] a_data)
        {
            // The main target is targets[0], and its firmware goes in description slot 0 with one
            // area.
            flashFirmware(a_device.targets[0], 0, 1, a_nAddress, a_data);
        }

        /// <summary>
        /// The data is written at the address, and the description slot is filled to match it: area
        /// count, start, length, state 1, and a CRC over that same flash range taken from the
        /// target itself. The CRC is stored through BitConverter, so it is in machine byte order.
        /// Elsewhere the tests read state 0xFF as erased and state 0 as a failed checksum.
        /// </summary>
        private static void flashFirmware(CSimulatedSspTarget a_target, int a_nSlot, byte a_nAreasCount, uint a_nAddress, byte[] a_data)
        {
            CSimulatedSspTarget target = a_target;
            target.programFlash(a_nAddress, a_data);
            CSimulatedFirmwareDescription description = target.descriptions[a_nSlot];
            description.areasCount = a_nAreasCount;
            description.startAddress = a_nAddress;
            description.length = (uint)a_data.Length;
            description.state = 1;
            description.crc = BitConverter.GetBytes(target.calculateCrc(a_nAddress, (uint)a_data.Length));
        }

        private static CSspBootloaderInfo[] getBootloaderInfos(CSspBootloaderManager a_manager)
        {
            // getBootloaderData takes an array of tags and returns values keyed by tag. The value
            // for the info tag is cast to one CSspBootloaderInfo per bootloader, and the tests
            // expect the main bootloader first.
            return (CSspBootloaderInfo[])a_manager.getBootloaderData(new[] { CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG })[CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG];
        }

        /// <summary>
        /// The helper polls the manager's status for up to 10000 ms until progress reaches 100,
        /// then returns the error text at that point. It returns null when the operation ends
        /// without error text, and also when progress never reaches 100.
        /// </summary>
        private static string waitForError(CSspBootloaderManager a_manager)
        {
            string strError = null;
            CSspTestHelper.waitFor(() =>
            {
                CDeviceFunctionStatusInfo status = a_manager.getDeviceFunctionStatus();
                // On a poll where the status is not finished, strError goes back to null, so only
                // a finished status can leave text behind.
                strError = (status != null && status.progress == 100) ? status.errorText : null;
                return status != null && status.progress == 100;
            }, 10000);
            return strError;
        }

        [Fact]
        public void identifiesMainAndSecondBootloader()
        {
            // Passing true gives the device a second target, used here as targets[1].
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-ID", true);
            // Both aux slots claim two areas, so reading the aux bootloader yields a list of two
            // descriptions.
            flashFirmware(device.targets[1], 0, 2, 0x100000, CSspTestHelper.createData(100, 20));
            flashFirmware(device.targets[1], 1, 2, 0x101000, CSspTestHelper.createData(100, 21));
            using (CSspBootloaderManager manager = connect("SSP-ID"))
            {
                CSspBootloaderInfo[] infos = getBootloaderInfos(manager);
                Assert.Equal(new[] { "SSP-MAIN", "SSP-AUX" }, Array.ConvertAll(infos, i => i.bootloaderId));
                Assert.Equal(0x100000u, infos[1].startAddress);
                Assert.Equal("5.20", infos[0].bootloaderVersionString);
                // Nothing was flashed on the main target, so its repository is empty.
                Assert.Equal(0, infos[0].firmwareDescriptionsRepository.count);
                Assert.Equal(new uint[] { 0x100000, 0x101000 }, Array.ConvertAll(new List<CSspFirmwareDescription>(infos[1].firmwareDescriptionsRepository).ToArray(), d => d.startAddress));
                // A count past the last description the device holds: the failed read ends the list.
                device.targets[1].descriptions[0].areasCount = 5;
                CSspEntireFirmwareDescriptionsReadingCommand command = new CSspEntireFirmwareDescriptionsReadingCommand(manager, 5);
                command.process();
                // A request for five descriptions returns the four that were read and marks the
                // list as not valid.
                Assert.Equal(4, command.firmwareDescriptionsRepository.count);
                Assert.False(command.firmwareDescriptionsRepository.isValid);
            }
        }

        [Fact]
        public void rebootBringsTheApplicationIntoTheBootloader()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-RB", false);
            // The device starts in its application, so the test does not use connect, which
            // expects a bootloader within 5000 ms. startDeviceRebooting has to bring the device
            // into the bootloader first, and the wait here is 10000 ms.
            device.startApplication();
            using (CSspBootloaderManager manager = new CSspBootloaderManager())
            {
                manager.changeCommunication("SSP-RB");
                manager.startDeviceRebooting();
                Assert.True(CSspTestHelper.waitFor(() => manager.isBootloaderConnected, 10000));
                Assert.True(device.isInBootloader);
            }
        }

        [Fact]
        public void firmwareUpdateWritesFlashAndDescription()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-UPD", false);
            // Old firmware of 600 bytes sits at 0x4000. The new image of 1000 bytes starts at
            // 0x4010 and replaces it, and FW_VER=105 from the file header should end up as
            // description.version.
            flashFirmware(device, 0x4000, CSspTestHelper.createData(600, 9));
            byte[] data = CSspTestHelper.createData(1000, 1);
            string strFile = CSspTestHelper.writeHexFile("upd.hex", 0x4010, data, "PROT_TYPE=SSP_5_2", "FW_VER=105");
            using (CSspBootloaderManager manager = connect("SSP-UPD"))
            {
                ManualResetEvent finished = new ManualResetEvent(false);
                // The handler may run on another thread, so a ManualResetEvent hands the finish
                // over to the test thread.
                manager.firmwareUpdateFinishedEvent += (s, e) => finished.Set();
                // Without loaded files the start returns and queues nothing.
                manager.startFirmwareUpdate();
                manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }));
                manager.startFirmwareUpdate();
                Assert.True(finished.WaitOne(20000), "update not finished: " + manager.getDeviceFunctionStatus().errorText);
                Assert.True(manager.wasLastFirmwareUpdateSuccessful);
            }
            CSimulatedSspTarget target = device.targets[0];
            Assert.Equal(data, target.readFlash(0x4010, data.Length));
            // The image ends at 0x4010 + 1000 = 0x43F8, and the two bytes from there must still
            // read 0xFF.
            Assert.Equal(new byte[] { 0xFF, 0xFF }, target.readFlash(0x4010 + 1000, 2));
            CSimulatedFirmwareDescription description = target.descriptions[0];
            Assert.Equal(1, description.state);
            Assert.Equal(0x4010u, description.startAddress);
            Assert.Equal(1000u, description.length);
            Assert.Equal(105, description.version);
            Assert.Equal(target.calculateCrc(0x4010, 1000), description.crcValue);
        }

        [Fact]
        public void filesAreWrittenToTheBootloaderWhoseRangeHoldsThem()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-UPD2", true);
            byte[] mainData = CSspTestHelper.createData(300, 22);
            byte[] auxData = CSspTestHelper.createData(200, 23);
            string strMainFile = CSspTestHelper.writeHexFile("upd2-main.hex", 0x4000, mainData, "PROT_TYPE=SSP_5_1");
            string strAuxFile = CSspTestHelper.writeHexFile("upd2-aux.hex", 0x100100, auxData, "PROT_TYPE=SSP_5_1");
            using (CSspBootloaderManager manager = connect("SSP-UPD2"))
            {
                // The aux file is listed first, yet each file must land on the target whose range
                // holds its address: 0x4000 goes to the main target and 0x100100 to the aux
                // target.
                manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strAuxFile, strMainFile }));
                manager.startFirmwareUpdate();
                // A null here means the update finished without error text.
                Assert.Null(waitForError(manager));
                Assert.True(CSspTestHelper.waitFor(() => manager.wasLastFirmwareUpdateSuccessful, 5000));
                // A fresh read of the bootloader info shows the new main description.
                Assert.Equal(0x4000u, getBootloaderInfos(manager)[0].firmwareDescriptionsRepository[0].startAddress);
            }
            Assert.Equal(mainData, device.targets[0].readFlash(0x4000, 300));
            Assert.Equal(auxData, device.targets[1].readFlash(0x100100, 200));
            Assert.Equal(1, device.targets[0].descriptions[0].state);
            Assert.Equal(0x100100u, device.targets[1].descriptions[0].startAddress);
            Assert.Equal(1, device.targets[1].descriptions[0].state);
        }

        [Fact]
        public void fileOutsideEveryBootloaderRangeFailsWithoutWriting()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-RANGE", false);
            // The image is 512 bytes starting at 0x3FF00, so it covers 0x3FF00 to 0x400FF.
            string strFile = CSspTestHelper.writeHexFile("range.hex", 0x3FF00, CSspTestHelper.createData(512, 2), "PROT_TYPE=SSP_5_1");
            using (CSspBootloaderManager manager = connect("SSP-RANGE"))
            {
                manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }));
                manager.startFirmwareUpdate();
                string strError = waitForError(manager);
                // The error text has to name the file that was rejected.
                Assert.Contains("range.hex", strError);
                Assert.False(manager.wasLastFirmwareUpdateSuccessful);
            }
            Assert.Equal(0xFF, device.targets[0].descriptions[0].state);
            // targets[0].flash is indexed from 0x4000, so index 0x3FF00 - 0x4000 is the file's
            // first address. It stays 0xFF, which shows nothing was written.
            Assert.Equal(0xFF, device.targets[0].flash[0x3FF00 - 0x4000]);
        }

        [Fact]
        public void checksumMismatchAfterWritingFails()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-CRC", false);
            flashFirmware(device, 0x5000, CSspTestHelper.createData(300, 3));
            // One bit is flipped at address 0x5007, which is array index 0x5000 - 0x4000 + 7. The
            // stored CRC then no longer matches the flash.
            device.targets[0].flash[0x5000 - 0x4000 + 7] ^= 0x01;
            using (CSspBootloaderManager manager = connect("SSP-CRC"))
            {
                CSspChecksumCheckingCommand command = new CSspChecksumCheckingCommand(manager, 1, 1, 1);
                command.process();
                Assert.True(command.isFailed);
                Assert.Equal("The checksum of the written firmware is wrong.", command.errorText);
            }
            // A failed checksum check leaves the description in state 0, not state 1.
            Assert.Equal(0, device.targets[0].descriptions[0].state);
        }

        [Fact]
        public void readsTheWholeFirmware()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-READ", false);
            byte[] data = CSspTestHelper.createData(700, 4);
            flashFirmware(device, 0x4100, data);
            using (CSspBootloaderManager manager = connect("SSP-READ"))
            {
                CHexDataBlock[] blocks = null;
                // The handler captures the blocks, and the test polls until they appear. One block
                // must cover exactly the 700 flashed bytes.
                manager.firmwareDataReadEvent += (s, e) => blocks = e.hexDataBlocks;
                manager.startFirmwareDataReading();
                Assert.True(CSspTestHelper.waitFor(() => blocks != null, 10000));
                Assert.Single(blocks);
                Assert.Equal(0x4100u, blocks[0].startAddress);
                Assert.Equal(data, blocks[0].data);
            }
        }

        [Fact]
        public void eraseClearsFlashAndDescriptions()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-ERASE", false);
            flashFirmware(device, 0x4000, CSspTestHelper.createData(256, 5));
            using (CSspBootloaderManager manager = connect("SSP-ERASE"))
            {
                manager.startFirmwareAreaClearing();
                // The return value is ignored here; the call only waits for the erase to finish.
                waitForError(manager);
                Assert.Equal(0xFF, device.targets[0].descriptions[0].state);
                Assert.All(device.targets[0].flash, b => Assert.Equal(0xFF, b));
                manager.startFirmwareDataReading();
                // With every description erased, a read request ends with this error text.
                Assert.Equal("The device holds no firmware.", waitForError(manager));
            }
        }

        [Fact]
        public void startsTheApplication()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-APP", false);
            flashFirmware(device, 0x4000, CSspTestHelper.createData(256, 6));
            using (CSspBootloaderManager manager = connect("SSP-APP"))
            {
                manager.startApplication();
                // Once the application starts, the manager reports that the bootloader is gone.
                Assert.True(CSspTestHelper.waitFor(() => !manager.isBootloaderConnected, 5000));
                Assert.True(device.isApplicationRunning);
            }
        }

        [Fact]
        public void settingsAreSavedToAndLoadedFromTheRegistry()
        {
            // The device only has to exist under the port name, so the returned object is not
            // kept.
            CSimulatedSspDevice.create("SSP-REG", false);
            string strFile = CSspTestHelper.writeHexFile("reg.hex", 0x4000, CSspTestHelper.createData(64, 7), "PROT_TYPE=SSP_5_2");
            // With false, a missing key raises no error, so each run starts from an empty key.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\ssp005tests\manager", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\ssp005tests\manager"))
            {
                using (CSspBootloaderManager manager = connect("SSP-REG"))
                {
                    manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }));
                    manager.saveSettingsToRegistry(key, true);
                }
                using (CSspBootloaderManager manager = new CSspBootloaderManager())
                {
                    // A new manager restores the saved file list from the key.
                    Assert.Equal(new[] { strFile }, manager.loadSettingsFromRegistry(key));
                    manager.startService();
                    // The saved port name comes back as the current connection once the service
                    // runs.
                    Assert.Equal("SSP-REG", manager.currentConnection);
                }
            }
        }
    }
}

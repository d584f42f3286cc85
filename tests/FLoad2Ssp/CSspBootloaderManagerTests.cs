using System;
using System.Threading;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2SspLib;
using IXRIRIO.SSPSCM2;
using Xunit;

namespace IXRIRIO.Tests.FLoad2Ssp
{
    public class CSspBootloaderManagerTests
    {
        private static CSspBootloaderManager connect(string a_strPort)
        {
            CSspBootloaderManager manager = new CSspBootloaderManager();
            manager.changeCommunication(a_strPort);
            manager.startService();
            Assert.True(CSspTestHelper.waitFor(() => manager.isBootloaderConnected, 5000), "bootloader not found");
            return manager;
        }

        [Fact]
        public void firmwareUpdateWritesFlashAndDescription()
        {
            CSimulatedSspDevice device = CSimulatedSspDevice.create("SSP-UPD", false);
            byte[] data = CSspTestHelper.createData(1000, 1);
            string strFile = CSspTestHelper.writeHexFile("upd.hex", 0x4010, data, "PROT_TYPE=SSP_5_2", "FW_VER=105");
            using (CSspBootloaderManager manager = connect("SSP-UPD"))
            {
                ManualResetEvent finished = new ManualResetEvent(false);
                manager.firmwareUpdateFinishedEvent += (s, e) => finished.Set();
                manager.setFirmwareFiles(CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }));
                manager.startFirmwareUpdate();
                Assert.True(finished.WaitOne(20000), "update not finished: " + manager.getDeviceFunctionStatus().errorText);
                Assert.True(manager.wasLastFirmwareUpdateSuccessful);
            }
            CSimulatedSspTarget target = device.targets[0];
            Assert.Equal(data, target.readFlash(0x4010, data.Length));
            CSimulatedFirmwareDescription description = target.descriptions[0];
            Assert.Equal(1, description.state);
            Assert.Equal(0x4010u, description.startAddress);
            Assert.Equal(1000u, description.length);
            Assert.Equal(105, description.version);
            Assert.Equal(target.calculateCrc(0x4010, 1000), description.crcValue);
        }
    }
}

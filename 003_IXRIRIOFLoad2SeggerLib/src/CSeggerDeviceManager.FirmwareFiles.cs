using System.Collections.Generic;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;
using IXRIRIO.FLoad2SeggerLib.DeviceFunctions;

namespace IXRIRIO.FLoad2SeggerLib
{
    public partial class CSeggerDeviceManager
    {
        /// <summary>
        /// Takes the first file of the storage (the legacy bootloader takes one file); null clears it.
        /// A file load that finds no valid communication sets the connection up with the stored
        /// settings, so that startService does not apply them again.
        /// </summary>
        public override void setFirmwareFiles(CFirmwareFileStorage a_firmwareFileStorage)
        {
            CTracer.traceMethodBegin("CSeggerDeviceManager.setFirmwareFiles");
            try
            {
                // The file metadata carries no baud rate, so the device is asked for the default maximum.
                m_nMaxBaudRateFromFile = 0;
                if (a_firmwareFileStorage == null || a_firmwareFileStorage.firmwareFiles.Length == 0)
                {
                    m_firmwareFile = null;
                    return;
                }

                m_firmwareFile = a_firmwareFileStorage.firmwareFiles[0];

                if (!isCommunicationValid)
                {
                    initCommunication(m_strInitialConnection, new SortedList<string, string> { { "baudrate", m_strInitialBaudRate } }, true);
                    m_bConnectionEstablishedByFileLoad = true;
                }
            }
            finally
            {
                CTracer.traceMethodEnd("CSeggerDeviceManager.setFirmwareFiles");
            }
        }

        /// <summary>
        /// Checks before an update that need the user's answer: a file made for another bootloader
        /// (APP_DESC differs from the device's BootloaderString) is only written when the user agrees.
        /// Without a message provider nothing can be asked, so the check does not stop the update.
        /// </summary>
        private bool executeUserFeedbackRequiringPreUpdateChecks()
        {
            CSeggerDeviceInstanceData deviceMemory = getDeviceMemoryCopy();
            IBaseMetaDataItem bootloaderStringItem;
            string strDeviceBootloaderString;
            if (deviceMemory == null
                || !deviceMemory.deviceDescription.TryGetValue(CSeggerReadDeviceDescriptionDeviceFunction.BOOTLOADER_STRING_TAG, out strDeviceBootloaderString)
                || !m_firmwareFile.metaDataDic.TryGetValue("APP_DESC", out bootloaderStringItem))
            {
                return true;
            }

            string strFileBootloaderString = ((CBootloaderStringsMetaDataItem)bootloaderStringItem).value;
            if (strFileBootloaderString == strDeviceBootloaderString)
            {
                return true;
            }

            CTracer.traceWarning("CSeggerDeviceManager.executeUserFeedbackRequiringPreUpdateChecks", "File for \"" + strFileBootloaderString + "\", device \"" + strDeviceBootloaderString + "\"");
            if (messageProvider == null)
            {
                return true;
            }
            return messageProvider.showWarningMessage(string.Format(CSeggerLibLanguageManager.getString("strBootloaderStringMismatch"), strFileBootloaderString, strDeviceBootloaderString));
        }
    }
}

/*
 * Writes every data block of a hex file to device memory. The file's address range must lie inside
 * the device's range; otherwise nothing is sent. Each block is split into pieces, and each piece
 * goes out as one write command carrying a four-byte address in host byte order plus the piece's
 * bytes, followed by a read of an acknowledge byte. Each piece gets up to three attempts. On a
 * final failure, the error state is set, the error is traced, and the remaining pieces are not
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerWriteFirmwareDataDeviceFunction : CBaseDeviceFunction
    {
        /// <summary>
        /// This is the piece size passed to split, and also the step by which the address advances
        /// after each acknowledged piece.
        /// </summary>
        const int MAX_BYTES_TO_WRITE = 240;

        CBaseHexFile m_firmwareFile;
        uint m_nDeviceEndAddress;
        uint m_nDeviceStartAddress;

        public CSeggerWriteFirmwareDataDeviceFunction(CBaseHexFile a_firmwareFile, uint a_nDeviceStartAddress,
                                                      uint a_nDeviceEndAddress)
        {
            m_firmwareFile = a_firmwareFile;
            m_nDeviceStartAddress = a_nDeviceStartAddress;
            m_nDeviceEndAddress = a_nDeviceEndAddress;
        }

        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerWriteFirmwareDataDeviceFunction"; }
        }

        protected override void runInternal()
        {
            statusInfo.progress = 0;
            statusInfo.subFunctionProgress = 0;

            // For example, a device range of 0x0000-0xFFFF accepts a file spanning 0x0100-0x1FFF.
            // A file starting at 0x0000 is refused when the device starts at 0x0100.
            if (m_nDeviceStartAddress > m_firmwareFile.range.startAddress || m_nDeviceEndAddress < m_firmwareFile.range.endAddress)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.DEVICE_FW_MEMORYSIZE_TOO_SMALL;
                return;
            }

            if (isCancelled)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.COMMAND_CANCELED;
                return;
            }

            byte nProgress = 0;

            // The step count is the total data bytes divided by 240, rounded down, so 1000 bytes
            // give 4 steps.
            CProgressCalculator progressCalculator = new CProgressCalculator(m_firmwareFile.getDataBytesCount() / MAX_BYTES_TO_WRITE, true);

            CReadWriteParameter readWriteParameter = new CReadWriteParameter();

            foreach (CHexDataBlock hexDataBlock in m_firmwareFile.hexDataBlocks)
            {
                // The address restarts at each block's own start, so gaps between blocks are not
                // written.
                uint nCurrentAddress = hexDataBlock.startAddress;

                foreach (CHexDataBlock splittedHexDataBlock in hexDataBlock.split(MAX_BYTES_TO_WRITE))
                {
                    if (isCancelled)
                    {
                        statusInfo.errorEnum = EDeviceFunctionErrorEnum.COMMAND_CANCELED;
                        return;
                    }

                    int nRetryCounter = 3;

                    do
                    {
                        readWriteParameter = new CReadWriteParameter();
                        readWriteParameter.id = "$$BOOTLOADER_02_WRITE_FIRMWARE_DATA";
                        readWriteParameter.data = CHexEncoding.getString(BitConverter.GetBytes(nCurrentAddress)) +
                                                  CHexEncoding.getString(splittedHexDataBlock.data);
                        writeParams(new List<CReadWriteParameter>() { readWriteParameter });

                        if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                        {
                            readWriteParameter = new CReadWriteParameter();
                            readWriteParameter.id = "$$BOOTLOADER_ACKNOWLEDGE_BYTE";
                            readParams(new List<CReadWriteParameter>() { readWriteParameter });

                            if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                            {
                                // The address grows by a full 240 per piece, so it matches the
                                // next piece's start only when each earlier piece holds exactly
                                // 240 bytes. On failure the address is unchanged, so a retry
                                // resends the same address.
                                nCurrentAddress += (uint)MAX_BYTES_TO_WRITE;

                                nProgress = progressCalculator.calculateProgressOfIncreasedStep();
                                statusInfo.progress = nProgress;
                                statusInfo.subFunctionProgress = nProgress;
                            }
                        }

                        // A failed write skips the read, so the error checked here is the write's
                        // error.
                        if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                            nRetryCounter--;
                    }
                    while (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS && nRetryCounter > 0);

                    if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                    {
                        statusInfo.errorEnum = readWriteParameter.errorEnum == RWParameterErrorEnum.COMMAND_CANCELED ? 
                            EDeviceFunctionErrorEnum.COMMAND_CANCELED : EDeviceFunctionErrorEnum.DEVICE_FUNCTION_FAILED;
                        statusInfo.errorText = !string.IsNullOrEmpty(readWriteParameter.errorText) ? readWriteParameter.errorText : readWriteParameter.errorEnum.ToString();

                        // The trace records the same enum and text that were just stored in
                        // statusInfo.
                        CTracer.traceError("CSeggerWriteFirmwareDataDeviceFunction.runInternal",
                            "Device function failed! RWParameterErrorEnum: " + readWriteParameter.errorEnum.ToString() + " Error Text: " + readWriteParameter.errorText);

                        return;
                    }
                }
            }
        }

        #endregion
    }
}

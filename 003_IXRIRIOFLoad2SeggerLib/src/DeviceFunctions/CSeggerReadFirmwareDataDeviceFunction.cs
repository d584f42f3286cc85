/*
 * Reads an inclusive address range of device firmware in chunks of at most 120 bytes and returns
 * it as a hex data block, but only after a checksum from the device matches. For each chunk it
 * sends a start-read command carrying the address and length, then reads the reply and copies the
 * payload into one buffer at the chunk's offset. Each chunk gets up to three attempts of this
 * command pair, and cancellation is checked before each chunk. After the last chunk, a checksum
 * device function runs over the same range, and its value is compared with one computed locally
 * over the buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerReadFirmwareDataDeviceFunction : CBaseResultDeviceFunction<CHexDataBlock>
    {
        /// <summary>
        /// Being a byte, this value fits the one-byte length field of each request. It is also the
        /// divisor for the progress step count.
        /// </summary>
        private const byte MAX_BYTES_TO_READ = 120;

        uint m_nDeviceEndAddress;
        uint m_nDeviceStartAddress;

        public CSeggerReadFirmwareDataDeviceFunction(uint a_nDeviceStartAddress, uint a_nDeviceEndAddress)
        {
            m_nDeviceStartAddress = a_nDeviceStartAddress;
            m_nDeviceEndAddress = a_nDeviceEndAddress;
        }

        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerReadFirmwareDataDeviceFunction"; }
        }

        protected override void runInternal()
        {
            //Init Status Info
            statusInfo.progress = 0;
            statusInfo.subFunctionProgress = 0;

            //Init Result
            result = null;

            if (isCancelled)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.COMMAND_CANCELED;
                return;
            }

            // Both addresses are inclusive: start 0x1000 and end 0x10FF give 256 bytes, which are
            // read as 120, 120 and 16.
            int nFirmwareFileLength = (int)(m_nDeviceEndAddress - m_nDeviceStartAddress) + 1;

            byte nProgress = 0;

            // This is integer division, so 256 bytes give 2 steps although 3 chunks are read. The
            // step count can therefore be lower than the number of chunks.
            CProgressCalculator progressCalculator = new CProgressCalculator(nFirmwareFileLength / MAX_BYTES_TO_READ, true);

            byte[] data = new byte[nFirmwareFileLength];            

            CReadWriteParameter readWriteParameter;

            int nDataBytesCounter = 0;

            uint nCurrentAddress = m_nDeviceStartAddress;

            while (nDataBytesCounter < nFirmwareFileLength)
            {
                if (isCancelled)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.COMMAND_CANCELED;
                    return;
                }

                int nBytesToRead = nFirmwareFileLength - nDataBytesCounter;
                // The last chunk takes whatever remains. The cast to byte is reached only when the
                // remainder is at most 120.
                byte nCurrentBytesToRead = nBytesToRead > MAX_BYTES_TO_READ ? MAX_BYTES_TO_READ : (byte)nBytesToRead;

                // Each chunk gets three attempts, and a failed attempt repeats both the start-read
                // command and the read.
                int nRetryCounter = 3;

                do
                {
                    readWriteParameter = new CReadWriteParameter();
                    readWriteParameter.id = "$$BOOTLOADER_08_START_READ_FIRMWARE_DATA";
                    // The address goes as four bytes in host byte order, followed by the length as
                    // one hex byte.
                    readWriteParameter.data = CHexEncoding.getString(BitConverter.GetBytes(nCurrentAddress)) + 
                                              nCurrentBytesToRead.ToString("X2");
                    writeParams(new List<CReadWriteParameter>() { readWriteParameter });

                    if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                    {
                        readWriteParameter = new CReadWriteParameter();
                        readWriteParameter.id = "$$BOOTLOADER_08_READ_FIRMWARE_DATA";
                        readParams(new List<CReadWriteParameter>() { readWriteParameter });

                        if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                        {
                            // The decoded reply has 6 leading bytes before the payload. The
                            // payload lands at the chunk's offset from the start address, so
                            // address 0x1078 with start 0x1000 goes to index 120.
                            Array.Copy(CHexEncoding.getBytes(readWriteParameter.data), 6, data, nCurrentAddress - m_nDeviceStartAddress, nCurrentBytesToRead);

                            // The counters advance only after a successful read, so a retried
                            // chunk is requested again at the same address.
                            nDataBytesCounter += nCurrentBytesToRead;
                            nCurrentAddress += nCurrentBytesToRead;

                            nProgress = progressCalculator.calculateProgressOfIncreasedStep();
                            statusInfo.progress = nProgress;
                            statusInfo.subFunctionProgress = nProgress;
                        }
                    }

                    // If the start command failed, readWriteParameter is still the write
                    // parameter; otherwise it is the read parameter. The error handled below
                    // therefore comes from whichever step failed last.
                    if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                        nRetryCounter--;
                }
                while (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS && nRetryCounter > 0);

                if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                {
                    // A cancel reported by the transport maps to COMMAND_CANCELED, and any other
                    // failure maps to DEVICE_FUNCTION_FAILED. The message is the transport's error
                    // text or, if that is empty, the enum name.
                    statusInfo.errorEnum = readWriteParameter.errorEnum == RWParameterErrorEnum.COMMAND_CANCELED ? 
                        EDeviceFunctionErrorEnum.COMMAND_CANCELED : EDeviceFunctionErrorEnum.DEVICE_FUNCTION_FAILED;
                    statusInfo.errorText = !string.IsNullOrEmpty(readWriteParameter.errorText) ? readWriteParameter.errorText : readWriteParameter.errorEnum.ToString();
                    return;
                }
            }

            CSeggerCalculateChecksumDeviceFunction checksumFunction =
                new CSeggerCalculateChecksumDeviceFunction(m_nDeviceStartAddress, m_nDeviceEndAddress);

            // result is set only if the checksum function succeeds and its value equals the local
            // checksum. On a mismatch or a failure, result stays null.
            if (runFunctionAndWait(checksumFunction))
            {
                ushort calculatedChecksum = CSeggerChecksum.calculate(data);
                if (Convert.ToUInt16(checksumFunction.result) != calculatedChecksum)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.VALIDATION_FAILED;
                    return;
                }
                result = new CHexDataBlock(m_nDeviceStartAddress, data);
            }
            else {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.DEVICE_FUNCTION_FAILED;
                return;
            }
        }

        #endregion
    }
}

/*
 * Computes a checksum over the device range from start to end address through a bootloader command
 * exchange run by the base class's writeParams and readParams. A start handshake (start command,
 * acknowledge byte, checksum portion) is tried up to 20 times. The range is then walked in
 * portions of at most PORTION_SIZE bytes; each portion is requested with its address and length,
 * acknowledged, and answered with a checksum portion. Progress is reported per portion,
 * cancellation is checked before every portion attempt, and the reply to the last portion becomes
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Text;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    /// <summary>
    /// Calculates the checksum of device's memory
    /// </summary>
    public class CSeggerCalculateChecksumDeviceFunction : CBaseResultDeviceFunction<uint>
    {        
        /// <summary>
        /// Largest byte count requested per portion, and the divisor for the number of progress
        /// steps.
        /// </summary>
        private const int PORTION_SIZE = 4096;

        /// <summary>
        /// Treated as inclusive: the final portion is remainingBytes + 1 long, so the byte at this
        /// address is covered.
        /// </summary>
        private uint m_nDeviceEndAddress;
        private uint m_nDeviceStartAddress;

        public CSeggerCalculateChecksumDeviceFunction(uint a_nDeviceStartAddress, uint a_nDeviceEndAddress)
        {
            this.m_nDeviceStartAddress = a_nDeviceStartAddress;
            this.m_nDeviceEndAddress = a_nDeviceEndAddress;
        }

        /// <summary>
        /// The base class uses this string as the status name and as the group name in every
        /// readGroupAsync, writeGroupAsync, getAsyncGroupState and clearGroup call.
        /// </summary>
        public override string name
        {
            get
            {
                return "CSeggerCalculateChecksumDeviceFunction";
            }
        }



        protected override void runInternal()
        {
            statusInfo.progress = 0;
            statusInfo.subFunctionProgress = 0;
            CReadWriteParameter rwParameter;
            // Start handshake attempts; only a failed attempt decrements it, and each retry
            // restarts at the start command.
            int counter = 20;
            do
            {
                // A fresh parameter for each step keeps errorEnum tied to that step only; the loop
                // condition tests whichever parameter was created last.
                rwParameter = new CReadWriteParameter()
                {
                    id = "$$BOOTLOADER_05_START_CHECKSUM_CALCULATION"
                };
                // Blocks, polling every 10 ms, until the group reaches 100 % or reports an error;
                // the outcome is read from rwParameter.errorEnum.
                writeParams(new List<CReadWriteParameter> { rwParameter });
                if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                {
                    rwParameter = new CReadWriteParameter()
                    {
                        id = "$$BOOTLOADER_ACKNOWLEDGE_BYTE"
                    };
                    readParams(new List<CReadWriteParameter> { rwParameter });
                    if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                    {
                        rwParameter = new CReadWriteParameter()
                        {
                            id = "$$BOOTLOADER_05_CHECKSUM_PORTION"
                        };
                        readParams(new List<CReadWriteParameter> { rwParameter });
                        if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                        {
                            CHexEncoding.getBytes(rwParameter.data);  
                        }
                    }
                }
                // A failure at any of the three steps costs one attempt.
                if (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR)
                {
                    counter--;
                }
            } while (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR && counter > 0);

            if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
            {
                // Progress steps come from integer division of the range length by PORTION_SIZE.
                CProgressCalculator progressCalculator = new CProgressCalculator((int)(this.m_nDeviceEndAddress - this.m_nDeviceStartAddress) / PORTION_SIZE, true);
                uint nPortionStartAddress = this.m_nDeviceStartAddress;
                int remainingBytes;
                int portionLength;

                // Holds the decoded reply of the latest successful portion; earlier replies are
                // overwritten.
                byte[] checksum = new byte[0];
                while (nPortionStartAddress < this.m_nDeviceEndAddress)
                {
                    remainingBytes = (int)(this.m_nDeviceEndAddress - nPortionStartAddress);
                    // Example: start 0, end 8191. The first pass has 8191 remaining and requests
                    // 4096. The second starts at 4096 with 4095 remaining and requests 4096. The
                    // next start, 8192, ends the loop.
                    portionLength = remainingBytes > PORTION_SIZE ? PORTION_SIZE : remainingBytes + 1;

                    // Each portion gets its own 20 attempts.
                    counter = 20;
                    do
                    {
                        // After cancellation the method returns with CANCELED; the base run then
                        // forces progress to 100.
                        if (this.isCancelled)
                        {
                            statusInfo.errorEnum = EDeviceFunctionErrorEnum.CANCELED;
                            return;
                        }
                        // Request data is the hex of the 4 address bytes followed by the 4 length
                        // bytes, both in BitConverter's machine byte order.
                        rwParameter = new CReadWriteParameter()
                        {
                            id = "$$BOOTLOADER_05_REQUEST_CHECKSUM_PORTION",
                            data = CHexEncoding.getString(BitConverter.GetBytes(nPortionStartAddress)) + CHexEncoding.getString(BitConverter.GetBytes(portionLength))
                        };
                        writeParams(new List<CReadWriteParameter> { rwParameter });
                        if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                        {
                            rwParameter = new CReadWriteParameter()
                            {
                                id = "$$BOOTLOADER_ACKNOWLEDGE_BYTE"
                            };
                            readParams(new List<CReadWriteParameter> { rwParameter });
                            if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                            {
                                rwParameter = new CReadWriteParameter()
                                {
                                    id = "$$BOOTLOADER_05_CHECKSUM_PORTION"
                                };
                                readParams(new List<CReadWriteParameter> { rwParameter });
                                if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                                {
                                    checksum =CHexEncoding.getBytes(rwParameter.data);
                                    // Advances only on success, so a retried portion is requested
                                    // again at the same address.
                                    nPortionStartAddress += (uint)portionLength;

                                    byte nCurrentlyProgress = progressCalculator.calculateProgressOfIncreasedStep();

                                    statusInfo.progress = nCurrentlyProgress;
                                    statusInfo.subFunctionProgress = nCurrentlyProgress;                                    
                                }
                            }
                        }
                        if (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR)
                        {
                            counter--;
                        }
                    } while (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR && counter > 0);

                    // After 20 failed attempts, DATA maps to INCORRECT_DATA and every other error
                    // maps to COMMAND_INDICATED_ERROR; the text falls back to the enum name.
                    if (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR)
                    {
                        statusInfo.errorEnum = rwParameter.errorEnum == RWParameterErrorEnum.DATA ? EDeviceFunctionErrorEnum.INCORRECT_DATA : EDeviceFunctionErrorEnum.COMMAND_INDICATED_ERROR;
                        statusInfo.errorText = !string.IsNullOrEmpty(rwParameter.errorText) ? rwParameter.errorText : rwParameter.errorEnum.ToString();

                        return;
                    }
                }

                // The first four bytes of the last reply become the result.
                this.result = BitConverter.ToUInt32(checksum, 0);   
            }
            else
            {
                // Reached when all 20 start handshake attempts failed.
                statusInfo.errorEnum = rwParameter.errorEnum == RWParameterErrorEnum.DATA ? EDeviceFunctionErrorEnum.INCORRECT_DATA : EDeviceFunctionErrorEnum.COMMAND_INDICATED_ERROR;
                statusInfo.errorText = !string.IsNullOrEmpty(rwParameter.errorText) ? rwParameter.errorText : rwParameter.errorEnum.ToString();
            }

          }
    }
}

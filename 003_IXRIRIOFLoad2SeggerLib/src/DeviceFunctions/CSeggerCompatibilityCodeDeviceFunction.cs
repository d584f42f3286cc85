/*
 * Exchanges a compatibility code with the bootloader. It writes the initial code and then reads
 * back the same parameter id, making up to three attempts. A reply of "90" is reported as
 * COMPATIBILITY_CODE_MISMATCH. Any other non-empty reply is decoded into the 16-bit result. An
 * empty reply ends with NOERROR and leaves the result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerCompatibilityCodeDeviceFunction : CBaseResultDeviceFunction<short>
    {
        /// <summary>
        /// Sent as the hex of the two bytes from BitConverter.GetBytes(ushort).
        /// </summary>
        private ushort m_nInitialCompatibilityCode;

        public CSeggerCompatibilityCodeDeviceFunction(ushort a_nInitialCompatibilityCode)
        {
            this.m_nInitialCompatibilityCode = a_nInitialCompatibilityCode;
        }

        public override string name
        {
            get
            {
                return "CSeggerCompatibilityCodeDeviceFunction";
            }
        }


        protected override void runInternal()
        {
            statusInfo.progress = 50;
            statusInfo.subFunctionProgress = 50;

            CReadWriteParameter rwParameter;
            int counter = 3;
            do
            {
                // Checked before each attempt, so a cancel takes effect between retries.
                if (this.isCancelled)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.CANCELED;
                    return;
                }
                rwParameter = new CReadWriteParameter()
                {
                    id = "$$BOOTLOADER_22_COMPATIBILITY_CODE",
                    data = CHexEncoding.getString(BitConverter.GetBytes(this.m_nInitialCompatibilityCode))
                };
                writeParams(new List<CReadWriteParameter> { rwParameter });
                if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                {
                    rwParameter = new CReadWriteParameter()
                    {
                        id = "$$BOOTLOADER_22_COMPATIBILITY_CODE"
                    };
                    readParams(new List<CReadWriteParameter> { rwParameter });
                    if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                    {
                        if (!string.IsNullOrEmpty(rwParameter.data))
                        {
                            // Wenn der Code 90 falsch ist, 
                            if (rwParameter.data == "90")
                            {
                                statusInfo.errorEnum = EDeviceFunctionErrorEnum.COMPATIBILITY_CODE_MISMATCH;
                                // The break leaves rwParameter at NOERROR, which ends the loop;
                                // the check after the loop keeps the mismatch from being
                                // overwritten.
                                break; 
                            }
                            // ... ansonsten:
                            else
                            {
                                // The first two decoded bytes are read as a signed short, so bytes
                                // FF FF give -1.
                                this.result = BitConverter.ToInt16((CHexEncoding.getBytes(rwParameter.data)), 0);
                            }
                        }
                        // Any successful read returns here with NOERROR, whether or not data
                        // arrived.
                        return;
                    }
                }
                if (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR)
                {
                    // A failed write or read costs one of the three attempts.
                    counter--;
                }
            } while (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR && counter > 0);

            // Without this return, the mismatch would be replaced by the generic mapping below.
            if (statusInfo.errorEnum == EDeviceFunctionErrorEnum.COMPATIBILITY_CODE_MISMATCH)
            {
                return;
            }
            // Reached after the attempts run out: DATA maps to INCORRECT_DATA and the rest map to
            // COMMAND_INDICATED_ERROR.
            statusInfo.errorEnum = rwParameter.errorEnum == RWParameterErrorEnum.DATA ? EDeviceFunctionErrorEnum.INCORRECT_DATA : EDeviceFunctionErrorEnum.COMMAND_INDICATED_ERROR;
            statusInfo.errorText = !string.IsNullOrEmpty(rwParameter.errorText) ? rwParameter.errorText : rwParameter.errorEnum.ToString();
        }
    }   
}

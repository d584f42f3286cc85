/*
 * Sends one clear command to the bootloader, reads the acknowledge byte, then reads the blankness
 * result parameter to confirm the erase. A single attempt is made, with no retry, and cancellation
 * is checked only once before the command. Non-empty result data gives FLASH_MEMORY_NOT_ERASED. A
 * DATA error gives INCORRECT_DATA. Any other failure gives COMMAND_INDICATED_ERROR with text and a
 * trace entry.
 */
using System.Collections.Generic;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerClearFirmwareAreaDeviceFunction : CBaseDeviceFunction
    {
        public override string name
        {
            get
            {
                return "CSeggerClearFirmwareAreaDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            // Fixed at 50 during the exchange; the base run sets 100 when runInternal returns.
            statusInfo.progress = 50;
            statusInfo.subFunctionProgress = 50;


            if (this.isCancelled)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.CANCELED;
                return;
            }
            CReadWriteParameter rwParameter = new CReadWriteParameter()
            {
                id = "$$BOOTLOADER_01_START_CLEARING"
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
                    // Reads the same parameter id as the blankness check function.
                    rwParameter = new CReadWriteParameter()
                    {
                        id = "$$BOOTLOADER_04_BLANKNESS_CHECK_RESULT"
                    };
                    readParams(new List<CReadWriteParameter> { rwParameter });
                    if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                    {
                        // Any non-empty data means the area is still not erased; null or empty
                        // data leaves NOERROR.
                        if (!string.IsNullOrEmpty(rwParameter.data))
                        {
                            statusInfo.errorEnum = EDeviceFunctionErrorEnum.FLASH_MEMORY_NOT_ERASED;
                        }
                        return;
                    }
                }
            }

            // DATA failures return here, so they carry no error text and no trace entry.
            if (rwParameter.errorEnum == RWParameterErrorEnum.DATA)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.INCORRECT_DATA;
                return;
            }
            // Other failures use the device's error text, or the enum name when that text is
            // empty, and are traced.
            statusInfo.errorEnum = rwParameter.errorEnum == RWParameterErrorEnum.DATA ? EDeviceFunctionErrorEnum.INCORRECT_DATA : EDeviceFunctionErrorEnum.COMMAND_INDICATED_ERROR;
            statusInfo.errorText = !string.IsNullOrEmpty(rwParameter.errorText) ? rwParameter.errorText : rwParameter.errorEnum.ToString();
            CTracer.traceError("CSeggerClearFirmwareAreaDeviceFunction.runInternal", statusInfo.errorEnum + "; " + statusInfo.errorText);
        }
    }
}

/*
 * Asks the bootloader for a blank check. It writes the start command, reads the acknowledge byte
 * and then reads the check result, retrying the whole sequence up to three times. A non-empty
 * result means FLASH_MEMORY_NOT_ERASED, and an empty one leaves NOERROR. Once the attempts run
 * out, the last parameter error is mapped to a device function error with text.
 */
using System.Collections.Generic;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Common;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerCheckBlanknessDeviceFunction : CBaseDeviceFunction
    {
        public override string name
        {
            get
            {
                return "CSeggerCheckBlanknessDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            // Fixed at 50 while the exchange runs; the base run sets 100 afterwards.
            statusInfo.progress = 50;
            statusInfo.subFunctionProgress = 50;

            CReadWriteParameter rwParameter;
            // Three attempts; a failure at any step costs one and restarts at the start command.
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
                    id = "$$BOOTLOADER_04_START_BLANKNESS_CHECK"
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
                            id = "$$BOOTLOADER_04_BLANKNESS_CHECK_RESULT"
                        };
                        readParams(new List<CReadWriteParameter> { rwParameter });
                        if (rwParameter.errorEnum == RWParameterErrorEnum.NOERROR)
                        {
                            // Any non-empty data counts as not erased, while null or empty counts
                            // as blank; both cases return without setting error text.
                            if (!string.IsNullOrEmpty(rwParameter.data))
                            {
                                statusInfo.errorEnum = EDeviceFunctionErrorEnum.FLASH_MEMORY_NOT_ERASED;
                            }
                            return;
                        }
                    }
                }
                if (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR)
                {
                    counter--;
                }
            } while (rwParameter.errorEnum != RWParameterErrorEnum.NOERROR && counter > 0);

            // Reached only after all attempts failed: DATA becomes INCORRECT_DATA and anything
            // else becomes COMMAND_INDICATED_ERROR.
            statusInfo.errorEnum = rwParameter.errorEnum == RWParameterErrorEnum.DATA ? EDeviceFunctionErrorEnum.INCORRECT_DATA : EDeviceFunctionErrorEnum.COMMAND_INDICATED_ERROR;
            statusInfo.errorText = !string.IsNullOrEmpty(rwParameter.errorText) ? rwParameter.errorText : rwParameter.errorEnum.ToString();
        }
    }    
}

/*
 * Asks the device to validate its firmware by sending a start-validation command and then reading
 * an acknowledge byte. Success requires both steps to succeed, and the content of the acknowledge
 * is not inspected. Each attempt checks for cancellation first. After three failed attempts, the
 * error state is taken from whichever parameter failed last.
 */
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerValidateFirmwareDeviceFunction : CBaseDeviceFunction
    {
        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerValidateFirmwareDeviceFunction"; }
        }

        protected override void runInternal()
        {
            statusInfo.progress = 50;
            statusInfo.subFunctionProgress = 50;

            int nRetryCounter = 3;
            CReadWriteParameter readWriteParameter;

            do
            {
                if (isCancelled)
                {
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.COMMAND_CANCELED;
                    return;
                }

                readWriteParameter = new CReadWriteParameter();
                readWriteParameter.id = "$$BOOTLOADER_03_START_VALIDATION";
                writeParams(new List<CReadWriteParameter>() { readWriteParameter });

                if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                {
                    readWriteParameter = new CReadWriteParameter();
                    readWriteParameter.id = "$$BOOTLOADER_ACKNOWLEDGE_BYTE";
                    readParams(new List<CReadWriteParameter>() { readWriteParameter });

                    // Returns with no error set, and progress stays at 50.
                    if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                        return;
                }

                // A failed write skips the read, so in that case the error comes from the write
                // parameter.
                if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                    nRetryCounter--;
            } while (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS && nRetryCounter > 0);

            statusInfo.errorEnum = readWriteParameter.errorEnum == RWParameterErrorEnum.COMMAND_CANCELED ? 
                EDeviceFunctionErrorEnum.COMMAND_CANCELED : EDeviceFunctionErrorEnum.DEVICE_FUNCTION_FAILED;
            statusInfo.errorText = !string.IsNullOrEmpty(readWriteParameter.errorText) ? readWriteParameter.errorText : readWriteParameter.errorEnum.ToString();
        }

        #endregion
    }
}

/*
 * Sends a single start-application command to the device and does not read a reply. A successful
 * write ends the function at once. Otherwise it makes up to three attempts in all, checking for
 * cancellation before each one, and then sets the error state from the last parameter.
 */
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
	public class CSeggerStartApplicationDeviceFunction : CBaseDeviceFunction
	{
        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerStartApplicationDeviceFunction"; }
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
                readWriteParameter.id = "$$BOOTLOADER_07_START_APPLICATION";
                writeParams(new List<CReadWriteParameter>() { readWriteParameter });

                // Success is judged from the write alone.
                if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                    return;

                if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                    nRetryCounter--;
            }
            while (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS && nRetryCounter > 0);

            statusInfo.errorEnum = readWriteParameter.errorEnum == RWParameterErrorEnum.COMMAND_CANCELED ? 
                EDeviceFunctionErrorEnum.COMMAND_CANCELED : EDeviceFunctionErrorEnum.DEVICE_FUNCTION_FAILED;
            statusInfo.errorText = !string.IsNullOrEmpty(readWriteParameter.errorText) ? readWriteParameter.errorText : readWriteParameter.errorEnum.ToString();
        }

        #endregion
    }
}

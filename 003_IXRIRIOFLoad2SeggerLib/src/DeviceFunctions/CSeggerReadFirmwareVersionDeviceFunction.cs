/*
 * Asks the device for its firmware version with a start command followed by a read, and formats
 * the reply as version text. A successful reply that is empty, is exactly "90", or whose first
 * word is 0xFFFF ends the function with no error and leaves result null. Up to three attempts are
 * made, each checking for cancellation first. After the last failed attempt, the error state is
 * taken from the last parameter.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerReadFirmwareVersionDeviceFunction : CBaseResultDeviceFunction<string>
    {
        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerReadFirmwareVersionDeviceFunction"; }
        }

        protected override void runInternal()
        {
            statusInfo.progress = 50;

            result = null;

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
                readWriteParameter.id = "$$BOOTLOADER_20_START_FW_VERSION";
                writeParams(new List<CReadWriteParameter>() { readWriteParameter });

                if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                {
                    readWriteParameter = new CReadWriteParameter();
                    readWriteParameter.id = "$$BOOTLOADER_20_FW_VERSION";
                    readParams(new List<CReadWriteParameter>() { readWriteParameter });

                    if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                    {
                        if (!string.IsNullOrEmpty(readWriteParameter.data))
                        {
                            if (readWriteParameter.data != "90")
                            {
								// Bytes 0-1 hold the version and bytes 2-3 the sub-version, both
								// read in host byte order.
								// CSeggerWriteFirmwareVersionDeviceFunction writes the same
								// layout.
								byte[] data = CHexEncoding.getBytes(readWriteParameter.data);
								
								ushort nVersion = BitConverter.ToUInt16(data, 0);
								ushort nSubVersion = BitConverter.ToUInt16(data, 2);

								if (nVersion != 0xFFFF)
									result = CVersionFormatter.getVersionText(nVersion, nSubVersion);
                            }
                        }

                        // Every successful read ends here, even when no version text was produced.
                        return;
                    }
                }

                // A failed start command skips the read, so in that case the error comes from the
                // write parameter.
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

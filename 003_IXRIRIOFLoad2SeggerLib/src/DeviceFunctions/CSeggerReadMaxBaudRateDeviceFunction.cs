/*
 * Sends a requested maximum baud rate to the device and reads back the rate the device returns
 * under the same parameter id. The rate goes out as four bytes in host byte order, and the reply
 * is parsed the same way. result starts at 0 and stays 0 on failure, on cancellation, on an empty
 * reply, or on a reply of exactly "90". Up to three attempts are made, each checking for
 * cancellation first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerReadMaxBaudRateDeviceFunction : CBaseResultDeviceFunction<int>
    {
        int m_nMaxBaudRate;

        public CSeggerReadMaxBaudRateDeviceFunction(int a_nMaxBaudRate)
        {
            m_nMaxBaudRate = a_nMaxBaudRate;
        }

        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerReadMaxBaudRateDeviceFunction"; }
        }

        protected override void runInternal()
        {
            // This is set first so that every early return leaves 0 rather than an earlier value.
            result = 0;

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
                readWriteParameter.id = "$$BOOTLOADER_21_BAUD_RATE";
                // For example, on a little-endian host 115200 (0x0001C200) is sent as the bytes 00
                // C2 01 00.
                readWriteParameter.data = CHexEncoding.getString(BitConverter.GetBytes(m_nMaxBaudRate)); 
                writeParams(new List<CReadWriteParameter>() { readWriteParameter });

                if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                {
                    readWriteParameter = new CReadWriteParameter();
                    readWriteParameter.id = "$$BOOTLOADER_21_BAUD_RATE";
                    readParams(new List<CReadWriteParameter>() { readWriteParameter });

                    if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                    {
                        if (!string.IsNullOrEmpty(readWriteParameter.data))
                        {
                            // The reply must decode to at least four bytes for the Int32
                            // conversion.
                            if (readWriteParameter.data != "90")
                                result = BitConverter.ToInt32(CHexEncoding.getBytes(readWriteParameter.data), 0);
                        }

                        return;
                    }
                }

                if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                    nRetryCounter--;
            } while (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS && nRetryCounter > 0);

            // After three failed attempts, a transport cancel maps to COMMAND_CANCELED and any
            // other error to DEVICE_FUNCTION_FAILED.
            statusInfo.errorEnum = readWriteParameter.errorEnum == RWParameterErrorEnum.COMMAND_CANCELED ? 
                EDeviceFunctionErrorEnum.COMMAND_CANCELED : EDeviceFunctionErrorEnum.DEVICE_FUNCTION_FAILED;
            statusInfo.errorText = !string.IsNullOrEmpty(readWriteParameter.errorText) ? readWriteParameter.errorText : readWriteParameter.errorEnum.ToString();
        }

        #endregion
    }
}

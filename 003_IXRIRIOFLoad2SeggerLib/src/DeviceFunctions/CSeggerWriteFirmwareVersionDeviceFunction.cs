/*
 * Writes a firmware version and sub-version to the device as four bytes, then reads the same
 * parameter id back. A version of 0 skips all device traffic, and the function ends with no error
 * set. Each attempt checks for cancellation first. The value read back is not compared; only the
 * success of the read counts. After three failed attempts, the error state is taken from the last
 * parameter.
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
    public class CSeggerWriteFirmwareVersionDeviceFunction : CBaseDeviceFunction
    {
        ushort m_nFirmwareSubVersion;
        ushort m_nFirmwareVersion;

        public CSeggerWriteFirmwareVersionDeviceFunction(ushort a_nFirmwareVersion, ushort a_nFirmwareSubVersion)
        {
            m_nFirmwareVersion = a_nFirmwareVersion;
            m_nFirmwareSubVersion = a_nFirmwareSubVersion;
        }

        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerWriteFirmwareVersionDeviceFunction"; }
        }

        protected override void runInternal()
        {
            statusInfo.progress = 50;

            if (m_nFirmwareVersion != 0)
            {
                byte[] versionBytes = BitConverter.GetBytes(m_nFirmwareVersion);
                byte[] subVersionBytes = BitConverter.GetBytes(m_nFirmwareSubVersion);
                // The layout is the version in bytes 0-1 and the sub-version in bytes 2-3, each in
                // host byte order. On a little-endian host, version 0x0102 and sub-version 0x0003
                // give 02 01 03 00. CSeggerReadFirmwareVersionDeviceFunction reads this same
                // layout.
                byte[] firmwareVersionBytes = new byte[4];
                Array.Copy(versionBytes, firmwareVersionBytes, versionBytes.Length);
                Array.Copy(subVersionBytes, 0, firmwareVersionBytes, 2, subVersionBytes.Length);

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
                    readWriteParameter.id = "$$BOOTLOADER_20_FW_VERSION";
                    readWriteParameter.data = CHexEncoding.getString(firmwareVersionBytes); 
                    writeParams(new List<CReadWriteParameter>() { readWriteParameter });

                    if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                    {
                        readWriteParameter = new CReadWriteParameter();
                        readWriteParameter.id = "$$BOOTLOADER_20_FW_VERSION";
                        readParams(new List<CReadWriteParameter>() { readWriteParameter });

                        if (readWriteParameter.errorEnum == RWParameterErrorEnum.SUCCESS)
                            return;
                    }

                    // A failed write skips the read-back, so in that case the error comes from the
                    // write parameter.
                    if (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                        nRetryCounter--;
                } while (readWriteParameter.errorEnum != RWParameterErrorEnum.SUCCESS && nRetryCounter > 0);

                statusInfo.errorEnum = readWriteParameter.errorEnum == RWParameterErrorEnum.COMMAND_CANCELED ? 
                    EDeviceFunctionErrorEnum.COMMAND_CANCELED : EDeviceFunctionErrorEnum.DEVICE_FUNCTION_FAILED;
                statusInfo.errorText = !string.IsNullOrEmpty(readWriteParameter.errorText) ? readWriteParameter.errorText : readWriteParameter.errorEnum.ToString();
            }
        }

        #endregion
    }
}

using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public partial class CSeggerUpdateFirmwareDeviceFunction
    {
        /// <summary>
        /// Runs the update steps in turn: range check against the device, compatibility code, clear,
        /// blank check, write, validate, checksum, write firmware version. The first failing step ends
        /// the update with its error; result is set only when all steps succeed.
        /// </summary>
        protected override void runInternal()
        {
            result = null;
            statusInfo.progress = 0;
            statusInfo.subFunctionProgress = 0;
            CTracer.traceInfo("CSeggerUpdateFirmwareDeviceFunction.runInternal", "Updating device \"" + m_strDeviceTag + "\" with " + m_firmwareFile.range);

            if (m_nDeviceStartAddress > m_firmwareFile.range.startAddress || m_nDeviceEndAddress < m_firmwareFile.range.endAddress)
            {
                statusInfo.errorEnum = EDeviceFunctionErrorEnum.DEVICE_FW_MEMORYSIZE_TOO_SMALL;
                return;
            }

            ushort nVersion = getMetaDataValue(CVersionMetaDataItem.ITEM_KEY);
            ushort nSubVersion = getMetaDataValue(CSubVersionMetaDataItem.ITEM_KEY);

            CSeggerCalculateChecksumDeviceFunction checksumFunction = new CSeggerCalculateChecksumDeviceFunction(m_nDeviceStartAddress, m_nDeviceEndAddress);
            CBaseDeviceFunction[] functions = new CBaseDeviceFunction[]
            {
                // The firmware version is the compatibility code the device checks the firmware against.
                new CSeggerCompatibilityCodeDeviceFunction(nVersion),
                new CSeggerClearFirmwareAreaDeviceFunction(),
                new CSeggerCheckBlanknessDeviceFunction(),
                new CSeggerWriteFirmwareDataDeviceFunction(m_firmwareFile, m_nDeviceStartAddress, m_nDeviceEndAddress),
                new CSeggerValidateFirmwareDeviceFunction(),
                checksumFunction,
                new CSeggerWriteFirmwareVersionDeviceFunction(nVersion, nSubVersion)
            };

            CProgressCalculator progressCalculator = new CProgressCalculator(functions.Length, true);
            foreach (CBaseDeviceFunction function in functions)
            {
                // Set before the check, so a cancel arriving now reaches the step through isCancelled.
                m_currentDeviceFunction = function;
                if (isCancelled)
                {
                    m_currentDeviceFunction = null;
                    statusInfo.errorEnum = EDeviceFunctionErrorEnum.CANCELED;
                    return;
                }

                bool bSuccess = runFunctionAndWait(function);
                m_currentDeviceFunction = null;
                if (!bSuccess)
                {
                    CTracer.traceError("CSeggerUpdateFirmwareDeviceFunction.runInternal", function.name + " failed: " + statusInfo.errorEnum + "; " + statusInfo.errorText);
                    return;
                }
                statusInfo.progress = progressCalculator.calculateProgressOfIncreasedStep();
            }

            result = new CSeggerUpdateFirmwareResult()
            {
                checksum = checksumFunction.result,
                // The version function writes nothing for version 0, so the device keeps no version then.
                firmwareversion = (nVersion != 0) ? CVersionFormatter.getVersionText(nVersion, nSubVersion) : null
            };
        }

        private ushort getMetaDataValue(string a_strKey)
        {
            IBaseMetaDataItem item;
            if (m_firmwareFile.metaDataDic.TryGetValue(a_strKey, out item))
            {
                return ((CBaseMetaDataItem<ushort>)item).value;
            }
            return 0;
        }
    }
}

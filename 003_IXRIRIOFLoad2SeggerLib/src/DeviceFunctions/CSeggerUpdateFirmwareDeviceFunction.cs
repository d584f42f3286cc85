/*
 * Holds the inputs of a firmware update: the hex file, a device tag and the device address range,
 * together with a result type carrying a checksum and a firmware version. Its isCancelled override
 * forwards every change of the flag to the device function stored in m_currentDeviceFunction.
 * Cancelling this function therefore also cancels the stored one.
 */
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerUpdateFirmwareResult
    {
        public uint checksum { get;set; }
        public string firmwareversion { get; set; }
    }

	public partial class CSeggerUpdateFirmwareDeviceFunction : CBaseResultDeviceFunction<CSeggerUpdateFirmwareResult>
	{
        CBaseHexFile m_firmwareFile;
        string m_strDeviceTag = string.Empty;
        uint m_nDeviceEndAddress;
        uint m_nDeviceStartAddress;
        /// <summary>
        /// Null means there is nothing to forward a cancel to. A function stored here later does
        /// not receive a cancel that was set before it was stored.
        /// </summary>
        CBaseDeviceFunction m_currentDeviceFunction = null;

        public CSeggerUpdateFirmwareDeviceFunction(CBaseHexFile a_firmwareFile, string a_strDeviceTag, uint a_nDeviceStartAddress,
                                                   uint a_nDeviceEndAddress)
		{
            m_firmwareFile = a_firmwareFile;
            m_strDeviceTag = a_strDeviceTag;
            m_nDeviceStartAddress = a_nDeviceStartAddress;
            m_nDeviceEndAddress = a_nDeviceEndAddress;
		}

        #region CBaseDeviceFunction Member

        public override string name
        {
            get { return "CSeggerUpdateFirmwareDeviceFunction"; }
        }

        public override bool isCancelled
        {
            get
            {
                return base.isCancelled;
            }
            set
            {
                // The base flag is set first and is then copied to the stored function, if there
                // is one.
                base.isCancelled = value;

                if (m_currentDeviceFunction != null)
                    m_currentDeviceFunction.isCancelled = value;
            }
        }

        #endregion
    }
}

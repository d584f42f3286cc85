namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    /// <summary>
    /// The checksum the legacy bootloader computes over its flash ($$BOOTLOADER_05): CRC-16 with the
    /// polynomial 0x1021 and the start value 0xFFFF, no final XOR.
    /// </summary>
    internal static class CSeggerChecksum
    {
        internal const ushort START_VALUE = 0xFFFF;
        private const ushort POLYNOMIAL = 0x1021;

        public static ushort calculate(byte[] a_data)
        {
            return calculate(START_VALUE, a_data, 0, a_data.Length);
        }

        /// <summary>
        /// Continues a checksum over a_nCount bytes from a_nOffset, so that a range can be summed in portions.
        /// </summary>
        internal static ushort calculate(ushort a_nChecksum, byte[] a_data, int a_nOffset, int a_nCount)
        {
            int nChecksum = a_nChecksum;
            for (int i = a_nOffset; i < a_nOffset + a_nCount; i++)
            {
                nChecksum ^= a_data[i] << 8;
                for (int nBit = 0; nBit < 8; nBit++)
                {
                    nChecksum = ((nChecksum & 0x8000) != 0) ? ((nChecksum << 1) ^ POLYNOMIAL) : (nChecksum << 1);
                }
                nChecksum &= 0xFFFF;
            }
            return (ushort)nChecksum;
        }
    }
}

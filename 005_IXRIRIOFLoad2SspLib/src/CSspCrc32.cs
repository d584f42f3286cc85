namespace IXRIRIO.FLoad2SspLib
{
  //! CRC-32 (polynomial 0x04C11DB7 reflected, initial value and final XOR 0xFFFFFFFF) as the SSP bootloader calculates it over a firmware area
  internal static class CSspCrc32
  {
    private static readonly uint[] m_table = createTable();

    public static uint calculate(byte[] a_data)
    {
      uint nCrc = 0xFFFFFFFF;
      foreach (byte nByte in a_data)
        nCrc = m_table[(nCrc ^ nByte) & 0xFF] ^ (nCrc >> 8);
      return nCrc ^ 0xFFFFFFFF;
    }

    private static uint[] createTable()
    {
      uint[] table = new uint[256];
      for (uint i = 0; i < 256; i++)
      {
        uint nValue = i;
        for (int nBit = 0; nBit < 8; nBit++)
          nValue = ((nValue & 1) != 0) ? (0xEDB88320 ^ (nValue >> 1)) : (nValue >> 1);
        table[i] = nValue;
      }
      return table;
    }
  }
}

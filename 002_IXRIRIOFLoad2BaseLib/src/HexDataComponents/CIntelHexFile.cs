/*
 * Parses Intel HEX records for CBaseHexFile: each line is decoded, checked for length and
 * checksum, then dispatched on its type byte. m_nBaseAddress carries state between records, so an
 * extended segment or linear address record applies to every later data record until the next one,
 * and beginParsing resets it before each load.
 */
using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Intel HEX file with 32-bit addresses: ":LLAAAATT[data]CC", where the sum of all record bytes
  /// including the checksum is 0 modulo 256.
  /// </summary>
  public class CIntelHexFile : CBaseHexFile
  {
    public CIntelHexFile(string a_strFileName)
      : base(a_strFileName)
    {
    }

    protected override void beginParsing()
    {
      m_nBaseAddress = 0;
    }

    protected override bool isRecord(string a_strLine)
    {
      return (a_strLine.StartsWith(":"));
    }

    protected override void parseRecord(string a_strLine)
    {
      byte[] bytes = hexToBytes(a_strLine.Substring(1));
      // The count byte gives the data length; count, two address bytes, type and checksum add 5,
      // so two data bytes make a 7-byte record.
      if ((bytes.Length < 5) || (bytes.Length != bytes[0] + 5))
      {
        throw (new FormatException("Wrong record length!"));
      }

      // Byte addition wraps modulo 256, so a valid record sums to 0.
      byte nSum = 0;
      foreach (byte nByte in bytes)
      {
        nSum += nByte;
      }
      if (0 != nSum)
      {
        throw (new FormatException("Wrong record checksum!"));
      }

      uint nOffset = (uint)((bytes[1] << 8) | bytes[2]);
      byte[] data = new byte[bytes[0]];
      Array.Copy(bytes, 4, data, 0, data.Length);

      switch ((IntelRecordType)bytes[3])
      {
        case IntelRecordType.DATA:
          addData(m_nBaseAddress + nOffset, data);
          break;

        case IntelRecordType.END_OF_FILE:
          setEndOfFile();
          break;

        case IntelRecordType.EXT_SEGMENT_ADDR:
          checkAddressRecordLength(data, 2);
          // The segment base is the value times 16: 0x1200 gives 0x12000.
          m_nBaseAddress = (uint)((data[0] << 8) | data[1]) << 4;
          break;

        case IntelRecordType.EXT_LINEAR_ADDR:
          checkAddressRecordLength(data, 2);
          // The linear base is the upper 16 address bits: 0x0800 gives 0x08000000.
          m_nBaseAddress = (uint)((data[0] << 8) | data[1]) << 16;
          break;

        case IntelRecordType.START_SEGMENT_ADDR:
        case IntelRecordType.START_LINEAR_ADDR:
          // The start address of the program is not needed to load the data.
          checkAddressRecordLength(data, 4);
          break;

        default:
          throw (new FormatException("Unknown record type " + bytes[3] + "!"));
      }
    }

    private static void checkAddressRecordLength(byte[] a_data, int a_nLength)
    {
      if (a_nLength != a_data.Length)
      {
        throw (new FormatException("Wrong address record length!"));
      }
    }

    private uint m_nBaseAddress;
  }
}

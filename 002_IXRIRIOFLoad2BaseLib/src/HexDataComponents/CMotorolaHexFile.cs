/*
 * Parses Motorola S-records for CBaseHexFile; only 'S' followed by a digit marks a record, so
 * other lines, such as KEY=value lines, go to the meta data parser. Each record is checked for
 * length and checksum, its big-endian address is read with the width its type demands, and the
 * bytes between address and checksum become data. beginParsing resets m_nDataRecordCount so an S5
 * record is compared with this load's count; S7, S8 and S9 end the file.
 */
using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Motorola S-record file: "StCC[address][data]SS", where CC counts the bytes behind it and the
  /// sum of all bytes from CC to the checksum SS is 0xFF modulo 256.
  /// </summary>
  public class CMotorolaHexFile : CBaseHexFile
  {
    public CMotorolaHexFile(string a_strFileName)
      : base(a_strFileName)
    {
    }

    protected override void beginParsing()
    {
      m_nDataRecordCount = 0;
    }

    protected override bool isRecord(string a_strLine)
    {
      return ((a_strLine.Length > 1) && ('S' == a_strLine[0]) && char.IsDigit(a_strLine[1]));
    }

    protected override void parseRecord(string a_strLine)
    {
      // Unsupported digits such as 4 or 6 fail here, before the hex is decoded.
      MotorolaRecordType recordType = toRecordType(a_strLine[1]);
      byte[] bytes = hexToBytes(a_strLine.Substring(2));
      // The count byte covers address, data and checksum, so the record is one byte longer than
      // the count.
      if ((bytes.Length < 3) || (bytes.Length != bytes[0] + 1))
      {
        throw (new FormatException("Wrong record length!"));
      }

      byte nSum = 0;
      foreach (byte nByte in bytes)
      {
        nSum += nByte;
      }
      // The sum wraps modulo 256; 0xFF means the checksum is the ones' complement of the other
      // bytes' sum.
      if (0xFF != nSum)
      {
        throw (new FormatException("Wrong record checksum!"));
      }

      int nAddressLength = getAddressLength(recordType);
      if (bytes.Length < nAddressLength + 2)
      {
        throw (new FormatException("Wrong record length!"));
      }

      uint nAddress = 0;
      for (int ii = 0; ii < nAddressLength; ii++)
      {
        // For S2, address bytes 0x12 0x34 0x56 give 0x123456.
        nAddress = (nAddress << 8) | bytes[1 + ii];
      }
      byte[] data = new byte[bytes.Length - nAddressLength - 2];
      Array.Copy(bytes, 1 + nAddressLength, data, 0, data.Length);

      switch (recordType)
      {
        case MotorolaRecordType.S0_INFO:
          // The header text is not needed; meta data come as KEY=value lines.
          break;

        case MotorolaRecordType.S1_DATA_2BYTE_ADDR:
        case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
        case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
          m_nDataRecordCount++;
          addData(nAddress, data);
          break;

        case MotorolaRecordType.S5_COUNT:
          // The count sits in the 2-byte address field, so only the low 16 bits are compared:
          // 65537 records match 1.
          if (nAddress != (m_nDataRecordCount & 0xFFFF))
          {
            throw (new FormatException("The record count does not match!"));
          }
          break;

        default:
          // Only S7, S8 and S9 reach here; their start address is not used.
          setEndOfFile();
          break;
      }
    }

    /// <summary>
    /// Maps the digit behind 'S' to the record type (the enum values are ordinal positions).
    /// </summary>
    private static MotorolaRecordType toRecordType(char a_cDigit)
    {
      switch (a_cDigit)
      {
        case '0': return (MotorolaRecordType.S0_INFO);
        case '1': return (MotorolaRecordType.S1_DATA_2BYTE_ADDR);
        case '2': return (MotorolaRecordType.S2_DATA_3BYTE_ADDR);
        case '3': return (MotorolaRecordType.S3_DATA_4BYTE_ADDR);
        case '5': return (MotorolaRecordType.S5_COUNT);
        case '7': return (MotorolaRecordType.S7_END_4BYTE_ADDR);
        case '8': return (MotorolaRecordType.S8_END_3BYTE_ADDR);
        case '9': return (MotorolaRecordType.S9_END_2BYTE_ADDR);
        default: throw (new FormatException("Unknown record type S" + a_cDigit + "!"));
      }
    }

    private static int getAddressLength(MotorolaRecordType a_recordType)
    {
      switch (a_recordType)
      {
        case MotorolaRecordType.S2_DATA_3BYTE_ADDR:
        case MotorolaRecordType.S8_END_3BYTE_ADDR:
          return (3);
        case MotorolaRecordType.S3_DATA_4BYTE_ADDR:
        case MotorolaRecordType.S7_END_4BYTE_ADDR:
          return (4);
        default:
          return (2);
      }
    }

    private int m_nDataRecordCount;
  }
}

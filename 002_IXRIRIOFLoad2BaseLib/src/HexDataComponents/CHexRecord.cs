namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Defines possible record types of the intel hex records
  /// </summary>
  enum IntelRecordType
  {
    /// <summary>
    /// Values match the record type digits of the Intel hex format, so they can be cast straight
    /// from the parsed field.
    /// </summary>
    DATA = 0,
    END_OF_FILE = 1,
    EXT_SEGMENT_ADDR = 2,
    START_SEGMENT_ADDR = 3,
    EXT_LINEAR_ADDR = 4,
    START_LINEAR_ADDR = 5,
  };

  /// <summary>
  /// Defines possible record types of the motorola hex format
  /// </summary>
  enum MotorolaRecordType
  {
    /// <summary>
    /// Values are ordinal positions, not the S-record digits; S5 is 4 and S9 is 7, so a parsed
    /// digit needs mapping.
    /// </summary>
    S0_INFO = 0,
    S1_DATA_2BYTE_ADDR = 1,
    S2_DATA_3BYTE_ADDR = 2,
    S3_DATA_4BYTE_ADDR = 3,
    S5_COUNT = 4,
    S7_END_4BYTE_ADDR = 5,
    S8_END_3BYTE_ADDR = 6,
    S9_END_2BYTE_ADDR = 7
  };
}

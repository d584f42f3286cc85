using System;
using IXRIRIO.Common;

namespace IXRIRIO.FLoad2SspLib
{
  //! Description of firmware
  [System.Diagnostics.DebuggerDisplay("{startAddressHexString}-{endAddressHexString}")]
  public class CSspFirmwareDescription
  {
    // From Bootloader descriptor
    static internal readonly DateTime   INITIAL_DATE_TIME = new DateTime(2000, 1, 1);

    //! Empty firmware description
    public static CSspFirmwareDescription Empty
    {
      get
      {
        // Gives a fresh instance with a zeroed CRC each time; its start address and length are 0,
        // so isEmpty is true.
        return new CSspFirmwareDescription(0, 0, 0, 0, new byte[4], 0, DateTime.MinValue , 0);
      }
    }

    //! Number of firmware areas
    public byte areasCount { get; private set; }

    //! CRC32 of firmware checksum
    public byte[] crc { get; private set; }

    //! End address of firmware area
    public UInt32 endAddress
    {
      // Inclusive end, e.g. start 0x1000 and length 0x200 give 0x11FF; with length 0 the result
      // wraps below start, and for start 0 it wraps to 0xFFFFFFFF.
      get { return startAddress+length-1; }
    }

    //! End address of firmware area as hex string
    public string endAddressHexString
    {
      get { return CHexEncoding.toHexString(endAddress); }
    }

    //! Last update of firmware area
    public DateTime lastUpdate { get; internal set; }

    //! Firmware area length
    public UInt32 length { get; private set; }

    //! Start address of firmware area
    public UInt32 startAddress { get; private set; }

    //! Start address of firmware area as hex string
    public string startAddressHexString
    {
      get { return CHexEncoding.toHexString(startAddress); }
    }

    //! Firmware state
    public byte status { get; private set; }

    //! Update count of firmware
    public byte updateCount { get; internal set; }

    //! Firmware version
    public UInt16 version { get; private set; }

    //! Initializes a new instance of the CSspFirmwareDescription class
    /*!
     * \param a_nAreasCount Number of firmware areas
     * \param a_nVersion Firmware version
     * \param a_nStartAddress Start address of firmware area
     * \param a_nLength Firmware area length
     * \param a_nCRC CRC32 of firmware checksum
     * \param a_nStatus Firmware state (0=invalid, 1=valid, 2=flashing, 3=patching, 4=erasing)
     * \param a_lastUpdate Last update of firmware area
     * \param a_nUpdateCount Update count of firmware
     */
    public CSspFirmwareDescription(byte a_nAreasCount, ushort a_nVersion, uint a_nStartAddress, uint a_nLength, byte[] a_nCRC, byte a_nStatus, DateTime a_lastUpdate, byte a_nUpdateCount)
    {
      // Exactly 4 bytes are required; a null array throws NullReferenceException instead.
      if (a_nCRC.Length != 4) throw new ArgumentException("The crc must consists of 4 bytes!");
      areasCount = a_nAreasCount;
      version = a_nVersion;
      startAddress = a_nStartAddress;
      length = a_nLength;
      crc = a_nCRC;
      status = a_nStatus;
      lastUpdate = a_lastUpdate;
      updateCount = a_nUpdateCount;
      // Reverses the caller's array in place, since crc keeps a reference to it, so the caller
      // sees its bytes reversed too.
      Array.Reverse(crc);
    }

    //! Checks if firmware is empty
    /*!
     * \return true=firmware is empty; false, otherwise
     */
    public bool isEmpty
    {
      get { return (startAddress == 0) && (length == 0); }
    }

    /* Parsing of firmware description
     * 1  -> Number of firmware areas [1]
     * 2  -> Firmware Version [2]
     * 4  -> firmware start-address [4]
     * 4  -> firmware length [4]
     * 4  -> firmware CRC32 of checksum [4]
     * 1  -> firmware state (0=invalid, 1=valid, 2=flashing, 3=patching, 4=erasing) [1]
     * 4  -> Minutes since 1.1.2000 00:00 (or 0xFFFFFFFF == never updated) [4]
     * 1  -> Updatecounter [1]
     */
    //! Parses a firmware description
    public static CSspFirmwareDescription parse(
      string a_strAreasCount, 
      string a_strVersion,
      string a_strStartAddress, 
      string a_strLength, 
      string a_strCRC, 
      string a_strStatus,
      string a_strMinutesSinceFirstOfJanuary2000,
      string a_strUpdateCount)
    {
      DateTime lastUpdate = DateTime.MinValue;
      // All fields are parsed as decimal text; overflowing or malformed values throw
      // FormatException or OverflowException.
      UInt32 minutes = UInt32.Parse(a_strMinutesSinceFirstOfJanuary2000);

      // The value 0xFFFFFFFF means never updated, which is kept as DateTime.MinValue; e.g. 1440
      // gives 2000-01-02 00:00.
      if (minutes != UInt32.MaxValue)
      {
        lastUpdate = INITIAL_DATE_TIME.AddMinutes(minutes); // firmware update received by bootloader
      }
      return new CSspFirmwareDescription(
        byte.Parse(a_strAreasCount),
        ushort.Parse(a_strVersion),
        uint.Parse(a_strStartAddress),
        uint.Parse(a_strLength),
        CHexEncoding.getBytes(a_strCRC),
        byte.Parse(a_strStatus),
        lastUpdate,
        byte.Parse(a_strUpdateCount));
    }
  }
}

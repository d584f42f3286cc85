// Stand-in for an SSP bootloader device (not available here): a simulated device behind the SSP SCM
// (CSSPSCM2), with one main target and optionally a second one, each with its flash memory, bootloader
// info and firmware description table. It answers the $$BOOTLOADER_2nn_... parameters by doing the work
// on its flash.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SSPSCM2
{
  //! One firmware description of the description table (all fields 0xFF..: erased)
  public class CSimulatedFirmwareDescription
  {
    public byte areasCount = 0xFF;
    public ushort version = 0xFFFF;
    public uint startAddress = 0xFFFFFFFF;
    public uint length = 0xFFFFFFFF;
    public byte[] crc = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
    public byte state = 0xFF;
    public uint minutesSince2000 = 0xFFFFFFFF;
    public byte updateCounter = 0xFF;

    //! Gets the CRC as the bootloader stores it (least significant byte first)
    public uint crcValue
    {
      get { return BitConverter.ToUInt32(BitConverter.IsLittleEndian ? crc : reversed(crc), 0); }
    }

    private static byte[] reversed(byte[] a_bytes)
    {
      byte[] copy = (byte[])a_bytes.Clone();
      Array.Reverse(copy);
      return copy;
    }
  }

  //! One processor (target) of the device with its own flash and firmware descriptions
  public class CSimulatedSspTarget
  {
    public const int DESCRIPTIONS_COUNT = 4;

    public CSimulatedSspTarget(int a_nFirstFirmwareIndex, string a_strBootloaderId, string a_strCpuType, uint a_nStartAddress, uint a_nEndAddress, int a_nPageSize, int a_nSspDataLength)
    {
      firstFirmwareIndex = a_nFirstFirmwareIndex;
      bootloaderId = a_strBootloaderId;
      cpuType = a_strCpuType;
      startAddress = a_nStartAddress;
      endAddress = a_nEndAddress;
      pageSize = a_nPageSize;
      sspDataLength = a_nSspDataLength;
      bootloaderVersion = 520;
      deviceModel = "SIM-" + a_strCpuType;
      sspDeviceType = "1";
      crcAlgorithm = "CRC32";
      encryption = "NONE";
      flash = new byte[a_nEndAddress - a_nStartAddress + 1];
      descriptions = new CSimulatedFirmwareDescription[DESCRIPTIONS_COUNT];
      erase();
    }

    public int firstFirmwareIndex { get; private set; }
    public string bootloaderId { get; private set; }
    public string cpuType { get; private set; }
    public string deviceModel { get; set; }
    public string sspDeviceType { get; set; }
    public string crcAlgorithm { get; set; }
    public string encryption { get; set; }
    public ushort bootloaderVersion { get; set; }
    public uint startAddress { get; private set; }
    public uint endAddress { get; private set; }
    public int pageSize { get; private set; }
    public int sspDataLength { get; private set; }

    //! The flash memory from startAddress to endAddress
    public byte[] flash { get; private set; }

    //! The firmware description table, index firstFirmwareIndex first
    public CSimulatedFirmwareDescription[] descriptions { get; private set; }

    public bool ownsFirmwareIndex(int a_nFirmwareIndex)
    {
      return a_nFirmwareIndex >= firstFirmwareIndex && a_nFirmwareIndex < firstFirmwareIndex + DESCRIPTIONS_COUNT;
    }

    public bool containsArea(uint a_nAddress, uint a_nLength)
    {
      return a_nAddress >= startAddress && a_nLength <= flash.Length && (ulong)a_nAddress + a_nLength - 1 <= endAddress;
    }

    //! Reads flash bytes
    public byte[] readFlash(uint a_nAddress, int a_nLength)
    {
      byte[] data = new byte[a_nLength];
      Array.Copy(flash, a_nAddress - startAddress, data, 0, a_nLength);
      return data;
    }

    //! Programs flash bytes: like flash memory, programming can only clear bits (erased = 0xFF)
    public void programFlash(uint a_nAddress, byte[] a_data)
    {
      long nOffset = a_nAddress - startAddress;
      for (int i = 0; i < a_data.Length; i++)
      {
        flash[nOffset + i] &= a_data[i];
      }
    }

    //! Erases the pages holding the given area
    public void erasePages(uint a_nAddress, uint a_nLength)
    {
      long nFirst = (a_nAddress - startAddress) / pageSize * pageSize;
      long nEnd = Math.Min(flash.Length, ((long)(a_nAddress - startAddress) + a_nLength + pageSize - 1) / pageSize * pageSize);
      for (long i = nFirst; i < nEnd; i++)
      {
        flash[i] = 0xFF;
      }
    }

    //! Erases the whole flash and the description table
    public void erase()
    {
      for (int i = 0; i < flash.Length; i++)
      {
        flash[i] = 0xFF;
      }
      for (int i = 0; i < descriptions.Length; i++)
      {
        descriptions[i] = new CSimulatedFirmwareDescription();
      }
    }

    //! Calculates the CRC-32 of a flash area
    public uint calculateCrc(uint a_nAddress, uint a_nLength)
    {
      uint nCrc = 0xFFFFFFFF;
      long nOffset = a_nAddress - startAddress;
      for (long i = 0; i < a_nLength; i++)
      {
        nCrc ^= flash[nOffset + i];
        for (int nBit = 0; nBit < 8; nBit++)
        {
          nCrc = ((nCrc & 1) != 0) ? (0xEDB88320 ^ (nCrc >> 1)) : (nCrc >> 1);
        }
      }
      return nCrc ^ 0xFFFFFFFF;
    }
  }

  //! The simulated device on one port. Devices live as long as the process, shared by every SCM instance
  //! that connects to the same port.
  public class CSimulatedSspDevice
  {
    //! Milliseconds the device is away while it reboots
    public const int REBOOT_TIME_MS = 300;

    //! Milliseconds a CRC calculation takes
    public const int CRC_CALCULATION_TIME_MS = 30;

    private const string PREFIX = "$$BOOTLOADER_";
    private static Dictionary<string, CSimulatedSspDevice> m_devices = new Dictionary<string, CSimulatedSspDevice>(StringComparer.OrdinalIgnoreCase);

    private object m_lock = new object();
    private CSimulatedSspTarget[] m_targets;
    private CSimulatedSspTarget m_currentTarget;
    private int m_nFirmwareIndex = 1;
    private uint m_nAddress;
    private bool m_bApplicationRunning;
    private DateTime m_rebootEndTime = DateTime.MinValue;
    private DateTime m_crcReadyTime = DateTime.MinValue;
    private byte m_nCrcResult;

    //! Creates a device: in its bootloader, flash erased; the second target is optional
    public CSimulatedSspDevice(bool a_bWithSecondTarget)
    {
      List<CSimulatedSspTarget> targets = new List<CSimulatedSspTarget>();
      targets.Add(new CSimulatedSspTarget(1, "SSP-MAIN", "CPU-A", 0x00004000, 0x0003FFFF, 256, 128));
      if (a_bWithSecondTarget)
      {
        targets.Add(new CSimulatedSspTarget(1 + CSimulatedSspTarget.DESCRIPTIONS_COUNT, "SSP-AUX", "CPU-B", 0x00100000, 0x0011FFFF, 128, 64));
      }
      m_targets = targets.ToArray();
      m_currentTarget = m_targets[0];
    }

    //! Gets the device on a port; a device with one target is created on first use
    public static CSimulatedSspDevice getDevice(string a_strPort)
    {
      lock (m_devices)
      {
        CSimulatedSspDevice device;
        if (!m_devices.TryGetValue(a_strPort, out device))
        {
          device = new CSimulatedSspDevice(false);
          m_devices.Add(a_strPort, device);
        }
        return device;
      }
    }

    //! Puts a new device on a port (replacing the one there)
    public static CSimulatedSspDevice create(string a_strPort, bool a_bWithSecondTarget)
    {
      lock (m_devices)
      {
        CSimulatedSspDevice device = new CSimulatedSspDevice(a_bWithSecondTarget);
        m_devices[a_strPort] = device;
        return device;
      }
    }

    //! Gets the ports with a device
    public static string[] ports
    {
      get
      {
        lock (m_devices)
        {
          return new List<string>(m_devices.Keys).ToArray();
        }
      }
    }

    public CSimulatedSspTarget[] targets
    {
      get { return m_targets; }
    }

    //! Gets whether the bootloader answers (not rebooting, no application running)
    public bool isInBootloader
    {
      get { lock (m_lock) { return !isRebooting && !m_bApplicationRunning; } }
    }

    //! Gets whether the application runs
    public bool isApplicationRunning
    {
      get { lock (m_lock) { return !isRebooting && m_bApplicationRunning; } }
    }

    private bool isRebooting
    {
      get { return DateTime.Now < m_rebootEndTime; }
    }

    //! Starts the application, as after power-on with a valid firmware
    public void startApplication()
    {
      lock (m_lock)
      {
        m_bApplicationRunning = true;
      }
    }

    //! Reads one parameter; returns the error and sets the data or the error text
    internal RWParameterErrorEnum read(string a_strId, out string a_strData, out string a_strErrorText)
    {
      a_strData = null;
      lock (m_lock)
      {
        RWParameterErrorEnum error = checkAvailable(a_strId, out a_strErrorText);
        if (error != RWParameterErrorEnum.NoError)
        {
          return error;
        }

        CSimulatedSspTarget target = m_currentTarget;
        CSimulatedFirmwareDescription description = currentDescription;
        switch (a_strId.Substring(PREFIX.Length))
        {
          case "213_BOOTLOADER_VERSION": a_strData = toText(target.bootloaderVersion); break;
          case "216_CPU_TYPE": a_strData = target.cpuType; break;
          case "216_CRC_ALGORITHM": a_strData = target.crcAlgorithm; break;
          case "216_DEVICE_MODEL": a_strData = target.deviceModel; break;
          case "216_DEVICE_TYPE": a_strData = target.bootloaderId; break;
          case "216_ENCRYPTION": a_strData = target.encryption; break;
          case "216_END_ADDR": a_strData = toText(target.endAddress); break;
          case "216_PAGE_SIZE": a_strData = toText(target.pageSize); break;
          case "216_SSP_DATA_LENGTH": a_strData = toText(target.sspDataLength); break;
          case "216_SSP_DEVICE_TYPE": a_strData = target.sspDeviceType; break;
          case "216_START_ADDR": a_strData = toText(target.startAddress); break;
          case "217_FIRMWARE_INDEX": a_strData = toText(m_nFirmwareIndex); break;
          case "217_FIRMWARE_COUNT": a_strData = toText(description.areasCount); break;
          case "217_FIRMWARE_VERSION": a_strData = toText(description.version); break;
          case "217_FIRMWARE_STARTADDR": a_strData = toText(description.startAddress); break;
          case "217_FIRMWARE_LENGTH": a_strData = toText(description.length); break;
          case "217_FIRMWARE_CRC": a_strData = toHex(description.crc); break;
          case "217_FIRMWARE_STATE": a_strData = toText(description.state); break;
          case "217_FIRMWARE_MINUTES_SINCE_1_1_2000": a_strData = toText(description.minutesSince2000); break;
          case "217_FIRMWARE_UPDATE_COUNTER": a_strData = toText(description.updateCounter); break;
          case "218_ADDR": a_strData = toText(m_nAddress); break;
          case "218_RW_FIRMWARE_DATA":
            {
              int nLength = (int)Math.Min((ulong)target.sspDataLength, (ulong)target.endAddress - m_nAddress + 1);
              if (!target.containsArea(m_nAddress, (uint)nLength))
              {
                a_strErrorText = "Address out of the flash range";
                return RWParameterErrorEnum.DATA;
              }
              a_strData = toHex(target.readFlash(m_nAddress, nLength));
              m_nAddress += (uint)nLength;
              break;
            }
          case "219_CRC_STATUS": a_strData = toText(DateTime.Now < m_crcReadyTime ? (byte)2 : m_nCrcResult); break;
          case "222_TARGET_ID_LIST":
            {
              byte[] targetIds = new byte[m_targets.Length];
              for (int i = 0; i < m_targets.Length; i++)
              {
                targetIds[i] = (byte)m_targets[i].firstFirmwareIndex;
              }
              a_strData = toHex(targetIds);
              break;
            }
          default:
            a_strErrorText = "Parameter " + a_strId + " cannot be read";
            return RWParameterErrorEnum.DATA;
        }
        return RWParameterErrorEnum.NoError;
      }
    }

    //! Writes one parameter; returns the error and sets the error text
    internal RWParameterErrorEnum write(string a_strId, string a_strData, out string a_strErrorText)
    {
      lock (m_lock)
      {
        RWParameterErrorEnum error = checkAvailable(a_strId, out a_strErrorText);
        if (error != RWParameterErrorEnum.NoError)
        {
          return error;
        }

        try
        {
          return writeAvailable(a_strId.Substring(PREFIX.Length), a_strData, out a_strErrorText);
        }
        catch (Exception ex)
        {
          if (!(ex is FormatException || ex is OverflowException || ex is ArgumentNullException))
          {
            throw;
          }
          a_strErrorText = "Invalid value for " + a_strId + ": " + ex.Message;
          return RWParameterErrorEnum.DATA;
        }
      }
    }

    private RWParameterErrorEnum writeAvailable(string a_strCommand, string a_strData, out string a_strErrorText)
    {
      a_strErrorText = null;
      CSimulatedSspTarget target = m_currentTarget;
      CSimulatedFirmwareDescription description = currentDescription;
      switch (a_strCommand)
      {
        case "215_START_APP":
          {
            CSimulatedFirmwareDescription mainDescription = m_targets[0].descriptions[0];
            if (mainDescription.state != 1)
            {
              a_strErrorText = "No valid application";
              return RWParameterErrorEnum.DATA;
            }
            m_bApplicationRunning = true;
            break;
          }
        case "216_CLEAR_ALL":
          target.erase();
          break;
        case "217_FIRMWARE_INDEX":
          {
            int nIndex = int.Parse(a_strData, CultureInfo.InvariantCulture);
            CSimulatedSspTarget owner = Array.Find(m_targets, t => t.ownsFirmwareIndex(nIndex));
            if (owner == null)
            {
              a_strErrorText = "No firmware description " + nIndex;
              return RWParameterErrorEnum.DATA;
            }
            m_nFirmwareIndex = nIndex;
            m_currentTarget = owner;
            break;
          }
        case "217_FIRMWARE_COUNT": description.areasCount = byte.Parse(a_strData, CultureInfo.InvariantCulture); break;
        case "217_FIRMWARE_VERSION": description.version = ushort.Parse(a_strData, CultureInfo.InvariantCulture); break;
        case "217_FIRMWARE_STARTADDR": description.startAddress = uint.Parse(a_strData, CultureInfo.InvariantCulture); break;
        case "217_FIRMWARE_LENGTH": description.length = uint.Parse(a_strData, CultureInfo.InvariantCulture); break;
        case "217_FIRMWARE_CRC":
          {
            byte[] crc = fromHex(a_strData);
            if (crc.Length != 4)
            {
              a_strErrorText = "The CRC must have 4 bytes";
              return RWParameterErrorEnum.DATA;
            }
            description.crc = crc;
            break;
          }
        case "217_FIRMWARE_STATE":
          {
            byte nState = byte.Parse(a_strData, CultureInfo.InvariantCulture);
            // entering the flashing state erases the firmware area
            if (nState == 2)
            {
              if (!target.containsArea(description.startAddress, description.length))
              {
                a_strErrorText = "Firmware area out of the flash range";
                return RWParameterErrorEnum.DATA;
              }
              target.erasePages(description.startAddress, description.length);
            }
            description.state = nState;
            break;
          }
        case "217_FIRMWARE_MINUTES_SINCE_1_1_2000": description.minutesSince2000 = uint.Parse(a_strData, CultureInfo.InvariantCulture); break;
        case "217_FIRMWARE_UPDATE_COUNTER": description.updateCounter = byte.Parse(a_strData, CultureInfo.InvariantCulture); break;
        case "218_ADDR":
          {
            uint nAddress = uint.Parse(a_strData, CultureInfo.InvariantCulture);
            if (!target.containsArea(nAddress, 1))
            {
              a_strErrorText = "Address out of the flash range";
              return RWParameterErrorEnum.DATA;
            }
            m_nAddress = nAddress;
            break;
          }
        case "218_RW_FIRMWARE_DATA":
          {
            byte[] data = fromHex(a_strData);
            if (data.Length > target.sspDataLength || !target.containsArea(m_nAddress, (uint)data.Length))
            {
              a_strErrorText = "Data block out of the flash range or too long";
              return RWParameterErrorEnum.DATA;
            }
            target.programFlash(m_nAddress, data);
            m_nAddress += (uint)data.Length;
            break;
          }
        case "219_START_FIRMWARE_CRC":
          {
            int nIndex = int.Parse(a_strData, CultureInfo.InvariantCulture);
            CSimulatedSspTarget owner = Array.Find(m_targets, t => t.ownsFirmwareIndex(nIndex));
            if (owner == null)
            {
              a_strErrorText = "No firmware description " + nIndex;
              return RWParameterErrorEnum.DATA;
            }
            CSimulatedFirmwareDescription crcDescription = owner.descriptions[nIndex - owner.firstFirmwareIndex];
            bool bMatches = owner.containsArea(crcDescription.startAddress, crcDescription.length)
              && owner.calculateCrc(crcDescription.startAddress, crcDescription.length) == crcDescription.crcValue;
            m_nCrcResult = (byte)(bMatches ? 0 : 1);
            // a firmware with a wrong checksum is no longer valid
            if (!bMatches && crcDescription.state == 1)
            {
              crcDescription.state = 0;
            }
            m_crcReadyTime = DateTime.Now.AddMilliseconds(CRC_CALCULATION_TIME_MS);
            break;
          }
        case "220_REBOOT_DEVICE":
          m_bApplicationRunning = false;
          m_rebootEndTime = DateTime.Now.AddMilliseconds(REBOOT_TIME_MS);
          m_currentTarget = m_targets[0];
          m_nFirmwareIndex = 1;
          break;
        default:
          a_strErrorText = "Parameter $$BOOTLOADER_" + a_strCommand + " cannot be written";
          return RWParameterErrorEnum.DATA;
      }
      return RWParameterErrorEnum.NoError;
    }

    //! While the device reboots nothing answers; the application only knows the reboot command
    private RWParameterErrorEnum checkAvailable(string a_strId, out string a_strErrorText)
    {
      a_strErrorText = null;
      if (isRebooting)
      {
        a_strErrorText = "No answer from the device";
        return RWParameterErrorEnum.Timeout;
      }
      if (a_strId == null || !a_strId.StartsWith(PREFIX, StringComparison.Ordinal))
      {
        a_strErrorText = "Unknown parameter " + a_strId;
        return RWParameterErrorEnum.DATA;
      }
      if (m_bApplicationRunning && a_strId != PREFIX + "220_REBOOT_DEVICE")
      {
        a_strErrorText = "The application does not know " + a_strId;
        return RWParameterErrorEnum.DATA;
      }
      return RWParameterErrorEnum.NoError;
    }

    private CSimulatedFirmwareDescription currentDescription
    {
      get { return m_currentTarget.descriptions[m_nFirmwareIndex - m_currentTarget.firstFirmwareIndex]; }
    }

    private static string toText(long a_nValue)
    {
      return a_nValue.ToString(CultureInfo.InvariantCulture);
    }

    private static string toHex(byte[] a_bytes)
    {
      StringBuilder builder = new StringBuilder(a_bytes.Length * 2);
      foreach (byte nByte in a_bytes)
      {
        builder.Append(nByte.ToString("X2"));
      }
      return builder.ToString();
    }

    private static byte[] fromHex(string a_strHex)
    {
      if (a_strHex == null || a_strHex.Length % 2 != 0)
      {
        throw new FormatException("Hex data with an odd number of digits");
      }
      byte[] bytes = new byte[a_strHex.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
      {
        bytes[i] = byte.Parse(a_strHex.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
      }
      return bytes;
    }
  }
}

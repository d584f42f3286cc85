// Stand-in for a device running the legacy serial bootloader: its flash memory, device description,
// baud rate, firmware version and compatibility code. CSeggerScm2 sends it the bootloader commands.
using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIO.FLoad2SeggerLib.DeviceFunctions;

namespace IXRIRIO.SeggerScm2
{
    /// <summary>
    /// A simulated legacy bootloader on one serial port. Each command (numbered like the
    /// $$BOOTLOADER_nn parameters) is worked on the flash and leaves the device's answer in its send
    /// buffer, which the SCM reads. The device syncs to the host's baud rate on the first command
    /// after power-on and keeps it until a baud rate change or the next power-on; it answers only
    /// frames with odd parity.
    /// </summary>
    public class CSimulatedLegacyBootloader
    {
        internal enum ECommand
        {
            Description, Clear, Write, Validate, BlanknessCheck, StartChecksum, ChecksumPortion, StartApplication, Read, FirmwareVersion, BaudRate, CompatibilityCode
        }

        public const byte ACK = 0x06;
        public const byte NAK = 0x15;
        public const byte NOT_SUPPORTED = 0x90;
        private static readonly int[] BAUD_RATES = { 9600, 19200, 38400, 57600, 115200 };

        private struct TWrittenBlock
        {
            public uint nAddress;
            public int nLength;
            public ushort nChecksum;
        }

        private readonly List<byte> m_sendBuffer = new List<byte>();
        private readonly List<TWrittenBlock> m_writtenBlocks = new List<TWrittenBlock>();
        private byte[] m_flash;
        private int m_nBaudRate;
        private int m_nPendingBaudRate;
        private ushort m_nChecksum;
        private ushort m_nFirmwareVersion = 0xFFFF;
        private ushort m_nFirmwareSubVersion = 0xFFFF;

        public CSimulatedLegacyBootloader(uint a_nStartAddress, int a_nFlashSize)
        {
            startAddress = a_nStartAddress;
            m_flash = new byte[a_nFlashSize];
            eraseFlash();
            bootloaderVersion = 2;
            cpuDescription = "ARM7TDMI";
            bootloaderString = "LEGACY_BL";
            maxBaudRate = 115200;
            compatibilityCode = 100;
            isPowered = true;
            commandsUntilPowerLoss = -1;
        }

        #region Properties
        public int bootloaderVersion { get; set; }
        public string cpuDescription { get; set; }
        public string bootloaderString { get; set; }
        public uint startAddress { get; private set; }
        public uint endAddress { get { return startAddress + (uint)m_flash.Length - 1; } }
        public int maxBaudRate { get; set; }

        /// <summary>
        /// The lowest firmware version (e.g. 105 for 1.05) this hardware runs.
        /// </summary>
        public ushort compatibilityCode { get; set; }

        /// <summary>
        /// The flash of the firmware area, from startAddress on.
        /// </summary>
        public byte[] flash { get { return m_flash; } }

        public bool isPowered { get; private set; }
        public bool isApplicationRunning { get; private set; }

        /// <summary>
        /// The baud rate the device listens at; 0 while it waits to sync to the host.
        /// </summary>
        public int baudRate { get { return m_nBaudRate; } }

        /// <summary>
        /// Stored firmware version text as the bootloader holds it ("version.subversion"), null when unset.
        /// </summary>
        public string firmwareVersion
        {
            get { return m_nFirmwareVersion == 0xFFFF ? null : m_nFirmwareVersion + "." + m_nFirmwareSubVersion; }
        }

        /// <summary>
        /// Time the device takes for each command, in milliseconds.
        /// </summary>
        public int commandDurationMs { get; set; }

        /// <summary>
        /// The device loses power after this many further commands; -1 = never.
        /// </summary>
        public int commandsUntilPowerLoss { get; set; }
        #endregion

        public void powerOff()
        {
            lock (this)
            {
                isPowered = false;
            }
        }

        /// <summary>
        /// Power-on reset: the bootloader starts, waits to sync to the host's baud rate.
        /// </summary>
        public void powerOn()
        {
            lock (this)
            {
                isPowered = true;
                isApplicationRunning = false;
                m_nBaudRate = 0;
                m_nPendingBaudRate = 0;
                m_sendBuffer.Clear();
            }
        }

        /// <summary>
        /// True when a frame sent with these line settings reaches the bootloader.
        /// </summary>
        internal bool isListening(int a_nBaudRate, string a_strParity)
        {
            lock (this)
            {
                if (!isPowered || isApplicationRunning || !String.Equals(a_strParity, "Odd", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                if (m_nBaudRate == 0 && Array.IndexOf(BAUD_RATES, a_nBaudRate) >= 0)
                {
                    m_nBaudRate = a_nBaudRate;
                }
                return m_nBaudRate == a_nBaudRate;
            }
        }

        /// <summary>
        /// Works one command and puts its answer into the send buffer.
        /// </summary>
        internal void command(ECommand a_command, byte[] a_payload)
        {
            lock (this)
            {
                if (commandDurationMs > 0)
                {
                    System.Threading.Thread.Sleep(commandDurationMs);
                }
                m_sendBuffer.Clear();
                switch (a_command)
                {
                    case ECommand.Description:
                        m_sendBuffer.AddRange(getDescription());
                        break;
                    case ECommand.Clear:
                        eraseFlash();
                        m_sendBuffer.Add(ACK);
                        m_sendBuffer.AddRange(getBlanknessResult());
                        break;
                    case ECommand.Write:
                        m_sendBuffer.Add(writeFlash(BitConverter.ToUInt32(a_payload, 0), a_payload, 4, a_payload.Length - 4) ? ACK : NAK);
                        break;
                    case ECommand.Validate:
                        m_sendBuffer.Add(isFirmwareValid() ? ACK : NAK);
                        break;
                    case ECommand.BlanknessCheck:
                        m_sendBuffer.Add(ACK);
                        m_sendBuffer.AddRange(getBlanknessResult());
                        break;
                    case ECommand.StartChecksum:
                        m_nChecksum = CSeggerChecksum.START_VALUE;
                        m_sendBuffer.Add(ACK);
                        m_sendBuffer.AddRange(BitConverter.GetBytes((uint)m_nChecksum));
                        break;
                    case ECommand.ChecksumPortion:
                        addChecksumPortion(BitConverter.ToUInt32(a_payload, 0), BitConverter.ToInt32(a_payload, 4));
                        break;
                    case ECommand.StartApplication:
                        // The bootloader jumps to a valid application and stops answering.
                        isApplicationRunning = isFirmwareValid();
                        break;
                    case ECommand.Read:
                        readFlash(BitConverter.ToUInt32(a_payload, 0), a_payload[4]);
                        break;
                    case ECommand.FirmwareVersion:
                        if (a_payload.Length >= 4)
                        {
                            m_nFirmwareVersion = BitConverter.ToUInt16(a_payload, 0);
                            m_nFirmwareSubVersion = BitConverter.ToUInt16(a_payload, 2);
                        }
                        m_sendBuffer.AddRange(BitConverter.GetBytes(m_nFirmwareVersion));
                        m_sendBuffer.AddRange(BitConverter.GetBytes(m_nFirmwareSubVersion));
                        break;
                    case ECommand.BaudRate:
                        requestBaudRate(BitConverter.ToInt32(a_payload, 0));
                        break;
                    case ECommand.CompatibilityCode:
                        ushort nCode = BitConverter.ToUInt16(a_payload, 0);
                        if (nCode < compatibilityCode)
                        {
                            m_sendBuffer.Add(NOT_SUPPORTED);
                        }
                        else
                        {
                            m_sendBuffer.AddRange(BitConverter.GetBytes(compatibilityCode));
                        }
                        break;
                }
                if (commandsUntilPowerLoss > 0 && --commandsUntilPowerLoss == 0)
                {
                    powerOff();
                    commandsUntilPowerLoss = -1;
                }
            }
        }

        /// <summary>
        /// Takes up to a_nCount bytes (all for -1) of the answer. A pending baud rate change takes
        /// effect once the answer has been sent.
        /// </summary>
        internal byte[] receive(int a_nCount)
        {
            lock (this)
            {
                int nCount = (a_nCount < 0 || a_nCount > m_sendBuffer.Count) ? m_sendBuffer.Count : a_nCount;
                byte[] answer = m_sendBuffer.GetRange(0, nCount).ToArray();
                m_sendBuffer.RemoveRange(0, nCount);
                if (m_sendBuffer.Count == 0 && m_nPendingBaudRate != 0)
                {
                    m_nBaudRate = m_nPendingBaudRate;
                    m_nPendingBaudRate = 0;
                }
                return answer;
            }
        }

        private byte[] getDescription()
        {
            List<byte> description = new List<byte>();
            description.Add(0x00);
            description.AddRange(BitConverter.GetBytes(bootloaderVersion));
            description.Add((byte)cpuDescription.Length);
            description.AddRange(Encoding.ASCII.GetBytes(cpuDescription));
            description.Add((byte)bootloaderString.Length);
            description.AddRange(Encoding.ASCII.GetBytes(bootloaderString));
            description.AddRange(BitConverter.GetBytes(startAddress));
            description.AddRange(BitConverter.GetBytes((uint)m_flash.Length));
            return description.ToArray();
        }

        /// <summary>
        /// Erases the firmware area and the stored firmware version.
        /// </summary>
        private void eraseFlash()
        {
            for (int i = 0; i < m_flash.Length; i++)
            {
                m_flash[i] = 0xFF;
            }
            m_writtenBlocks.Clear();
            m_nFirmwareVersion = 0xFFFF;
            m_nFirmwareSubVersion = 0xFFFF;
        }

        /// <summary>
        /// Empty when the area is blank, else the address of the first programmed byte.
        /// </summary>
        private byte[] getBlanknessResult()
        {
            int nIndex = Array.FindIndex(m_flash, a_nByte => a_nByte != 0xFF);
            return nIndex < 0 ? new byte[0] : BitConverter.GetBytes(startAddress + (uint)nIndex);
        }

        /// <summary>
        /// Programming only clears bits: a byte that needs a bit set again fails, as does an address
        /// outside the area. The checksum of what arrived is kept for the validation.
        /// </summary>
        private bool writeFlash(uint a_nAddress, byte[] a_data, int a_nOffset, int a_nCount)
        {
            if (!isInRange(a_nAddress, a_nCount))
            {
                return false;
            }
            int nFlashIndex = (int)(a_nAddress - startAddress);
            for (int i = 0; i < a_nCount; i++)
            {
                if ((m_flash[nFlashIndex + i] & a_data[a_nOffset + i]) != a_data[a_nOffset + i])
                {
                    return false;
                }
            }
            Array.Copy(a_data, a_nOffset, m_flash, nFlashIndex, a_nCount);
            m_writtenBlocks.Add(new TWrittenBlock { nAddress = a_nAddress, nLength = a_nCount, nChecksum = CSeggerChecksum.calculate(CSeggerChecksum.START_VALUE, a_data, a_nOffset, a_nCount) });
            return true;
        }

        /// <summary>
        /// Valid when firmware was written and every written block still holds what arrived.
        /// </summary>
        private bool isFirmwareValid()
        {
            if (m_writtenBlocks.Count == 0)
            {
                return false;
            }
            foreach (TWrittenBlock block in m_writtenBlocks)
            {
                if (CSeggerChecksum.calculate(CSeggerChecksum.START_VALUE, m_flash, (int)(block.nAddress - startAddress), block.nLength) != block.nChecksum)
                {
                    return false;
                }
            }
            return true;
        }

        private void addChecksumPortion(uint a_nAddress, int a_nLength)
        {
            if (!isInRange(a_nAddress, a_nLength))
            {
                m_sendBuffer.Add(NAK);
                return;
            }
            m_nChecksum = CSeggerChecksum.calculate(m_nChecksum, m_flash, (int)(a_nAddress - startAddress), a_nLength);
            m_sendBuffer.Add(ACK);
            m_sendBuffer.AddRange(BitConverter.GetBytes((uint)m_nChecksum));
        }

        /// <summary>
        /// Answer: command, address, length, then the data; NAK for a range outside the area.
        /// </summary>
        private void readFlash(uint a_nAddress, byte a_nLength)
        {
            if (a_nLength == 0 || !isInRange(a_nAddress, a_nLength))
            {
                m_sendBuffer.Add(NAK);
                return;
            }
            m_sendBuffer.Add(0x08);
            m_sendBuffer.AddRange(BitConverter.GetBytes(a_nAddress));
            m_sendBuffer.Add(a_nLength);
            byte[] data = new byte[a_nLength];
            Array.Copy(m_flash, (int)(a_nAddress - startAddress), data, 0, a_nLength);
            m_sendBuffer.AddRange(data);
        }

        /// <summary>
        /// Answers the highest rate it supports up to the requested one, and switches to it after
        /// the answer.
        /// </summary>
        private void requestBaudRate(int a_nRequestedBaudRate)
        {
            int nBaudRate = 0;
            foreach (int nSupported in BAUD_RATES)
            {
                if (nSupported <= a_nRequestedBaudRate && nSupported <= maxBaudRate)
                {
                    nBaudRate = nSupported;
                }
            }
            if (nBaudRate == 0)
            {
                m_sendBuffer.Add(NOT_SUPPORTED);
                return;
            }
            m_sendBuffer.AddRange(BitConverter.GetBytes(nBaudRate));
            m_nPendingBaudRate = nBaudRate;
        }

        private bool isInRange(uint a_nAddress, int a_nLength)
        {
            return a_nLength >= 0 && a_nAddress >= startAddress && (ulong)a_nAddress + (ulong)a_nLength - 1 <= endAddress;
        }
    }
}

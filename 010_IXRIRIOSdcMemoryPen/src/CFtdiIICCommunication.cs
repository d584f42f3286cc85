/*
 * Drives an I2C bus through an FTDI USB adapter, using the D2XX functions wrapped by
 * CFT232RPInvoke, so the memory pen classes can send start and stop conditions, single bytes and
 * block reads. openConnection finds and configures the adapter, checks that it answers two probe
 * commands with the expected echo and that the pen answers, and stores the handle in m_hDevice,
 * which every other method uses. Callers then frame each transfer as sendStart, one or more
 * sendByte calls, optionally receiveBytes, then sendStop. The start and stop sequences are built
 * once in the static constructor and shared by all instances, and data bytes are bit-inverted on
 * the way out and on the way in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BasicSerialComm;

namespace IXRIRIO.SdcMemoryPen
{
    class CFtdiIICCommunication: IIICCommunication
    {
        /// <summary>
        /// Handle returned by FT_Open, IntPtr.Zero while closed; openConnection sets it, and
        /// closeConnection or a failed open resets it to zero.
        /// </summary>
        IntPtr m_hDevice = IntPtr.Zero;
        /// <summary>
        /// Passed to FT_SetTimeouts as both the read and the write timeout, so a blocking FT_Read
        /// in sendByte or receiveBytesInternal waits at most this many milliseconds.
        /// </summary>
        const uint TIMEOUT = 50000;
        /// <summary>
        /// Used twice: as the count of repeated three-byte groups in the start and stop sequences,
        /// and as the 20 ms pause in openConnection, so changing it affects both.
        /// </summary>
        const int COMMAND_REPEAT = 20;

        /// <summary>
        /// Built by the static constructor as 41 three-byte groups (123 bytes) and written whole by
        /// sendStart.
        /// </summary>
        static byte[] m_nStartCommandBytes;
        /// <summary>
        /// Built by the static constructor as 60 three-byte groups (180 bytes) and written whole by
        /// sendStop.
        /// </summary>
        static byte[] m_nStopCommandBytes;
        /// <summary>
        /// Largest chunk that receiveBytes hands to receiveBytesInternal. Its byte value 128 (0x80)
        /// also leads every group in the start and stop sequences, so changing it alters those
        /// sequences as well.
        /// </summary>
        const int BLOCK_READ_SIZE = 128;

        /// <summary>
        /// a_strConnection is read as three characters followed by a zero-based index among
        /// matching adapters. For "USB1", nPort is 1: the first match decrements it to 0 and the
        /// second match is opened. A string shorter than four characters, or with a non-numeric
        /// tail, makes Substring or int.Parse throw before any device is touched.
        /// </summary>
        public void openConnection(string a_strConnection)
        {
            int nPort = int.Parse(a_strConnection.Substring(3));
            int nId = -1;

            uint nNumDevs = 0;
            // The indexes i used below refer to the device list built by this call, and FT_Open
            // takes the same index.
            if (CFT232RPInvoke.FT_CreateDeviceInfoList(out nNumDevs) != CFT232RPInvoke.FT_STATUS.FT_OK)
            {
                throw new Exception(rm.getString("strUnableToOpenConnection"));
            }
            // Holds the type of the last queried entry. Because the loop breaks right after a
            // match, it ends up as the type of the chosen adapter and is checked after opening.
            uint nDeviceType = UInt32.MaxValue;
            for (int i = 0; i < nNumDevs; i++)
            {
                uint flags, ID, LocId, reserved;
                StringBuilder sbSerial = new StringBuilder(128);
                StringBuilder sbDescription = new StringBuilder(128);

                if (CFT232RPInvoke.FT_GetDeviceInfoDetail((uint)i, out flags, out nDeviceType, out ID, out LocId, sbSerial, sbDescription, out reserved) == CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    // An entry matches only when its description equals this text, ignoring case,
                    // and it reports exactly this ID. Other devices are skipped and do not count
                    // toward nPort.
                    if ((sbDescription.ToString().ToUpperInvariant() == "IXRIRIO USB ADAPTER") && (ID == 0x0403b4f3))
                    {
                        if (nPort == 0)
                        {
                            nId = i;
                            break;
                        }
                        nPort--;
                    }
                }
            }

            // If no adapter matched, nId is still -1 and no device is opened.
            if (nId < 0)
            {
                throw new Exception(rm.getString("strUnableToOpenConnection"));
            }
            if (CFT232RPInvoke.FT_Open(nId, out m_hDevice) != CFT232RPInvoke.FT_STATUS.FT_OK)
            {
                throw new Exception(rm.getString("strUnableToOpenConnection"));
            }
            // Every failure from here on goes through the catch below, which puts the chip back
            // into bit mode 0, resets and closes it, and clears m_hDevice before rethrowing.
            try
            {
                // The device type found during enumeration must be 8; any other type is closed
                // again through the catch.
                if (nDeviceType != 8)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                // Bit mode 0 and a reset come first, then the device is closed and reopened by the
                // same index, so configuration starts from a freshly opened handle.
                if (CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0x00, 0x00) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                if (CFT232RPInvoke.FT_ResetDevice(m_hDevice) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                if (CFT232RPInvoke.FT_Close(m_hDevice) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                if (CFT232RPInvoke.FT_Open(nId, out m_hDevice) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                uint nDataLength;
                // Bytes already waiting are read and thrown away so later replies are not mixed
                // with stale data; a failing status here is ignored.
                if (CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nDataLength) == CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    if (nDataLength > 0)
                    {
                        byte[] pDataInfo = new byte[nDataLength];
                        CFT232RPInvoke.FT_Read(m_hDevice, pDataInfo, nDataLength, out nDataLength);
                    }
                }
                // Transfer sizes, special characters, timeouts and latency are all set before the
                // bit mode, and each failure aborts the open.
                if (CFT232RPInvoke.FT_SetUSBParameters(m_hDevice, 65536, 65536) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                if (CFT232RPInvoke.FT_SetChars(m_hDevice, 0, 0, 0, 0) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                if (CFT232RPInvoke.FT_SetTimeouts(m_hDevice, TIMEOUT, TIMEOUT) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                if (CFT232RPInvoke.FT_SetLatencyTimer(m_hDevice, 16) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                // Mode 0 is set first, then mode 0x02 with mask 0; the probes and command bytes
                // below are sent in that mode.
                if (CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0x00, 0x00) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                if (CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0x00, 0x02) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    throw new Exception(rm.getString("strUnableToOpenConnection"));
                }
                // Both probes must succeed, in this order; each one writes a byte and needs the
                // reply pattern checked in testWithBadCommand.
                testWithBadCommand(0xaa);
                testWithBadCommand(0xab);
                {
                    //reset
                    byte[] pCommand = new byte[3] { 0x8a, 0x97, 0x8d };
                    if (CFT232RPInvoke.FT_Write(m_hDevice, pCommand, (uint)pCommand.Length, out nDataLength) != CFT232RPInvoke.FT_STATUS.FT_OK)
                    {
                        throw new Exception(rm.getString("strUnableToOpenConnection"));
                    }
                }
                //Configure pins as output
                {
                    byte[] pCommand = new byte[9] { 0x82, 0x00, 0x02, 0x80, 0x00, 0x03, 0x86, 0x95, 0x00 };
                    if (CFT232RPInvoke.FT_Write(m_hDevice, pCommand, (uint)pCommand.Length, out nDataLength) != CFT232RPInvoke.FT_STATUS.FT_OK)
                    {
                        throw new Exception(rm.getString("strUnableToOpenConnection"));
                    }
                }
                // Waits COMMAND_REPEAT (20) milliseconds before the check command is written.
                Thread.Sleep(COMMAND_REPEAT);
                {
                    //check
                    byte[] pCommand = new byte[1] { 0x85 };
                    if (CFT232RPInvoke.FT_Write(m_hDevice, pCommand, (uint)pCommand.Length, out nDataLength) != CFT232RPInvoke.FT_STATUS.FT_OK)
                    {
                        throw new Exception(rm.getString("strUnableToOpenConnection"));
                    }
                }
                // Waits 30 ms, then isDeviceConnected sends its own query and reads the reply. A
                // false result is reported with the no-answer message rather than the open-failure
                // message.
                Thread.Sleep(30);
                if (!isDeviceConnected)
                {
                    throw new Exception(rm.getString("strNoAnswerFromMempen"));
                }
            }
            catch (Exception)
            {
                // The cleanup calls ignore their status, so the exception rethrown by throw; is
                // always the original one, with its stack trace kept.
                CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0x00, 0x00);
                CFT232RPInvoke.FT_ResetDevice(m_hDevice);
                CFT232RPInvoke.FT_Close(m_hDevice);
                m_hDevice = IntPtr.Zero;
                throw;
            }
        }

        /// <summary>
        /// Writes one byte, polls FT_GetQueueStatus without pausing until data is queued or the
        /// status is not FT_OK, then reads everything queued. It returns only if some byte 0xFA is
        /// directly followed by a_nCommand (for 0xAA, a reply containing 0xFA 0xAA); a reply
        /// without that pair, including one of a single byte, throws.
        /// </summary>
        private void testWithBadCommand(byte a_nCommand)
        {
            uint nDataLength;
            //send data command
            CFT232RPInvoke.FT_STATUS nStatus = CFT232RPInvoke.FT_Write(m_hDevice, new byte[] { a_nCommand }, 1, out nDataLength);
            if ((nStatus != CFT232RPInvoke.FT_STATUS.FT_OK) || (nDataLength != 1))
            {
                throw new Exception(rm.getString("strUnableToOpenConnection"));
            }
            do
            {
                nStatus = CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nDataLength);
            } while (nDataLength == 0 && nStatus == CFT232RPInvoke.FT_STATUS.FT_OK);
            byte[] buffer = new byte[nDataLength];
            nStatus = CFT232RPInvoke.FT_Read(m_hDevice, buffer, nDataLength, out nDataLength);
            if (nStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
            {
                throw new Exception(rm.getString("strUnableToOpenConnection"));
            }
            for (int i = 0; i < nDataLength - 1; i++)
            {
                if ((buffer[i] == 0xfa) && (buffer[i + 1] == a_nCommand))
                {
                    return;
                }
            }
            throw new Exception(rm.getString("strUnableToOpenConnection"));
        }

        /// <summary>
        /// Same teardown as the failed-open path: bit mode 0, reset, close, then m_hDevice cleared.
        /// No status is checked.
        /// </summary>
        public void closeConnection()
        {
            CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0x00, 0x00);
            CFT232RPInvoke.FT_ResetDevice(m_hDevice);
            CFT232RPInvoke.FT_Close(m_hDevice);
            m_hDevice = IntPtr.Zero;
        }

        /// <summary>
        /// Writes 0x83, polls until a reply is queued and reads one byte. It returns true only when
        /// that byte has bit 0x04 clear, so 0x03 gives true and 0x07 gives false; a failed or short
        /// write or read gives false. Only one byte is read, so any extra queued bytes stay for the
        /// next read.
        /// </summary>
        public bool isDeviceConnected
        {
            get
            {
                uint nDataLength;

                //check
                CFT232RPInvoke.FT_STATUS nStatus = CFT232RPInvoke.FT_Write(m_hDevice, new byte[] { 0x83 }, 1, out nDataLength);
                if ((nStatus != CFT232RPInvoke.FT_STATUS.FT_OK) || (nDataLength != 1))
                {
                    return false;
                }
                
                // This loop has no time limit of its own; it ends only when data arrives or the
                // driver reports a non-OK status.
                do
                {
                    nStatus = CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nDataLength);
                } while (nDataLength == 0 && nStatus == CFT232RPInvoke.FT_STATUS.FT_OK);
                byte[] buffer = new byte[1];
                nStatus = CFT232RPInvoke.FT_Read(m_hDevice, buffer, 1, out nDataLength);
                if ((nStatus != CFT232RPInvoke.FT_STATUS.FT_OK) || (nDataLength != 1))
                {
                    return false;
                }
                return !((buffer[0] & 0x04) == 0x04);
            }
        }

        /// <summary>
        /// Builds a 10-byte command that carries the value bit-inverted (0xA0 goes out as 0x5F),
        /// writes it, then reads one reply byte into the same array. The result is true only when
        /// the write and read both complete in full and bit 0 of the reply is set;
        /// CMemPenCommunication treats true as an acknowledge and false as no answer.
        /// </summary>
        public bool sendByte(byte a_nValue)
        {
            byte[] pCommand = new byte[10] { 0x10, 0x00, 0x00, (byte)~a_nValue, 0x80, 0x01, 0x03, 0x26, 0x00, 0x87 };
            uint nLength;
            if ((CFT232RPInvoke.FT_Write(m_hDevice, pCommand, (uint)pCommand.Length, out nLength) != CFT232RPInvoke.FT_STATUS.FT_OK) || (nLength != pCommand.Length))
            {
                return false;
            }
            if ((CFT232RPInvoke.FT_Read(m_hDevice, pCommand, 1, out nLength) != CFT232RPInvoke.FT_STATUS.FT_OK) || (nLength != 1))
            {
                return false;
            }
            if ((pCommand[0] & 0x01) != 0x01)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs once per process. Start is 20 groups with middle byte 0x00, then 20 with 0x02, then
        /// one with 0x03. Stop is 20 with 0x03, then 20 with 0x02, then 20 with 0x00, the same
        /// middle values in reverse. Every group has the form (byte)BLOCK_READ_SIZE, middle value,
        /// 0x03.
        /// </summary>
        static CFtdiIICCommunication()
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < COMMAND_REPEAT; i++)
            {
                bytes.Add((byte)BLOCK_READ_SIZE);
                bytes.Add(0x00);
                bytes.Add(0x03);
            }
            for (int i = 0; i < COMMAND_REPEAT; i++)
            {
                bytes.Add((byte)BLOCK_READ_SIZE);
                bytes.Add(0x02);
                bytes.Add(0x03);
            }
            bytes.Add((byte)BLOCK_READ_SIZE);
            bytes.Add(0x03);
            bytes.Add(0x03);
            m_nStartCommandBytes = bytes.ToArray();
            
            bytes.Clear();
            for (int i = 0; i < COMMAND_REPEAT; i++)
            {
                bytes.Add((byte)BLOCK_READ_SIZE);
                bytes.Add(0x03);
                bytes.Add(0x03);
            }
            for (int i = 0; i < COMMAND_REPEAT; i++)
            {
                bytes.Add((byte)BLOCK_READ_SIZE);
                bytes.Add(0x02);
                bytes.Add(0x03);
            }
            for (int i = 0; i < COMMAND_REPEAT; i++)
            {
                bytes.Add((byte)BLOCK_READ_SIZE);
                bytes.Add(0x00);
                bytes.Add(0x03);
            }
            m_nStopCommandBytes = bytes.ToArray();
        }

        /// <summary>
        /// Writes the whole prepared start sequence, and a failed or short write throws
        /// strNoAnswerFromMempen. Nothing is read back, so no acknowledge is checked here.
        /// </summary>
        public void sendStart()
        {
            uint nDataLength;
            if ((CFT232RPInvoke.FT_Write(m_hDevice, m_nStartCommandBytes, (uint)m_nStartCommandBytes.Length, out nDataLength) != CFT232RPInvoke.FT_STATUS.FT_OK) || (nDataLength != m_nStartCommandBytes.Length))
            {
                throw new Exception(rm.getString("strNoAnswerFromMempen"));
            }
        }

        /// <summary>
        /// Mirror of sendStart using the stop sequence, with the same failure handling.
        /// </summary>
        public void sendStop()
        {
            uint nDataLength;
            if ((CFT232RPInvoke.FT_Write(m_hDevice, m_nStopCommandBytes, (uint)m_nStopCommandBytes.Length, out nDataLength) != CFT232RPInvoke.FT_STATUS.FT_OK) || (nDataLength != m_nStopCommandBytes.Length))
            {
                throw new Exception(rm.getString("strNoAnswerFromMempen"));
            }
        }

        /// <summary>
        /// Splits a_nLength into chunks of at most BLOCK_READ_SIZE. For 300 bytes the chunks are
        /// 128, 128 and 44, only the third is flagged as last, and the delegate sees 0, 128, 256
        /// and then 300. Cancelling at any call returns null. The delegate is called
        /// unconditionally, so it must not be null; for a_nLength 0 nothing is read, the delegate
        /// is called once with 0, and an empty array is returned.
        /// </summary>
        public byte[] receiveBytes(int a_nLength, progressDelegate a_progressDelegate)
        {
            byte[] buffer = new byte[a_nLength];
            bool bCancelled;
            int nDataOffset = 0;
            while (nDataOffset < a_nLength)
            {
                a_progressDelegate(nDataOffset, out bCancelled);
                if (bCancelled)
                {
                    return null;
                }
                int nRestSize = a_nLength - nDataOffset;
                if (nRestSize > BLOCK_READ_SIZE) nRestSize = BLOCK_READ_SIZE;
                // The last flag is true only for the chunk that ends at a_nLength, so only the
                // final byte of the whole transfer gets the different trailing byte in
                // receiveBytesInternal.
                receiveBytesInternal(buffer, nDataOffset, nRestSize, (nRestSize + nDataOffset) == a_nLength);
                nDataOffset += nRestSize;
            }
            a_progressDelegate(a_nLength, out bCancelled);
            if (bCancelled)
            {
                return null;
            }
            return buffer;
        }

        /// <summary>
        /// Builds a single write of nine bytes per requested byte plus a three-byte tail: 44 bytes
        /// give 399 command bytes and 128 give 1155. The ninth byte is 0x80 for every byte except
        /// the final one of a chunk flagged a_bLast, which gets 0x00. It then reads exactly a_nSize
        /// reply bytes and stores the bitwise complement of each at a_nOffset onward; a failed or
        /// short write or read throws strNoAnswerFromMempen.
        /// </summary>
        private void receiveBytesInternal(byte[] a_buffer, int a_nOffset, int a_nSize, bool a_bLast)
        {
            byte[] commandBuffer = new byte[a_nSize * 9 + 3];
            int nCommandOffset = 0;
            for (int i = 0; i < a_nSize; i++)
            {
                //write data
                commandBuffer[nCommandOffset++] = 0x80;
                commandBuffer[nCommandOffset++] = 0x01;
                commandBuffer[nCommandOffset++] = 0x03;

                //read data
                commandBuffer[nCommandOffset++] = 0x24;
                commandBuffer[nCommandOffset++] = 0x00;
                commandBuffer[nCommandOffset++] = 0x00;
                commandBuffer[nCommandOffset++] = 0x12;
                commandBuffer[nCommandOffset++] = 0x00;

                //send stop/nack
                if (a_bLast && (i == a_nSize - 1))
                {
                    commandBuffer[nCommandOffset++] = 0x00;
                }
                else
                {
                    commandBuffer[nCommandOffset++] = 0x80;
                }
            }
            //put toggle
            commandBuffer[nCommandOffset++] = 0x80;
            commandBuffer[nCommandOffset++] = 0x02;
            commandBuffer[nCommandOffset++] = 0x03;
            //send
            uint nDataLength;
            if ((CFT232RPInvoke.FT_Write(m_hDevice, commandBuffer, (uint)commandBuffer.Length, out nDataLength) != CFT232RPInvoke.FT_STATUS.FT_OK) || (nDataLength != commandBuffer.Length))
            {
                throw new Exception(rm.getString("strNoAnswerFromMempen"));
            }
            //read
            byte[] pData = new byte[a_nSize];
            if ((CFT232RPInvoke.FT_Read(m_hDevice, pData, (uint)pData.Length, out nDataLength) != CFT232RPInvoke.FT_STATUS.FT_OK) || (nDataLength != (uint)a_nSize))
            {
                throw new Exception(rm.getString("strNoAnswerFromMempen"));
            }
            for (int i = 0; i < a_nSize; i++)
            {
                a_buffer[a_nOffset + i] = (byte)~pData[i];
            }
        }

        /// <summary>
        /// Supplies every localized exception message in this class, so it must be set before
        /// openConnection or any failure path runs. CMemPenCommunication sets it whenever it
        /// creates or replaces this object.
        /// </summary>
        public CBaseLanguageResourceManager rm
        {
            get;
            set;
        }
    }
}

/*
 * Talks to the memory pen's EEPROM over I2C through an IIICCommunication transport, which is
 * serial by default and FTDI USB when the connection string starts with "USB". Each read and write
 * first probes for an extra port device at PORT_DEVICE_ADDRESS; when it answers, it is configured
 * and its output is set for the large or small EEPROM before the transfer. Small EEPROMs take one
 * address byte, with address bits 8 to 10 in the device byte, while large ones take two address
 * bytes. m_bIsOpen only guards connectToDevice and disconnectFromDevice against a double open or
 * close.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcMemoryPen
{
    /// <summary>
    /// Handles IIC communication with memory pen
    /// </summary>
    public class CMemPenCommunication:IMemPenCommunication
    {
        private string m_strConnection = "COM1";
        /// <summary>
        /// Current transport; it is replaced by the connection setter and is always given m_rm.
        /// </summary>
        private IIICCommunication m_iic;
        private bool m_bIsOpen;
        private bool m_bExpandedMemoryPen;
        private CBaseLanguageResourceManager m_rm;

        /// <summary>
        /// Values sent to the port device: PORT_CFG_REGISTER receives PORT_INIT during init, and
        /// PORT_OUT_REGISTER receives PORT_INIT for a large EEPROM or PORT_OUT_BASE for a small
        /// one.
        /// </summary>
        private const byte PORT_DEVICE_ADDRESS = 0x82;
        private const byte PORT_CFG_REGISTER = 0x03;
        private const byte PORT_INIT = 0xfe;
        private const byte PORT_OUT_REGISTER = 0x01;
        private const byte PORT_OUT_BASE = 0xff;

        /// <summary>
        /// Construcor
        /// </summary>
        /// <param name="a_rm">resource manager to be used for exceptions</param>
        public CMemPenCommunication(CBaseLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
            // Starts with the serial transport, matching the default "COM1".
            m_iic = new CSerialIICCommunication();
            m_iic.rm = a_rm;
        }

        /// <summary>
        /// Device connection
        /// </summary>
        public string connection
        {
            get
            {
                return m_strConnection;
            }
            set
            {
                // A new transport is created only when the string changes, for example from "COM1"
                // to "USB0"; setting the same value keeps the existing object. The resource
                // manager is reassigned in both cases.
                if (m_strConnection!=value)
                {
                    m_strConnection = value;
                    if (m_strConnection.ToUpperInvariant().StartsWith("USB"))
                    {
                        m_iic = new CFtdiIICCommunication();
                    }
                    else
                    {
                        m_iic = new CSerialIICCommunication();
                    }
                }
                m_iic.rm = m_rm;
            }
        }

        /// <summary>
        /// Connect to device, must be called before any read or write operation
        /// </summary>
        public void connectToDevice()
        {
            if (m_bIsOpen)
            {
                throw new Exception("Connection already open!");
            }
            m_iic.openConnection(m_strConnection);
            m_bIsOpen = true;
        }

        /// <summary>
        /// Disconnect from device, must be called after any read or write operation
        /// </summary>
        public void disconnectFromDevice()
        {
            if (!m_bIsOpen)
            {
                throw new Exception("Connection not open!");
            }
            m_iic.closeConnection();
            m_bIsOpen = false;
        }

        /// <summary>
        /// Reads data from eeprom
        /// </summary>
        /// <param name="a_nAddress">start address</param>
        /// <param name="a_nLength">length</param>
        /// <param name="a_bLargeEEprom">Large/Small EEprom (bigger/smaller than 2048 bytes)</param>
        /// <param name="a_progressDelegate">progress callback, may cancel the operation</param>
        /// <returns>data read</returns>
        public byte[] read(int a_nAddress, int a_nLength, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            // The probe runs on every read, so whether the port device is present can differ
            // between calls.
            m_bExpandedMemoryPen = isExpandedMemopen();
            if (m_bExpandedMemoryPen)
            {
                initExpandedMemopen();
                switchExpandedMemopenMode(a_bLargeEEprom);
            }
            return readEEPromCore(a_nAddress, a_nLength, a_bLargeEEprom, a_progressDelegate);
        }

        /// <summary>
        /// One I2C write made of start, port device address, config register, PORT_INIT and stop. A
        /// missing acknowledge on any byte throws before the stop is sent.
        /// </summary>
        private void initExpandedMemopen()
        {
            m_iic.sendStart();
            sendByteWithException(PORT_DEVICE_ADDRESS);
            sendByteWithException(PORT_CFG_REGISTER);
            sendByteWithException(PORT_INIT);
            m_iic.sendStop();
        }

        private void sendByteWithException(byte a_nValue)
        {
            if (!m_iic.sendByte(a_nValue))
            {
                throw new Exception(m_rm.getString("strNoAnswerFromMempen"));
            }
        }

        /// <summary>
        /// a_bExpandedMode receives the caller's large-EEPROM flag.
        /// </summary>
        private void switchExpandedMemopenMode(bool a_bExpandedMode)
        {
            m_iic.sendStart();
            sendByteWithException(PORT_DEVICE_ADDRESS);
            sendByteWithException(PORT_OUT_REGISTER);
            if (a_bExpandedMode)
            {
                sendByteWithException(PORT_INIT);
            }
            else
            {
                sendByteWithException(PORT_OUT_BASE);
            }
            m_iic.sendStop();
        }

        /// <summary>
        /// Sends the start address in the write direction, then a repeated start with the read bit
        /// set, reads a_nLength bytes and sends stop. Small example: address 0x345 gives device
        /// bits 3, so 0xA6 then 0x45 are sent and the read byte is 0xA7. Large example: address
        /// 0x1234 sends 0xA0, 0x12, 0x34, then 0xA1. If the delegate cancels, the null from
        /// receiveBytes is returned after the stop.
        /// </summary>
        private byte[] readEEPromCore(int a_nAddress, int a_nLength, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            m_iic.sendStart();
            byte nAddress;
            if (a_bLargeEEprom)
            {
                sendLargeAddress(a_nAddress, true);
                nAddress = 0xA0;
            }
            else
            {
                sendSmallAddress(a_nAddress, true);
                int nDeviceAddress = (a_nAddress & 0x700) >> 8;
                nAddress = (byte)(0xA0 | (nDeviceAddress << 1));
            }
            m_iic.sendStart();
            sendByteWithException((byte)(nAddress | (byte)0x01));
            byte[] buffer = m_iic.receiveBytes(a_nLength, a_progressDelegate);
            m_iic.sendStop();
            return buffer;
        }

        /// <summary>
        /// Only a missing acknowledge on the first byte returns false, which lets writeEEPromCore
        /// retry; a missing acknowledge on either address byte throws. Only the low 16 address bits
        /// are sent.
        /// </summary>
        private bool sendLargeAddress(int a_nAddress, bool a_bWrite)
        {
            int nWrite = 0x00;
            if (!a_bWrite)
            {
                nWrite = 0x01;
            }
            int nHighAddress = (a_nAddress & 0xff00) >> 8;
            int nLowAddress = (a_nAddress & 0x00ff);
            if (!m_iic.sendByte((byte)(0xa0 + nWrite)))
            {
                return false;
            }
            sendByteWithException((byte)nHighAddress);
            sendByteWithException((byte)nLowAddress);
            return true;
        }

        /// <summary>
        /// Bits 8 to 10 of the address go into the device byte and bits 0 to 7 follow, so the range
        /// is 0 to 0x7FF. Higher bits are dropped, so 0x812 reaches the same cell as 0x012.
        /// </summary>
        private bool sendSmallAddress(int a_nAddress, bool a_bWrite)
        {
            int nWrite=0x00;
            if (!a_bWrite)
            {
                nWrite = 0x01;
            }
            int nDeviceAddress = (a_nAddress & 0x700) >> 8;
            if (!m_iic.sendByte((byte)(0xa0 + (nDeviceAddress << 1) + nWrite)))
            {
                return false;
            }
            sendByteWithException((byte)(a_nAddress & 0xff));
            return true;
        }

        /// <summary>
        /// An acknowledge at PORT_DEVICE_ADDRESS is taken to mean the pen has the extra port device.
        /// </summary>
        private bool isExpandedMemopen()
        {
            m_iic.sendStart();
            bool bSendSuccess = m_iic.sendByte(PORT_DEVICE_ADDRESS);
            // The stop is sent whether or not the byte was acknowledged, so the bus is released
            // either way.
            m_iic.sendStop();
            return bSendSuccess;
        }

        //Writes data to eeprom
        /// <summary>
        /// Write data to eeporm
        /// </summary>
        /// <param name="a_nAddress">Start address</param>
        /// <param name="a_nData">data to be written</param>
        /// <param name="a_bLargeEEprom">Large/Small EEprom (bigger/smaller than 2048 bytes)</param>
        /// <param name="a_progressDelegate">progress callback, may cancel the operation</param>
        public void write(int a_nAddress, byte[] a_nData, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            m_bExpandedMemoryPen = isExpandedMemopen();
            if (m_bExpandedMemoryPen)
            {
                initExpandedMemopen();
                switchExpandedMemopenMode(a_bLargeEEprom);
            }
            writeEEPromCore(a_nAddress, a_nData, a_bLargeEEprom, a_progressDelegate);
        }

        /// <summary>
        /// Writes in pages of 16 bytes (small) or 128 bytes (large). A new write is opened at the
        /// first byte and at each page boundary, and a stop follows each byte that fills a page.
        /// For a small EEPROM starting at 0x0E with five bytes: 0x0E and 0x0F are written, stop at
        /// 0x10, readdress at 0x10, write 0x10 to 0x12, then a final stop because 0x13 is not on a
        /// boundary. The delegate receives the count written so far (1 to 5 here), and cancelling
        /// returns at once.
        /// </summary>
        private void writeEEPromCore(int a_nAddress, byte[] a_nData, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
        {
            int nCurrentAddress = a_nAddress;
            bool bFirst = true;
            int nRange = 16;
            if (a_bLargeEEprom)
            {
                nRange = 128;
            }
            foreach (byte data in a_nData)
            {
                if (bFirst || (((nCurrentAddress % (nRange)) == 0)))
                {
                    bool bSuccess = false;
                    int nRetry = 0;
                    // Addressing is retried while the device byte is not acknowledged. Attempts
                    // run with nRetry from 0 to 100, 101 in all, and the next pass throws.
                    while (!bSuccess)
                    {
                        if (nRetry > 100)
                        {
                            throw new Exception(m_rm.getString("strNoAnswerFromMempen"));
                        }
                        m_iic.sendStart();
                        if (a_bLargeEEprom)
                        {
                            bSuccess = sendLargeAddress(nCurrentAddress, true);
                        }
                        else
                        {
                            bSuccess = sendSmallAddress(nCurrentAddress, true);
                        }
                        nRetry++;
                    }
                    bFirst = false;
                }
                sendByteWithException(data);
                nCurrentAddress++;
                bool bCancelled;
                a_progressDelegate(nCurrentAddress - a_nAddress, out bCancelled);
                if (bCancelled)
                {
                    return;
                }
                if ((nCurrentAddress % (nRange)) == 0)
                {
                    m_iic.sendStop();
                }
            }
            if ((nCurrentAddress % (nRange)) != 0)
            {
                m_iic.sendStop();
            }
            return;
        }

        /// <summary>
        /// Checks whether device is still conected
        /// </summary>
        public bool isMempenConnected
        {
            get
            {
                return m_iic.isDeviceConnected;
            }
        }

        /// <summary>
        /// Returns true if currently used communication supports large mempen memories
        /// </summary>
        public bool isLargeMempen
        {
            get
            {
                // Runs the port-device probe on the bus each time it is read, so it needs an open
                // connection.
                return isExpandedMemopen();
            }
        }


        /// <summary>
        /// Parameters are ignored; this transport uses only connection.
        /// </summary>
        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
        }
    }
}

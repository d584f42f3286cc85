/*
 * Drives an I²C bus bit by bit through a serial port's modem control and status lines, so that no
 * serial data bytes are ever sent. setSCL and setSDA switch two output lines through
 * EscapeCommFunction, and getSDA reads the data line back as a modem status bit. openConnection
 * must be called first: it opens the port, applies the line settings, and then times 100 line
 * toggles to choose delays that are inserted around clock edges or before each read. Start, stop,
 * byte send with ACK check, and multi-byte receive are built from these primitives.
 */
using System;
using System.IO.Ports;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SdcMemoryPen
{
    internal class CSerialIICCommunication: IIICCommunication
    {
        /// <summary>
        /// Handle from CreateFile; IntPtr.Zero means no open connection.
        /// </summary>
        IntPtr m_hDevice;

        public CBaseLanguageResourceManager rm { get; set; }


        /// <summary>
        /// Busy-wait time added after raising the clock line; chosen by the calibration in
        /// openConnection.
        /// </summary>
        private long sclHighWaitTime { get; set; }
        private long sclLowWaitTime { get; set; }
        /// <summary>
        /// Busy-wait time before each status read; chosen by the calibration in openConnection.
        /// </summary>
        private long receiveWaitTime { get; set; }

        public void openConnection(string a_strConnection)
        {
            // Expects a name such as "COM5"; byte.Parse throws for a port number above 255 or a
            // suffix that is not a number.
            byte nPort = byte.Parse(a_strConnection.Substring(3));
            string strPort = "COM" + nPort + ":";
            m_hDevice = CSerialPInvoke.CreateFile(strPort, 0xC0000000u,
                0, IntPtr.Zero, 3,
                0, IntPtr.Zero);

            // Windows opens ports COM10 and above only through the \\.\ device path, so a failed
            // plain open is retried with that form.
            if (nPort >= 10 && m_hDevice.ToInt32() == -1)
            {
                strPort = @"\\.\COM" + nPort;
                m_hDevice = CSerialPInvoke.CreateFile(strPort, 0xC0000000u,
                    0, IntPtr.Zero, 3,
                    0, IntPtr.Zero);
            }

            if (m_hDevice.ToInt32() == -1)
            {
                // Reset to zero so closeConnection does not close an invalid handle.
                m_hDevice = IntPtr.Zero;
                throw new Exception(rm.getString("strUnableToOpenConnection"));
            }

            CSerialPInvoke.PurgeComm(m_hDevice, 15u);

            CSerialPInvoke.DCB dcb;
            CSerialPInvoke.GetCommState(m_hDevice, out dcb);
            dcb.BaudRate = 9600;
            dcb.fPackedData = 0x1011u;
            dcb.wReserved = 0;
            dcb.XonLim = 0;
            dcb.XoffLim = 0;
            dcb.ByteSize = 8;
            dcb.Parity = 0;
            dcb.StopBits = 0;
            dcb.XonChar = 0;
            dcb.XoffChar = 0;
            dcb.ErrorChar = 0;
            dcb.EofChar = 0;
            dcb.EvtChar = 0;
            dcb.wReserved1 = 0;

            if (!CSerialPInvoke.SetCommState(m_hDevice, ref dcb))
            {
                CSerialPInvoke.CloseHandle(m_hDevice);
                m_hDevice = IntPtr.Zero;
                throw new Exception(rm.getString("strUnableToOpenConnection"));
            }


            {
                sclHighWaitTime = 0;
                sclLowWaitTime = 0;
                receiveWaitTime = 0;
                var c = new CPerformanceCounter();
                c.start();
                // Times 100 toggles with every wait at zero. If they finish in under 10000 endus
                // units, the port is fast and gets clock delays; otherwise it gets a 1000-unit
                // wait before each status read instead.
                for (int i = 0; i < 100; i++)
                {
                    setSCL(true);
                    setSDA(true);
                }
                if (c.endus() < 10000)
                {
                    sclHighWaitTime = 50;
                    sclLowWaitTime = 10;
                    receiveWaitTime = 0;
                }
                else
                {
                    sclHighWaitTime = 0;
                    sclLowWaitTime = 0;
                    receiveWaitTime = 1000;
                }
            }
        }

        public void closeConnection()
        {
            if (m_hDevice != IntPtr.Zero)
            {
                CSerialPInvoke.CloseHandle(m_hDevice);
                m_hDevice = IntPtr.Zero;
            }
        }

        public void sendStart()
        {
            // SDA is released high and read back; if it does not read high, no device is holding
            // the bus as expected, so this throws.
            setSDA(true);
            if(!getSDA())
                throw new Exception(rm.getString("strNoAnswerFromMempen"));
            
            // Pulling SDA low while SCL is high is the I²C start condition.
            setSCL(true);
            setSDA(false);
            setSCL(false);
        }


       

        private bool getModemStatBit(uint a_nMask)
        {
            waitUS(receiveWaitTime);
            uint nModemStat;
            CSerialPInvoke.GetCommModemStatus(m_hDevice, out nModemStat);
            return ((a_nMask & nModemStat) != 0);
            
        }

        public bool sendByte(byte a_nValue)
        {
            for (int i = 7; i >= 0; i--)
            {
                int nMask = 1 << i;
                sendBit((a_nValue & nMask) != 0);
            }
            // readACK returns true for a NACK (SDA left high), so this returns true when the byte
            // was acknowledged. Bits go most significant first: 0xA5 sends 1,0,1,0,0,1,0,1.
            return !readACK();
        }

        private byte receiveByte()
        {
            int nReceivedByte = 0;
            for (int i = 7; i >= 0; i--)
            {
                if (receiveBit())
                {
                    nReceivedByte |= (1 << i);
                }
            }
            return (byte)nReceivedByte;
        }


        public byte[] receiveBytes(int a_nLength, progressDelegate a_progressDelegate)
        {
            var receivedBytes = new byte[a_nLength];
            for(int i = 0; i < a_nLength; i++)
            {
                receivedBytes[i] = receiveByte();
                // Checks the device every 16 bytes (i = 0, 16, 32, ...) instead of after each
                // byte, which limits the extra line accesses.
                if((i & 0xF) == 0)
                {
                    if (!isDeviceConnected)
                        throw new Exception(rm.getString("strNoAnswerFromMempen"));
                }
                // Every byte but the last is acknowledged; a NACK after the last byte ends the
                // read, as I²C requires.
                if (i != a_nLength - 1)
                    sendACK();
                else
                    sendNACK();
                bool abort;
                a_progressDelegate(i, out abort);
                // On abort, the bytes received so far are discarded and null is returned.
                if(abort)
                    return null;
            }
            return receivedBytes;
        }

        private void sendBit(bool a_bSet)
        {
            setSDA(a_bSet);
            doClock();
        }
        
        private bool receiveBit()
        {
            // Data is sampled while SCL is high, when an I²C device must keep SDA stable.
            setSCL(true);
            bool bit = getSDA();
            setSCL(false);
            return bit;
        }

        private void sendACK()
        {
            setSDA(false);
            doClock();
            setSDA(true);
        }

        private void sendNACK()
        {
            setSDA(true);
            doClock();

        }

        private bool readACK()
        {
            // SDA is released high so the device can pull it low to acknowledge.
            setSDA(true);
            return receiveBit();
        }

        private void doClock()
        {
            setSCL(true);
            setSCL(false);
        }

        private void setSCL(bool a_bSet)
        {
            if (a_bSet)
            {
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 5u);
                waitUS(sclHighWaitTime);
            }
            else
            {
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 6u);
                waitUS(sclLowWaitTime);
            }
        }

        /// <summary>
        /// Busy-waits on the performance counter; zero returns at once, which is how the
        /// calibration turns a delay off.
        /// </summary>
        private void waitUS(long a_nWaitTime)
        {
            if (a_nWaitTime == 0)
                return;
            var c = new CPerformanceCounter();
            c.start();
            do
            {
            } 
            while (c.endus() < a_nWaitTime);   
        }

        private void setSDA(bool a_bSet)
        {
            if (a_bSet)
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 3u);
            else
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 4u);
        }

        private bool getSDA()
        {
            return getModemStatBit(16u);
    }

        public void sendStop()
        {
            // SDA rises while SCL is high, which is the I²C stop condition.
            setSDA(false);
            setSCL(false);
            setSCL(true);
            setSDA(true);
        }

        private void checkAck()
        {
            if(readACK())
                throw new Exception(rm.getString("strNoAnswerFromMempen"));
        }

        public bool isDeviceConnected
        {
            get{
                // Releases SDA and reads it back; the property is true only when the line reads
                // high.
                setSDA(true);
                return getSDA();
            }
        }
    }
}

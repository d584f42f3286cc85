/*
 * Holds an in-memory copy of one contiguous EEPROM range, optionally protected by a 16-bit CRC
 * stored at a separate address. A block is built either from explicit values or from a text token.
 * readBlock fills the buffer through IMemPenCommunication and verifies the CRC. getData then
 * decodes each contained command's value into its rwParameter.data string. In the other direction,
 * setData encodes strings into the buffer and writeBlock sends the buffer and then a freshly
 * computed CRC. Progress from both transfers is reported as one running byte count that covers
 * data plus CRC.
 */
using System;
using System.Collections;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Globalization;



namespace IXRIRIO.SdcMemoryPen
{
    class CEEpromBlock
    {
        //--Const & static--//
        private static readonly char[] HEX_TABLE = new char[]{'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};
    
        
        //--Instance--//
        

        
        public int length
        {
            get
            {
                // The two CRC bytes are counted so that callers see the total transfer size. For
                // example, 100 data bytes with a CRC give 102, matching the final count reported
                // by progressCallback.
                if(m_bHasCRC)
                {
                    return m_data.Length + 2;
                }
                else
                {
                    return m_data.Length;            
                }
            }
        }

        private byte[] m_data;
        private int m_nAddress;
        private bool m_bInLargeEEProm;
        private bool m_bHasCRC;
        private CBaseLanguageResourceManager m_rm;
        private int m_nCRCAddress;
        private progressDelegate m_progressDelegate;
        /// <summary>
        /// This is set just before the CRC transfer so progressCallback can offset its byte count
        /// past the data already sent.
        /// </summary>
        private bool m_bCRCCommunication;
        
        public CEEpromBlock(int a_nAddress, int a_nLength, int a_nCRCAdddress, bool a_bInLargeEEprom, CBaseLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
            m_nAddress = a_nAddress;
            m_data = new byte[a_nLength];
            m_nCRCAddress = a_nCRCAdddress;
            m_bInLargeEEProm = a_bInLargeEEprom;
            // Blocks built this way always carry a CRC.
            m_bHasCRC = true;
        }

        public CEEpromBlock(string a_strToken, CBaseLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
            // The first character picks the EEPROM. Only 's' means small; any other first
            // character means large.
            if (a_strToken.StartsWith("s"))
            {
                m_bInLargeEEProm = false;
            }
            else
            {
                m_bInLargeEEProm = true;
            }
            a_strToken = a_strToken.Substring(1);

            // The token has the form "[s|l][crcAddress=]start:end". For example, "s100=0:99" gives
            // a small block with CRC at 100, address 0 and 100 data bytes.
            int nCRCDelimiter = a_strToken.IndexOf("=");
            if (nCRCDelimiter < 0)
            {
                m_bHasCRC = false;
            }
            else
            {
                m_bHasCRC = true;
                m_nCRCAddress = int.Parse(a_strToken.Substring(0, nCRCDelimiter));
                a_strToken = a_strToken.Substring(nCRCDelimiter+1);
            }

            // A ':' must be present; without it, Substring receives -1 and throws.
            int nDelimiter = a_strToken.IndexOf(":");
            m_nAddress = int.Parse(a_strToken.Substring(0, nDelimiter));
            // The end address is inclusive, hence the +1 (start 0, end 99 gives 100 bytes).
            m_data = new byte[int.Parse(a_strToken.Substring(nDelimiter+1)) - m_nAddress + 1];

        }

        public bool containsCommand(CCommunicationCommand a_command)
        {
            // A command belongs to the block only if it targets the same EEPROM and its start
            // address lies inside the range.
            if (m_bInLargeEEProm != a_command.largeEeprom)
            {
                return false;
            }
            if (a_command.address < m_nAddress)
            {
                return false;
            }

            if (a_command.address > m_nAddress + m_data.Length - 1)
            {
                return false;
            }

            // A command that starts inside the block but runs past its end throws instead of
            // returning false. For example, with block 0..99, a 4-byte value at 98 reaches 102,
            // which is more than 100.
            if (a_command.address + a_command.byteLength > m_nAddress + m_data.Length)
            {
                throw new Exception("Data overflows CRC area");
            }

            return true;
        }

        public void readBlock(IMemPenCommunication a_memPenCommunication, progressDelegate a_progressDelegate)
        {          
            m_progressDelegate = a_progressDelegate;
            m_bCRCCommunication = false;
            // The buffer is replaced by whatever array the read returns, so its length follows the
            // reader's result. A null result leaves the previous contents in place.
            byte[] dataRead = a_memPenCommunication.read(m_nAddress, m_data.Length, m_bInLargeEEProm, progressCallback);

            if (dataRead != null)
            {
                m_data = dataRead;
                if(m_bHasCRC)
                {
                    // The CRC is computed over the freshly read data before the stored CRC is
                    // fetched. The comparison is made only when that second read returns bytes.
                    UInt16 nCRC = makeCrc();
                    //copy from a_memPenCommunication
                    m_bCRCCommunication = true;
                    byte[] bytCRC = a_memPenCommunication.read(m_nCRCAddress, 2, m_bInLargeEEProm, progressCallback);
                    if (bytCRC!=null)
                    {
                        // The stored CRC is decoded with BitConverter, the same byte order
                        // writeBlock uses to store it.
                        UInt16 nCRCRead = BitConverter.ToUInt16(bytCRC, 0);
                        if (nCRC!=nCRCRead)
                        {
                            throw new Exception(m_rm.getString("strCRCError"));
                        }
                    }
                }                
            } 		    		
		}

        internal void writeBlock(IMemPenCommunication a_memPenCommunication, progressDelegate a_progressDelegate)
        {          
            m_progressDelegate = a_progressDelegate;
            m_bCRCCommunication = false;
            // The data goes first and the CRC second, each with progress routed through
            // progressCallback.
            a_memPenCommunication.write(m_nAddress, m_data, m_bInLargeEEProm, progressCallback);
            if(m_bHasCRC)
            {                
                // The CRC is computed from the current buffer, so any setData calls must come
                // before writeBlock.
                UInt16 nCRC = makeCrc();
                byte[] bytCRC = BitConverter.GetBytes(nCRC);
                m_bCRCCommunication = true;
                a_memPenCommunication.write(m_nCRCAddress, bytCRC, m_bInLargeEEProm, progressCallback);
            }
        }

        /// <summary>
        /// This adapts the transport's per-transfer byte count to one running total for the caller
        /// and passes back its abort request. For example, with 100 data bytes, the CRC transfer
        /// reporting 2 bytes becomes 102.
        /// </summary>
        private void progressCallback(int a_nByteProgress, out bool a_bAbort)
        {
            a_bAbort = false;
            int overallProgress;
            if (m_bCRCCommunication)
            {
                overallProgress = a_nByteProgress + m_data.Length;
            }
            else
            {
                overallProgress = a_nByteProgress;
            }
            
            if (m_progressDelegate != null)
            {
                m_progressDelegate(overallProgress, out a_bAbort);
            }
        }

        /// <summary>
        /// This is a reflected CRC-16: start 0xFFFF, XOR in each byte, then shift right 8 times,
        /// XORing 0xA001 whenever the bit shifted out was 1. No final XOR is applied.
        /// </summary>
        private UInt16 makeCrc()
        {
             // Start value of the register: __RAM16 = 0xFFFF;
             // Value of polynom: POLY = 0xA001;
             /* Number of shifts: 8; */
             /* ----------------------------------------------------- */
             /* ---------------- Calculation of CRC ----------------- */
             /* ----------------------------------------------------- */
            UInt16 nCRC = 0xFFFF;
            UInt16 polynom = 0xA001;
            for(UInt16 nBytePos = 0;nBytePos<m_data.Length;nBytePos++)
            {
                nCRC = (UInt16)(m_data[nBytePos] ^ nCRC);
                for(UInt16 loop=0;loop<8;loop++)
                {
                    UInt16 check = nCRC;
                    nCRC = (UInt16)(nCRC >> 1);
                    if ((check & 0x0001) == 1) {
		                nCRC = (UInt16)(nCRC ^ polynom);
                    }
                }
            }
            return nCRC;
        }
        






        /// <summary>
        /// Decodes the command's value from the buffer at its offset relative to the block start
        /// and stores it as a string in rwParameter.data. The block must already be read, and the
        /// command must pass containsCommand.
        /// </summary>
        internal void getData(CCommunicationCommand a_command)
        {            
            int nOffset = a_command.address - m_nAddress;
            switch (a_command.dataType)
            {
                case DataType.Byte:
                    int nValue = m_data[nOffset];
                    nValue = maskAndShiftIntForRead(a_command, nValue);
                    a_command.rwParameter.data = nValue.ToString();
                    
                    break;
                case DataType.SByte:
                    // The cast sign-extends, so byte 0xFF becomes -1 before masking.
                    int nValue4 = (SByte) m_data[nOffset];                    
                    nValue4 = maskAndShiftIntForRead(a_command, nValue4);
                    a_command.rwParameter.data = nValue4.ToString();
                    
                    break;

                case DataType.Int16Intel:
                    int nValue3 = BitConverter.ToInt16(m_data, nOffset);
                    nValue3 = maskAndShiftIntForRead(a_command, nValue3);
                    a_command.rwParameter.data = nValue3.ToString();
                    
                    break;
                case DataType.Int16Motorola:
                    // Motorola values are reversed in place, read with BitConverter, then reversed
                    // back so the buffer is left unchanged for later commands.
                    switchByteOrder(nOffset, a_command.byteLength);
                    int nValue7 = BitConverter.ToInt16(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    nValue7 = maskAndShiftIntForRead(a_command, nValue7);
                    a_command.rwParameter.data = nValue7.ToString();
                    
                    break;

                case DataType.Int32Intel:                    
                    int nValue5 = BitConverter.ToInt32(m_data, nOffset);
                    nValue5 = maskAndShiftIntForRead(a_command, nValue5);    
                    a_command.rwParameter.data = nValue5.ToString();                    
                    
                    break;
                case DataType.Int32Motorola:
                    switchByteOrder(nOffset, a_command.byteLength);                    
                    int nValue8 = BitConverter.ToInt32(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    nValue8 = maskAndShiftIntForRead(a_command, nValue8);    
                    a_command.rwParameter.data = nValue8.ToString();                    
                    
                    break;


                case DataType.UInt16Intel:
                    int nValue9 = BitConverter.ToUInt16(m_data, nOffset);
                    nValue9 = maskAndShiftIntForRead(a_command, nValue9);
                    a_command.rwParameter.data = nValue9.ToString();                    
                    break;
                case DataType.UInt16Motorola:
                    switchByteOrder(nOffset, a_command.byteLength);
                    int nValue11 = BitConverter.ToUInt16(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    nValue11 = maskAndShiftIntForRead(a_command, nValue11);
                    a_command.rwParameter.data = nValue11.ToString();                    
                    break;

                case DataType.UInt32Intel:                    
                    // The value goes through int for masking and is cast back to UInt32 for
                    // output. For example, bytes FF FF FF FF give -1, then 4294967295.
                    int nValue10 = (int)BitConverter.ToUInt32(m_data, nOffset);
                    nValue10 = maskAndShiftIntForRead(a_command, nValue10);    
                    a_command.rwParameter.data = ( (UInt32)nValue10).ToString();                    
                    break;
                case DataType.UInt32Motorola:
                    {
                        switchByteOrder(nOffset, a_command.byteLength);
                        int nValue12 = (int)BitConverter.ToUInt32(m_data, nOffset);
                        switchByteOrder(nOffset, a_command.byteLength);
                        nValue12 = maskAndShiftIntForRead(a_command, nValue12);
                        a_command.rwParameter.data = ((UInt32)nValue12).ToString();
                    }
                    break;


                case DataType.Float32Intel:
                    float fValue1 = BitConverter.ToSingle(m_data, nOffset);                    
                    // Floats skip masking and use the "r" round-trip format so that parsing the
                    // string restores the same value.
                    a_command.rwParameter.data = fValue1.ToString("r");
                    break;
                case DataType.Float32Motorola:
                    switchByteOrder(nOffset, a_command.byteLength);
                    float fValue3 = BitConverter.ToSingle(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    a_command.rwParameter.data = fValue3.ToString("r");                    
                    break;

                case DataType.Float64Intel:
                    double fValue2 = BitConverter.ToDouble(m_data, nOffset);
                    a_command.rwParameter.data = fValue2.ToString("r");
                    break;
                case DataType.Float64Motorola:
                    switchByteOrder(nOffset, a_command.byteLength);
                    double fValue4 = BitConverter.ToDouble(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    a_command.rwParameter.data = fValue4.ToString("r");                    
                    break;

                case DataType.Text:
                    string str = System.Text.Encoding.ASCII.GetString(m_data, nOffset, a_command.byteLength);
                    // NUL padding is removed from both ends, matching the NUL fill that setData
                    // writes.
                    str = str.Trim('\0');
                    a_command.rwParameter.data = str;
                    break;

                case DataType.ByteArray:
                    StringBuilder sbArray = new StringBuilder(a_command.byteLength*2);
                    for (int nPos=0;nPos<a_command.byteLength;nPos++)
                    {
                        // Each byte becomes two uppercase hex digits. For example, 0x0A, 0xFF
                        // gives "0AFF".
                        byte byt = m_data[nPos+nOffset];                    
                        sbArray.Append(HEX_TABLE[(byt>>4)]);
                        sbArray.Append(HEX_TABLE[(byt & 0xf)]);
                    }
                    a_command.rwParameter.data = sbArray.ToString();
                    break;

                default:
                    throw new Exception("Unknown DataType:" + a_command.dataType);
            }
        }

        /// <summary>
        /// Reverses a_nLength bytes starting at buffer offset a_nAddr, which is not an EEPROM
        /// address. For example, 01 02 03 04 becomes 04 03 02 01; the middle byte of an odd length
        /// stays put.
        /// </summary>
        private void switchByteOrder(int a_nAddr, int a_nLength)
        {
            for(int nPos=0;nPos<a_nLength/2;nPos++)
            {
              byte bytTmp = m_data[a_nAddr+nPos];
              m_data[a_nAddr+nPos] = m_data[a_nAddr+a_nLength - nPos - 1];
              m_data[a_nAddr+a_nLength - nPos - 1] = bytTmp;
            }
        }

        /// <summary>
        /// For example, with shift 2 (mask 4), stored 0xB4 (180) gives 180 &amp; 4 = 4, then 4
        /// &gt;&gt; 2 = 1. With mask -1 and shift 0, the value is unchanged.
        /// </summary>
        private int maskAndShiftIntForRead(CCommunicationCommand a_command, int a_nValue)
        {
          a_nValue = a_nValue & a_command.mask;
          a_nValue = a_nValue >> a_command.shift;
          return a_nValue;
        }

        /// <summary>
        /// Merges a new value into the bits selected by the mask and keeps all other bits of the
        /// current value. For example, current 0xB4 with shift 2, mask 4 and new 0 gives 0xB0. With
        /// a hex mask 0x0F, new 0x25 becomes 0x05 in the low nibble and the upper bits stay as they
        /// were.
        /// </summary>
        private int maskAndShiftIntForWrite(CCommunicationCommand a_command, int a_nCurrentValue, int a_nNewValue)
        {
          a_nNewValue = a_nNewValue << a_command.shift;
          a_nNewValue = a_nNewValue & a_command.mask;
          a_nCurrentValue = a_nCurrentValue & ~(a_command.mask);
          
          a_nCurrentValue = a_nCurrentValue | a_nNewValue; 

          return a_nCurrentValue;

        }

        /// <summary>
        /// Returns true when at least one command falls in this block but the commands together
        /// leave some bit of the block unset. It returns false when no command falls here or every
        /// bit is covered. The method builds one flag per data bit, indexed as byte offset * 8 plus
        /// bit position.
        /// </summary>
        internal bool isPartelyUsedByCommands(IList<CCommunicationCommand> a_commands)
        {
            bool [] bits = new bool[m_data.Length*8];
            for(int i =0;i<bits.Length;i++)
            {
              bits[i] = false;
            }
            
            bool bOneCommandInBlock = false;
            foreach(CCommunicationCommand command in a_commands)
            {
                int nOffset = command.address - this.m_nAddress;
                // containsCommand may throw here for a command that runs past the block end.
                if (containsCommand(command))
                {
                    // Only integer commands with an explicit mask mark just their mask bits. For
                    // example, a Byte with mask 0x0F at offset 0 marks bits 0 to 3.
                    if (command.isMaskedType && command.mask != -1)
                    {
                        //it's a special masked type (intel byte order)
                      for (int bitpos=0;bitpos<command.byteLength*8;bitpos++)
                        {
                            if ((command.mask & (1 << bitpos)) != 0)
                            {
                            bOneCommandInBlock = true;
                            bits[nOffset*8 + bitpos] = true;
                            }
                        }
                    }
                    else
                    {
                        //not masked type or without mask: all bits are used
                        for (int bitpos=0;bitpos<command.byteLength*8;bitpos++)
                        {
                            bOneCommandInBlock = true;
                            bits[nOffset*8 + bitpos] = true;
                        }
                    }
      
                }
            }

            if (!bOneCommandInBlock)
            {
                return false;
            }

            // For example, a 2-byte block with one unmasked Byte command at offset 0 covers 8 of
            // 16 bits, so the method returns true.
            for (int i=0;i<bits.Length;i++)
            {
                if (!bits[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Encodes rwParameter.data into the buffer at the command's offset. Integer types are read
        /// first so that bits outside the mask keep their current values. Nothing reaches the
        /// EEPROM until writeBlock.
        /// </summary>
        internal void setData(CCommunicationCommand a_command)
        {
            int nOffset = a_command.address - m_nAddress;
            switch (a_command.dataType)
            {
                case DataType.Byte:
                    int nValue = m_data[nOffset];
                    // Commas become dots and parsing is invariant, so both "1,5" and "1.5" are
                    // accepted. Math.Round rounds halves to even, so 2.5 stores 2.
                    int nNewValue = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue = maskAndShiftIntForWrite(a_command, nValue, nNewValue);
                    // The cast keeps only the low 8 bits of the merged value.
                    m_data[nOffset] = (byte)nCompleteValue;

                    break;

                case DataType.SByte:
                    int nValue4 = (SByte)m_data[nOffset];
                    int nNewValue4 = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue4 = maskAndShiftIntForWrite(a_command, nValue4, nNewValue4);
                    m_data[nOffset] = (byte)nCompleteValue4;

                    break;

                case DataType.Int16Intel:
                    int nValue3 = BitConverter.ToInt16(m_data, nOffset);
                    int nNewValue3 = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue3 = maskAndShiftIntForWrite(a_command, nValue3, nNewValue3);
                    byte[] bytes3 = BitConverter.GetBytes((Int16)nCompleteValue3);
                    bytes3.CopyTo(m_data, nOffset);
                    break;

                case DataType.Int16Motorola:
                    // The bytes are reversed so the current value can be read in Intel order, the
                    // merged value is written, and the same span is reversed again to restore
                    // Motorola order.
                    switchByteOrder(nOffset, a_command.byteLength);
                    int nValue7 = BitConverter.ToInt16(m_data, nOffset);
                    int nNewValue7 = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue7 = maskAndShiftIntForWrite(a_command, nValue7, nNewValue7);
                    byte[] bytes7 = BitConverter.GetBytes((Int16)nCompleteValue7);
                    bytes7.CopyTo(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    break;

                case DataType.UInt16Intel:
                    int nValue10 = (int)BitConverter.ToUInt16(m_data, nOffset);
                    int nNewValue10 = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue10 = maskAndShiftIntForWrite(a_command, nValue10, nNewValue10);
                    byte[] bytes10 = BitConverter.GetBytes((UInt16)nCompleteValue10);
                    bytes10.CopyTo(m_data, nOffset);
                    break;

                case DataType.UInt16Motorola:
                    switchByteOrder(nOffset, a_command.byteLength);
                    int nValue11 = (int)BitConverter.ToUInt16(m_data, nOffset);
                    int nNewValue11 = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue11 = maskAndShiftIntForWrite(a_command, nValue11, nNewValue11);
                    byte[] bytes11 = BitConverter.GetBytes((UInt16)nCompleteValue11);
                    bytes11.CopyTo(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    break;

                case DataType.Int32Intel:
                    int nValue5 = BitConverter.ToInt32(m_data, nOffset);
                    int nNewValue5 = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue5 = maskAndShiftIntForWrite(a_command, nValue5, nNewValue5);                    
                    byte[] bytes5 = BitConverter.GetBytes(nCompleteValue5);
                    bytes5.CopyTo(m_data, nOffset);
                    
                    break;

                case DataType.Int32Motorola:
                    switchByteOrder(nOffset, a_command.byteLength);
                    int nValue8 = BitConverter.ToInt32(m_data, nOffset);
                    int nNewValue8 = (int)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue8 = maskAndShiftIntForWrite(a_command, nValue8, nNewValue8);
                    byte[] bytes8 = BitConverter.GetBytes(nCompleteValue8);
                    bytes8.CopyTo(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    break;

                case DataType.UInt32Intel:
                    int nValue12 = BitConverter.ToInt32(m_data, nOffset);
                    // Parsing goes through long so values above int.MaxValue fit before being
                    // truncated to their 32-bit pattern. For example, 4294967295 becomes -1,
                    // stored as FF FF FF FF.
                    int nNewValue12 = (int)(long)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue12 = maskAndShiftIntForWrite(a_command, nValue12, nNewValue12);
                    byte[] bytes12 = BitConverter.GetBytes((UInt32)nCompleteValue12);
                    bytes12.CopyTo(m_data, nOffset);                    
                    break;

                case DataType.UInt32Motorola:

                    switchByteOrder(nOffset, a_command.byteLength);
                    int nValue13 = BitConverter.ToInt32(m_data, nOffset);
                    int nNewValue13 = (int)(long)System.Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
                    int nCompleteValue13 = maskAndShiftIntForWrite(a_command, nValue13, nNewValue13);
                    byte[] bytes13 = BitConverter.GetBytes((UInt32)nCompleteValue13);
                    bytes13.CopyTo(m_data, nOffset);                    
                    switchByteOrder(nOffset, a_command.byteLength);
                    break;

                case DataType.Float32Intel:
                    float fValue1 = float.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture);
                    byte[] bytes1 = BitConverter.GetBytes(fValue1);
                    bytes1.CopyTo(m_data, nOffset);
                    break;

                case DataType.Float64Intel:
                    double fValue2 = double.Parse(a_command.rwParameter.data.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    byte[] bytes2 = BitConverter.GetBytes(fValue2);
                    bytes2.CopyTo(m_data, nOffset);
                    break;

                case DataType.Float32Motorola:
                    float fValue3 = float.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture);
                    byte[] bytes14 = BitConverter.GetBytes(fValue3);
                    bytes14.CopyTo(m_data, nOffset);
                    // Floats are written whole with no masking, then reversed for Motorola order.
                    switchByteOrder(nOffset, a_command.byteLength);
                    break;

                case DataType.Float64Motorola:
                    double fValue4 = double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture);
                    byte[] bytes4 = BitConverter.GetBytes(fValue4);
                    bytes4.CopyTo(m_data, nOffset);
                    switchByteOrder(nOffset, a_command.byteLength);
                    break;

                case DataType.Text:
                    byte[] textBytes = System.Text.Encoding.ASCII.GetBytes(a_command.rwParameter.data);
                    // The ASCII bytes are cut off at byteLength; shorter text is padded with NUL
                    // bytes up to byteLength.
                    for(int nPos = 0; nPos < a_command.byteLength; nPos++)
                    {
                        if (nPos >= textBytes.Length)
                        {
                          m_data[nOffset + nPos] = (byte)'\0';
                        }
                        else
                        {
                          m_data[nOffset + nPos] = textBytes[nPos];
                        }
                    }
                    break;

                case DataType.ByteArray:
                    for (int nPos = 0; nPos < a_command.byteLength; nPos++ )
                    {
                        // The string is read as two hex digits per byte, so it must hold at least
                        // 2 * byteLength characters.
                        m_data[nOffset + nPos] = Convert.ToByte(a_command.rwParameter.data.Substring(nPos*2,2),16);                        
                    }
                    break;
                
                default:
                    throw new Exception("Unknown DataType:" + a_command.dataType);
            }
        }

        /// <summary>
        /// Zeroes the contents but keeps the buffer length.
        /// </summary>
        internal void fillWithZero()
        {
            Array.Clear(m_data,0,m_data.Length);
        }

        internal int address
        {
            get
            {
                return m_nAddress;
            }
        }

        /// <summary>
        /// This is 0 for a token-built block without '=', which also has no CRC.
        /// </summary>
        internal int crcAddress
        {
            get
            {
                return m_nCRCAddress;            
            }
        }
        
        internal bool isInLargeEEProm
        {
            get
            {
                return m_bInLargeEEProm;
            }
        }
    }
}

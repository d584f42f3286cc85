/*
 * Parses a text id from a CReadWriteParameter into an EEPROM read/write description: which EEPROM
 * (small or large), start address, data type, bit mask and shift, and byte length. The constructor
 * does all the work once, and the result is exposed through read-only properties. Integer types
 * can address single bits or masked bit groups. Text and byte arrays instead carry an explicit
 * length. Unknown types and missing lengths fail in the constructor.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SdcMemoryPen
{
    /// <summary>Container for CReadWriteParameter with SDC specific data.</summary>
    class CCommunicationCommand
    {
        //--Instance--//

        public CCommunicationCommand(CReadWriteParameter a_rwParameter, bool a_bDefaultEEpromIsLarge)
        {
            // The parameter is kept so that callers can later write the decoded value back into
            // rwParameter.data.
            rwParameter = a_rwParameter;
      
            //Interprete id as CommandString

            string strId = a_rwParameter.id;

            // This sets the default first; a leading 's' or 'l' prefix below overrides it. The 's'
            // check runs before the 'l' check, so "sl5" ends as large.
            largeEeprom = a_bDefaultEEpromIsLarge;

            string strAddress;
            // The type defaults to the number 1 when the id has no ';' part.
            string strType = "1";
            string strMaskOrlength = "";

            strId = strId.Trim();

            //check for 's' or 'l' at the beginning, if there is any it will overwrite the default setting for largeEeprom
            if (strId.StartsWith("s"))
            {
                largeEeprom = false;
                strId = strId.Substring(1);
            }
            if (strId.StartsWith("l"))
            {
                largeEeprom = true;
                strId = strId.Substring(1);
            }


            //remove type and/or mask
            int nDelemiterPos = strId.IndexOfAny(new char[]{';' , ':'});

            // With neither ';' nor ':', the whole id is the address, e.g. "12" gives address 12,
            // type 1 and mask -1.
            if (nDelemiterPos < 0)
            {                
                strAddress = strId.Trim();
            }
            else
            {
                // The form "addr;type:mask" fills all three parts. For example, "12;1:0x0F" gives
                // address 12, type 1 and mask 15.
                if (strId[nDelemiterPos] == ';') 
                {
                    int nEndType = strId.IndexOf(':');
                    if (nEndType < 0)
                    {
                        strAddress = strId.Substring(0, nDelemiterPos).Trim();
                        strType = strId.Substring(nDelemiterPos + 1).Trim();
                    }
                    else
                    {
                        strAddress = strId.Substring(0, nDelemiterPos).Trim();
                        strType = strId.Substring(nDelemiterPos + 1, nEndType - nDelemiterPos - 1).Trim();
                        strMaskOrlength = strId.Substring(nEndType + 1).Trim();
                    }
                }
                else
                {
                    // A ':' with no ';' keeps the default type and takes the rest as mask or
                    // length.
                    strAddress = strId.Substring(0, nDelemiterPos).Trim();
                    strMaskOrlength = strId.Substring(nDelemiterPos + 1).Trim();
                }
            }
            address = int.Parse(strAddress);
            dataType = (DataType)int.Parse(strType);

            //evaluate maskOrlength if available
            if (strMaskOrlength.StartsWith("0x"))
            {
                // A hexadecimal mask is used as given with no shift, so the value is read in place
                // within its bits.
                mask = Convert.ToInt32(strMaskOrlength.Substring(2), 16);
                shift = 0;
            }
            else
            {
                if (strMaskOrlength!="")
                {
                    if (dataType == DataType.ByteArray || dataType == DataType.Text)
                    {
                        // For Text and ByteArray, the number after ':' is a byte count, not a bit
                        // position.
                        byteLength = int.Parse(strMaskOrlength);
                    }
                    else
                    {
                        // A decimal number selects one bit. For example, ":5" gives shift 5 and
                        // mask 32 (1 << 5).
                        shift = int.Parse(strMaskOrlength);
                        mask = 1 << shift;
                    }
                }
                else
                {
                    // No mask means all 32 bits. The read and write helpers then pass the whole
                    // value through unchanged.
                    mask = -1;
                }
            }

            switch(dataType)
            {
                case DataType.Byte:
                case DataType.SByte:
                    byteLength = 1;
                    break;
                case DataType.Int16Intel:
                case DataType.Int16Motorola:
                case DataType.UInt16Intel:
                case DataType.UInt16Motorola:
                    byteLength = 2;
                    break;
                case DataType.Int32Intel:
                case DataType.Float32Intel:
                case DataType.Int32Motorola:
                case DataType.Float32Motorola:
                case DataType.UInt32Intel:
                case DataType.UInt32Motorola:
                    byteLength = 4;
                    break;
                case DataType.Float64Intel:
                case DataType.Float64Motorola:
                    byteLength = 8;
                    break;
                case DataType.Text:
                case DataType.ByteArray:
                    // Text and ByteArray have no fixed size, so a positive length after ':' is
                    // required. A hex mask or a missing ':' leaves the length at 0 and throws
                    // here.
                    if (byteLength<=0)
                    {
                        throw new Exception("Missing valid length for Datatype:" + dataType);
                    }
                    break;
                default:
                    throw new Exception("Unknown Datatype!");
            }
        }

        

        public CReadWriteParameter rwParameter
        {
            get;
            private set;
        }

        /// <summary>
        /// This is true for the integer types, which the block code masks and shifts bit by bit. It
        /// is false for floats, Text and ByteArray, which always use all of their bits.
        /// </summary>
        public bool isMaskedType
        {
            get
            {
                switch (dataType)
                {
                    case DataType.Byte:
                    case DataType.Int16Intel:
                    case DataType.Int32Intel:
                    case DataType.Int16Motorola:
                    case DataType.Int32Motorola:
                    case DataType.UInt16Intel:
                    case DataType.UInt32Intel:
                    case DataType.UInt16Motorola:
                    case DataType.UInt32Motorola:
                    case DataType.SByte:
                        return true;
                    case DataType.Float32Intel:
                    case DataType.Float64Intel:
                    case DataType.Float32Motorola:
                    case DataType.Float64Motorola:
                    case DataType.Text:
                    case DataType.ByteArray:
                        return false;
                    default:
                        throw new Exception("Unknown Datatype!");
                }
            }
        }

        public int address
        {
            get;
            private set;
        }

        public int byteLength
        {
            get;
            private set;
        }

        public DataType dataType
        {
            get;
            private set;
        }

        /// <summary>
        /// The mask is -1 (all bits) by default, a single bit when set by a decimal shift, or the
        /// literal hex mask.
        /// </summary>
        public int mask
        {
            get;
            private set;
        }

        /// <summary>
        /// The shift is non-zero only when the id gave a decimal bit position for an integer type.
        /// </summary>
        public int shift
        {
            get;
            private set;
        }

        public bool largeEeprom
        {
          get;
          private set;
        }
    }
}

namespace IXRIRIO.SdcMemoryPen
{
        #region Supported data types

        /// <summary>
        /// This is an enum of the supported data types or formats for
        /// storing the byte information of read or write parameters.
        /// </summary>
        public enum DataType
        {
            /// <summary>
            /// Reflects a single byte between 0..255
            /// </summary>
            Byte = 1,
            /// <summary>
            /// Two bytes to form a signed integer 16 bit value with Intel byte order (lsb first)
            /// </summary>
            Int16Intel = 2,
            /// <summary>
            /// Four bytes to form a signed integer 32 bit value with Intel byte order (lsb first)
            /// </summary>
            Int32Intel = 3,
            /// <summary>
            /// Four bytes to form a float 32 bit value with Intel  byte order (lsb first)
            /// </summary>
            Float32Intel = 4,
            /// <summary>
            /// Eight bytes to form a float 64 bit value with Intel byte order (lsb first)
            /// </summary>
            Float64Intel = 5,
            /// <summary>
            /// Two bytes to form a signed integer 16 bit value with Motorola byte order (msb first)
            /// </summary>
            Int16Motorola = 6,
            /// <summary>
            /// Four bytes to form a signed integer 32 bit value with Motorola byte order (msb first)
            /// </summary>
            Int32Motorola = 7,
            /// <summary>
            /// Four bytes to form a float 32 bit value with Motorola  byte order (msb first)
            /// </summary>
            Float32Motorola = 8,
            /// <summary>
            /// Eight bytes to form a float 64 bit value with Motorola byte order (msb first)
            /// </summary>
            Float64Motorola = 9,
            /// <summary>
            /// Two bytes to form a unsigned integer 16 bit value with Intel byte order (lsb first)
            /// </summary>
            UInt16Intel = 10,
            /// <summary>
            /// Four bytes to form a unsigned integer 32 bit value with Intel byte order (lsb first)
            /// </summary>
            UInt32Intel = 11,
            /// <summary>
            /// Two bytes to form a unsigned integer 16 bit value with Motorola byte order (msb first)
            /// </summary>
            UInt16Motorola = 12,
            /// <summary>
            /// Four bytes to form a unsigned integer 32 bit value with Motorola byte order (msb first)
            /// </summary>
            UInt32Motorola = 13,
            /// <summary>
            /// Reflects a single byte between -128..127
            /// </summary>
            SByte = 14,
            /// <summary>
            /// Processing dependent format of text or binary type
            /// </summary>
            Text = 15,
            /// <summary>
            /// Raw bytes stored without conversion.
            /// </summary>
            ByteArray = 16,
        }

        #endregion
}

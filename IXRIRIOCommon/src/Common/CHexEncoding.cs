/*
 * Converts between byte arrays and hex text. getBytes accepts loose input, while getString writes
 * two upper-case digits per byte.
 */
using System;
using System.Text;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Converts bytes to hex text (two upper-case digits per byte, no separators) and back.
    /// </summary>
    public static class CHexEncoding
    {
        public static string getString(byte[] a_bytes)
        {
            StringBuilder builder = new StringBuilder(a_bytes.Length * 2);
            foreach (byte nByte in a_bytes)
            {
                builder.Append(nByte.ToString("X2"));
            }
            return builder.ToString();
        }

        public static byte[] getBytes(string a_strHex)
        {
            string strHex = a_strHex.Trim();
            // A leading 0x or 0X is dropped and an odd count gets a leading '0', so "0xABC"
            // becomes "0ABC" and yields {0x0A, 0xBC}.
            if (strHex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                strHex = strHex.Substring(2);
            }
            if (strHex.Length % 2 != 0)
            {
                strHex = "0" + strHex;
            }
            byte[] bytes = new byte[strHex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Convert.ToByte with base 16 takes either letter case and throws FormatException
                // on any other character, inner spaces included.
                bytes[i] = Convert.ToByte(strHex.Substring(2 * i, 2), 16);
            }
            return bytes;
        }

        public static string toHexString(uint a_nValue)
        {
            // The result always has eight digits, so 255 gives "000000FF".
            return a_nValue.ToString("X8");
        }
    }
}

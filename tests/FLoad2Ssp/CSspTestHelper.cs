/*
 * Builds Intel HEX firmware files in a shared temp folder, and gives the tests seeded data and
 * condition polling. writeHexFile writes any meta data lines as plain text first, then splits the
 * data into records of up to 16 bytes. An extended linear address record goes before a data record
 * whenever the upper 16 address bits change, and an end-of-file record closes the file.
 * appendRecord formats each record with its checksum, and waitFor polls a condition until it holds
 * or a timeout passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace IXRIRIO.Tests.FLoad2Ssp
{
    //! Writes firmware files for the tests and waits for conditions
    internal static class CSspTestHelper
    {
        /// <summary>
        /// One folder for all tests; a file written under a name already used replaces the earlier
        /// one.
        /// </summary>
        public static readonly string TEMP_DIR = Path.Combine(Path.GetTempPath(), "ssp005_tests");

        //! Writes an Intel HEX file with meta data lines in front of the records
        public static string writeHexFile(string a_strName, uint a_nStartAddress, byte[] a_data, params string[] a_strMetaData)
        {
            Directory.CreateDirectory(TEMP_DIR);
            StringBuilder builder = new StringBuilder();
            foreach (string strMetaData in a_strMetaData)
            {
                builder.AppendLine(strMetaData);
            }
            // An upper half is at most 0xFFFF and never equals uint.MaxValue, so a type 4 record
            // always comes before the first data record. For example, start 0x0800FFF0 with 32
            // bytes gives type 4 with 08 00, data at FFF0, then type 4 with 08 01 and data at
            // 0000.
            uint nUpper = uint.MaxValue;
            for (int nOffset = 0; nOffset < a_data.Length; nOffset += 16)
            {
                uint nAddress = a_nStartAddress + (uint)nOffset;
                if ((nAddress >> 16) != nUpper)
                {
                    nUpper = nAddress >> 16;
                    appendRecord(builder, 0, 4, new byte[] { (byte)(nUpper >> 8), (byte)nUpper });
                }
                // The last record takes what is left; 40 bytes give records of 16, 16 and 8.
                byte[] record = new byte[Math.Min(16, a_data.Length - nOffset)];
                Array.Copy(a_data, nOffset, record, 0, record.Length);
                appendRecord(builder, (ushort)nAddress, 0, record);
            }
            // Type 1 with no data ends the file; with empty data it is the only record.
            appendRecord(builder, 0, 1, new byte[0]);
            string strFile = Path.Combine(TEMP_DIR, a_strName);
            File.WriteAllText(strFile, builder.ToString());
            return strFile;
        }

        private static void appendRecord(StringBuilder a_builder, ushort a_nAddress, byte a_nType, byte[] a_data)
        {
            // Byte count, address high and low byte, type, then the data; the checksum is appended
            // below and everything is written as hex.
            List<byte> bytes = new List<byte> { (byte)a_data.Length, (byte)(a_nAddress >> 8), (byte)a_nAddress, a_nType };
            bytes.AddRange(a_data);
            byte nSum = 0;
            foreach (byte nByte in bytes)
            {
                nSum += nByte;
            }
            // The checksum makes all bytes add up to zero modulo 256; for the end record 00 00 00
            // 01 it is FF, giving :00000001FF.
            bytes.Add((byte)(0 - nSum));
            a_builder.Append(':');
            foreach (byte nByte in bytes)
            {
                a_builder.Append(nByte.ToString("X2"));
            }
            a_builder.AppendLine();
        }

        public static byte[] createData(int a_nLength, int a_nSeed)
        {
            byte[] data = new byte[a_nLength];
            // A fixed seed gives the same bytes each time, so a test can compare against the data
            // it wrote.
            new Random(a_nSeed).NextBytes(data);
            return data;
        }

        public static bool waitFor(Func<bool> a_condition, int a_nTimeoutMs)
        {
            // The condition is tested before the deadline, so one that already holds returns true
            // even with a zero timeout; otherwise it is checked again every 20 ms against the
            // local clock.
            DateTime endTime = DateTime.Now.AddMilliseconds(a_nTimeoutMs);
            while (!a_condition())
            {
                if (DateTime.Now > endTime)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}

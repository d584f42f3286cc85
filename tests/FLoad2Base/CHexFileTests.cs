/*
 * Tests loading of Intel HEX and Motorola S-record firmware files, with their key=value metadata
 * lines, alone, in groups and packed in a .saml zip archive. It also covers record checks, address
 * handling, range layouts and page splitting. The intel and srec helpers build records with
 * correct checksums, so each test can break a single rule. write puts lines into a fresh temp
 * folder for CFirmwareFileStorage, while load parses lines from memory through the file type that
 * CHexFileFactory picks for a name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using Xunit;

namespace IXRIRIO.Tests.FLoad2Base
{
    public class CHexFileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder: created in
        /// the constructor and deleted with its contents in Dispose.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "fload2base_" + Guid.NewGuid().ToString("N"));

        public CHexFileTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        // ---- file writers ----

        /// <summary>Intel record ":LLAAAATT[data]CC" with a correct checksum.</summary>
        internal static string intel(int a_nType, int a_nAddress, params byte[] a_data)
        {
            // Length, address high byte, address low byte and type come first; only the low 16
            // bits of the address fit.
            List<byte> bytes = new List<byte> { (byte)a_data.Length, (byte)(a_nAddress >> 8), (byte)a_nAddress, (byte)a_nType };
            bytes.AddRange(a_data);
            // The checksum is the two's complement of the byte sum, so all bytes of a record add
            // up to 0 modulo 256; for the end record 00 00 00 01 it is FF.
            bytes.Add((byte)(-bytes.Sum(b => b)));
            return ":" + BitConverter.ToString(bytes.ToArray()).Replace("-", "");
        }

        /// <summary>S-record "St" with an address of a_nAddressBytes bytes and a correct checksum.</summary>
        internal static string srec(int a_nType, int a_nAddressBytes, uint a_nAddress, params byte[] a_data)
        {
            // The count byte covers address, data and checksum, so a 2-byte address with 2 data
            // bytes gives 5.
            List<byte> bytes = new List<byte> { (byte)(a_nAddressBytes + a_data.Length + 1) };
            for (int ii = a_nAddressBytes - 1; ii >= 0; ii--)
            {
                bytes.Add((byte)(a_nAddress >> (8 * ii)));
            }
            bytes.AddRange(a_data);
            // S-records use the ones' complement of the byte sum, with the count byte included.
            bytes.Add((byte)~bytes.Sum(b => b));
            return "S" + a_nType + BitConverter.ToString(bytes.ToArray()).Replace("-", "");
        }

        private string write(string a_strName, params string[] a_lines)
        {
            string strPath = Path.Combine(m_strDir, a_strName);
            File.WriteAllLines(strPath, a_lines);
            return strPath;
        }

        private static CBaseHexFile load(string a_strName, params string[] a_lines)
        {
            // Only the name reaches the factory; the content comes from memory joined with CRLF,
            // so no file is written.
            CBaseHexFile file = CHexFileFactory.createObject(a_strName);
            file.loadHexFile(new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\r\n", a_lines))));
            return file;
        }

        /// <summary>
        /// EOF is ":00000001FF", the Intel end record; S9 ends S19 files with start address 0.
        /// </summary>
        private static readonly string EOF = intel(1, 0);
        private static readonly string S9 = srec(9, 2, 0);

        // ---- jobs ----

        [Fact]
        public void loadsIntelAndSRecordFilesSortedByStartAddressWithProtocolAndMultiProcessorSupport()
        {
            // The type 4 record sets the upper address bits to 0x0001, so the data at 0x2000 lies
            // at 0x12000, above the low file's 0x1000.
            string strHigh = write("high.hex", "PROT_TYPE=SSP_5_2", "FW_DESC_INDEX=1",
                intel(4, 0, 0x00, 0x01), intel(0, 0x2000, 1, 2, 3), EOF);
            string strLow = write("low.s19", "APP_DESC=Test app v1", "PROT_TYPE=SSP_5_2", "FW_DESC_INDEX=0", "FW_VER=105",
                srec(0, 2, 0, 0x41), srec(1, 2, 0x1000, 9, 8), srec(5, 2, 1), S9);

            CFirmwareFileStorage storage = CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strHigh, strLow });

            // Files are ordered by start address, not by the order they were passed in.
            Assert.Equal(new[] { strLow, strHigh }, storage.firmwareFiles.Select(f => f.fileName));
            Assert.Equal(CBootloaderProtocol.Variants.SSP_5_2, storage.bootloaderProtocol);
            // Both files carry FW_DESC_INDEX, and the storage reports multi-processor support.
            Assert.True(storage.isMultiProcessorSupporting);
            Assert.Null(storage.samlFileName);
            // Three bytes from 0x12000 end at 0x12002, and the range's text shows both ends.
            Assert.Equal("0x12000 - 0x12002", storage.firmwareFiles[1].range.ToString());
            Assert.Equal("APP_DESC=Test app v1", storage.firmwareFiles[0].metaDataDic["APP_DESC"].ToString());
            // A metadata value's text is the whole KEY=value line.
            Assert.Equal("FW_VER=105", storage.firmwareFiles[0].metaDataDic["FW_VER"].ToString());
        }

        [Fact]
        public void loadsSamlLibraryOfSeveralFiles()
        {
            string strSaml = Path.Combine(m_strDir, "device.saml");
            // The archive holds one S28 file and one Intel file in a subfolder, and both entries
            // are written with LF line ends.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(strSaml)))
            {
                foreach (KeyValuePair<string, string[]> entry in new Dictionary<string, string[]>
                {
                    { "app.s28", new[] { "PROT_TYPE=Segger", srec(2, 3, 0x20000, 5), srec(8, 3, 0) } },
                    { "boot/loader.hex", new[] { "PROT_TYPE=Segger", intel(0, 0x100, 7, 7), EOF } },
                })
                {
                    zip.PutNextEntry(new ZipEntry(entry.Key));
                    byte[] content = Encoding.ASCII.GetBytes(string.Join("\n", entry.Value));
                    zip.Write(content, 0, content.Length);
                }
            }

            CFirmwareFileStorage storage = CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strSaml });

            Assert.Equal(strSaml, storage.samlFileName);
            // Entry names, subfolder included, become the file names, ordered by start address:
            // the loader at 0x100 comes before the app at 0x20000.
            Assert.Equal(new[] { "boot/loader.hex", "app.s28" }, storage.firmwareFiles.Select(f => f.fileName));
            Assert.Equal(CBootloaderProtocol.Variants.Segger, storage.bootloaderProtocol);
            // No FW_DESC_INDEX line, so no multi-processor support.
            Assert.False(storage.isMultiProcessorSupporting);
        }

        [Fact]
        public void loadingFailsForMismatchingFilesAndUnreadableFiles()
        {
            string strSsp = write("a.hex", "PROT_TYPE=SSP", intel(0, 0, 1), EOF);
            string strSegger = write("b.hex", "PROT_TYPE=Segger", intel(0, 0x10, 1), EOF);
            string strMulti = write("c.hex", "PROT_TYPE=SSP", "FW_DESC_INDEX=2", intel(0, 0x20, 1), EOF);
            // Checksum FF is wrong: the bytes 01 00 00 00 01 need FE.
            string strBadChecksum = write("d.hex", ":0100000001FF", EOF);

            Assert.Equal("The firmware files use different bootloader protocols.",
                Assert.Throws<ArgumentException>(() => CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strSsp, strSegger })).Message);
            Assert.Equal("Some of the firmware files support multiple processors and some do not.",
                Assert.Throws<ArgumentException>(() => CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strSsp, strMulti })).Message);
            // A bad record, a missing .hex and a missing .saml all surface as the same plain
            // Exception wrapping the cause; Assert.Throws checks the exact type.
            foreach (string strFile in new[] { strBadChecksum, Path.Combine(m_strDir, "missing.hex"), Path.Combine(m_strDir, "missing.saml") })
            {
                Exception ex = Assert.Throws<Exception>(() => CFirmwareFileStorage.loadFromFirmwareFiles(new[] { strFile }));
                Assert.Equal("The firmware file could not be loaded.", ex.Message);
                Assert.NotNull(ex.InnerException);
            }
        }

        [Fact]
        public void tellsTheProtocolOfAFile()
        {
            Func<string, CBootloaderProtocol.Variants> protocolOf = (strLine) =>
                CBootloaderProtocol.getProtocolTypeOfFile(load("p.hex", strLine, intel(0, 0, 1), EOF));

            // Protocol names match regardless of case, and a number is taken as the enum value.
            Assert.Equal(CBootloaderProtocol.Variants.SSP_5_1, protocolOf("PROT_TYPE=ssp_5_1"));
            Assert.Equal(CBootloaderProtocol.Variants.Segger, protocolOf("PROT_TYPE=1"));
            // A file without PROT_TYPE has the Unknown protocol, while an unknown name throws
            // FormatException wrapping InvalidOperationException.
            Assert.Equal(CBootloaderProtocol.Variants.Unknown, protocolOf("FW_VER=1"));
            Assert.True(CBootloaderProtocol.isSSP(protocolOf("PROT_TYPE=SSP_5_2")));
            Assert.False(CBootloaderProtocol.isSSP(protocolOf("PROT_TYPE=Segger")));
            Assert.IsType<InvalidOperationException>(Assert.Throws<FormatException>(() => protocolOf("PROT_TYPE=Bogus")).InnerException);
        }

        [Fact]
        public void checksRangeLayouts()
        {
            CRange device = new CRange(0x1000, 0x1FFF);
            CRangeLayout layout = CRangeLayout.create(device, new List<CRange> { new CRange(0x1000, 0x13FF), new CRange(0x1400, 0x1FFF) });
            CRangeLayout smaller = CRangeLayout.create(new CRange(0x1000, 0x17FF), new List<CRange> { new CRange(0x1400, 0x17FF) });

            // The smaller layout's only sub range, 0x1400-0x17FF, lies inside the larger layout's
            // second sub range. It is compatible to the larger layout, but not the other way
            // round. A layout whose first sub range is 0x1000-0x10FF instead of 0x1000-0x13FF is
            // not compatible either.
            Assert.True(smaller.isCompatibleTo(layout));
            Assert.False(layout.isCompatibleTo(smaller));
            Assert.False(layout.isCompatibleTo(CRangeLayout.create(device, new List<CRange> { new CRange(0x1000, 0x10FF), new CRange(0x1400, 0x1FFF) })));
            // 0x1400-0x14FF lies in the second sub range, so the index is 1.
            Assert.Equal(1, layout.getRangeIndex(new CRange(0x1400, 0x14FF)));
            // 0x0F00 starts below the device range at 0x1000.
            Assert.Equal("A sub range does not fit into the device range.", Assert.Throws<ArgumentException>(() =>
                CRangeLayout.create(device, new List<CRange> { new CRange(0x0F00, 0x10FF) })).Message);
            Assert.Equal("The sub ranges are overlapping.", Assert.Throws<ArgumentException>(() =>
                CRangeLayout.create(device, new List<CRange> { new CRange(0x1000, 0x13FF), new CRange(0x1300, 0x14FF) })).Message);
            Assert.Equal("The range layout may not contain several identical sub ranges.", Assert.Throws<ArgumentException>(() =>
                CRangeLayout.create(device, new List<CRange> { new CRange(0x1000, 0x13FF), new CRange(0x1000, 0x13FF) })).Message);
        }

        // ---- parsing rules ----

        [Fact]
        public void recordsWithWrongChecksumOrLengthAreRejected()
        {
            // In order: a bad checksum; a length byte of 2 with one data byte; an S1 record with
            // checksum 00 where DA is due; and an S5 count of 2 with only one data record.
            Assert.Throws<FormatException>(() => load("a.hex", ":0100000001FF", EOF));
            Assert.Throws<FormatException>(() => load("a.hex", ":0200000001FD", EOF));
            Assert.Throws<FormatException>(() => load("a.s19", "S1041000090800", S9));
            Assert.Throws<FormatException>(() => load("a.s19", srec(1, 2, 0x10, 1), srec(5, 2, 2), S9));
            // Also rejected: data without an end record, data after the end record, a line that is
            // neither a record nor KEY=value, and metadata with no data record.
            Assert.Throws<FormatException>(() => load("a.hex", intel(0, 0, 1)));
            Assert.Throws<FormatException>(() => load("a.hex", EOF, intel(0, 0, 1)));
            Assert.Throws<FormatException>(() => load("a.hex", "garbage", intel(0, 0, 1), EOF));
            Assert.Throws<FormatException>(() => load("a.hex", "PROT_TYPE=SSP", EOF));
        }

        [Fact]
        public void extendedAddressRecordsAndGapsGiveSortedContiguousBlocks()
        {
            // Type 4 sets base 0x08000000 for the next three records, which come out of order;
            // type 2 then sets segment 0x1000, which is base 0x10000, for the last one.
            CBaseHexFile intelFile = load("a.hex",
                intel(4, 0, 0x08, 0x00), intel(0, 0x0004, 3, 4), intel(0, 0x0000, 1, 2), intel(0, 0x0002, 0xA, 0xB),
                intel(2, 0, 0x10, 0x00), intel(0, 0x0010, 9), EOF);
            // Records that touch merge into one block with their bytes in address order, and
            // blocks are sorted by start address.
            Assert.Equal(new uint[] { 0x10010, 0x08000000 }, intelFile.hexDataBlocks.Select(b => b.startAddress));
            Assert.Equal(new byte[] { 1, 2, 0xA, 0xB, 3, 4 }, intelFile.hexDataBlocks.Last().data);
            Assert.Equal(0x10010u, intelFile.range.startAddress);
            Assert.Equal(0x08000005u, intelFile.range.endAddress);
            // Seven data bytes in all, while the range runs from the lowest to the highest used
            // address, gap included.
            Assert.Equal(7, intelFile.getDataBytesCount());

            // S3 and S2 carry 4-byte and 3-byte addresses; S7 ends the file.
            CBaseHexFile srecFile = load("a.srec", srec(3, 4, 0x08000010, 5, 6), srec(2, 3, 0x123456, 7), srec(7, 4, 0));
            Assert.Equal(new uint[] { 0x123456, 0x08000010 }, srecFile.hexDataBlocks.Select(b => b.startAddress));
            Assert.Equal(0x08000011u, srecFile.range.endAddress);

            // Records that overlap at address 1 are rejected.
            Assert.Throws<FormatException>(() => load("a.hex", intel(0, 0, 1, 2), intel(0, 1, 3), EOF));
        }

        [Fact]
        public void splitDataAlignsToPagesAndFillsGapsAndPadding()
        {
            CBaseHexFile file = load("a.hex", intel(0, 0x1003, 1, 2), intel(0, 0x1009, 3), intel(0, 0x1011, 4), intel(0, 0x1040, 5), EOF);

            // The expected blocks consist of whole 4-byte pages, with unused bytes set to 0xFF.
            // The data from 0x1003 to 0x1009 touches three pages, but the first block stops after
            // two. The empty page at 0x100C makes 0x1010 start a new block.
            CHexDataBlock[] blocks = file.splitData(10, 4, 0xFF);

            Assert.Equal(new uint[] { 0x1000, 0x1008, 0x1010, 0x1040 }, blocks.Select(b => b.startAddress));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 1, 2, 0xFF, 0xFF, 0xFF }, blocks[0].data);
            Assert.Equal(new byte[] { 0xFF, 3, 0xFF, 0xFF }, blocks[1].data);
            Assert.Equal(new byte[] { 0xFF, 4, 0xFF, 0xFF }, blocks[2].data);
            Assert.Equal(new byte[] { 5, 0xFF, 0xFF, 0xFF }, blocks[3].data);

            // split cuts a block into pieces of at most 2 bytes, and the last piece takes the
            // rest.
            CHexDataBlock[] pieces = new CHexDataBlock(0x100, new byte[] { 1, 2, 3, 4, 5 }).split(2).ToArray();
            Assert.Equal(new uint[] { 0x100, 0x102, 0x104 }, pieces.Select(p => p.startAddress));
            Assert.Equal(new[] { 2, 2, 1 }, pieces.Select(p => p.data.Length));
        }
    }
}

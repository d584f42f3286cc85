/*
 * Tests CTurboDataSet and CTurboDataTable, XML-backed tables of string cells, and the language
 * resource managers that take their texts from such a table. Every test gets its own temporary
 * folder, made in the constructor and deleted with all its files in Dispose, since xUnit builds a
 * new instance per test. writeLanguageFile puts a Languages table with eng and deu columns there,
 * read directly or through a data set. The last test uses the process-wide CLanguageManager and
 * restores the global language in a finally block.
 */
using System;
using System.IO;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;
using IXRIRIO.ResourceManager;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.Core
{
    public class CLanguageTests : IDisposable
    {
        /// <summary>
        /// The Guid in the name keeps this instance's files apart from folders left by other tests
        /// or runs.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "core010_" + Guid.NewGuid().ToString("N"));

        public CLanguageTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        private string writeLanguageFile()
        {
            string strFile = Path.Combine(m_strDir, "Lang.xml");
            // strEngOnly has "$$" as its German text and strEmpty has no language cells at all;
            // the resource manager tests use these rows for the English fallback and the
            // missing-text marker.
            File.WriteAllText(strFile,
                "<TurboDataSet><Table name=\"Languages\">" +
                "<Row><ID>strBoth</ID><eng>Yes</eng><deu>Ja</deu></Row>" +
                "<Row><ID>strEngOnly</ID><eng>Only</eng><deu>$$</deu></Row>" +
                "<Row><ID>strEmpty</ID></Row>" +
                "</Table></TurboDataSet>");
            return strFile;
        }

        [Fact]
        public void saveAndReadXmlKeepsTablesColumnsAndEmptyCells()
        {
            CTurboDataSet dataSet = new CTurboDataSet("set");
            CTurboDataTable table = new CTurboDataTable("T1");
            table.addColumn("A");
            table.addColumn("B c");
            table.addRow(new string[] { "x" });
            // Row 0 is shorter than the two columns and row 1 holds an empty cell and the XML
            // special characters <, & and >, so the round trip covers escaping as well as empty
            // and absent cells.
            table.addRow(new string[] { "", "y<&>" });
            dataSet.addTable(table);
            string strFile = Path.Combine(m_strDir, "set.xml");
            dataSet.saveXml(strFile);

            CTurboDataSet read = new CTurboDataSet();
            read.readXml(strFile);
            CTurboDataTable readTable = read.getTable("T1");
            Assert.Null(read.getTable("T2"));
            Assert.Equal(2, readTable.rowCount);
            Assert.Equal(1, readTable.indexOfColumn("B c"));
            // Row 0 was saved with only "x", yet its missing B c cell reads back as an empty
            // string.
            Assert.Equal("", readTable.getItem("B c", 0));
            Assert.Equal("y<&>", readTable.getItem(1, 1));
            // findRowIndex matches whole cell values and gives -1 when no row matches.
            Assert.Equal(1, readTable.findRowIndex("B c", "y<&>"));
            Assert.Equal(-1, readTable.findRowIndex("A", "none"));
        }

        [Fact]
        public void rowsOfOtherLengthsAreKeptAndSortIsStable()
        {
            CTurboDataTable table = new CTurboDataTable("T");
            table.addColumn("ID");
            table.addColumn("eng");
            // Rows longer or shorter than the column list are kept as they are: row 0 keeps its
            // third value and the one-value row reads "" for eng.
            table.addRow(new string[] { "b", "1", "extra" });
            table.addRow(new string[] { "a" });
            // addRow without values appends a row that setItem fills by column name, making it a
            // second "b" row with eng "2".
            table.addRow();
            table.setItem("ID", 2, "b");
            table.setItem("eng", 2, "2");
            Assert.Equal(new[] { "b", "1", "extra" }, table.getRow(0));
            Assert.Equal("", table.getItem("eng", 1));

            // After sorting by ID the rows are a, b with eng 1, b with eng 2; the two b rows keep
            // their insertion order, which is what stable means here.
            table.sort("ID");
            Assert.Equal(new[] { "a", "b", "b" }, new[] { table.getItem(0, 0), table.getItem(0, 1), table.getItem(0, 2) });
            Assert.Equal("1", table.getItem("eng", 1));
            // setRow replaces row 1, the first b, with "c"; deleting row 0 then moves "c" to index
            // 0 and leaves two rows.
            table.setRow(new string[] { "c" }, 1);
            table.deleteRow(0);
            Assert.Equal(0, table.findRowIndex(0, "c"));
            Assert.Equal(2, table.getRowCount());
        }

        [Fact]
        public void readXmlWithCacheWritesAndUsesTmpFile()
        {
            string strFile = writeLanguageFile();
            string strCache = Path.ChangeExtension(strFile, ".tmp");
            // The second argument makes readXml write a cache file beside the XML with the same
            // name and the extension .tmp.
            new CTurboDataSet().readXml(strFile, true);
            Assert.True(File.Exists(strCache));

            // The cache is read while it is not older than the XML: a broken XML is not parsed.
            File.WriteAllText(strFile, "broken");
            // Putting the XML's write time ten seconds before the cache's makes the cache the
            // newer file, so the values below can only come from it.
            File.SetLastWriteTimeUtc(strFile, File.GetLastWriteTimeUtc(strCache).AddSeconds(-10));
            CTurboDataSet cached = new CTurboDataSet();
            cached.readXml(strFile, true);
            Assert.Equal("Yes", cached.getTable("Languages").getItem("eng", 0));
            // The strEmpty row had no deu cell in the XML and still reads as an empty string from
            // the cache.
            Assert.Equal("", cached.getTable("Languages").getItem("deu", 2));
        }

        [Fact]
        public void getStringFallsBackToEnglishAndMarksMissingKeys()
        {
            CBaseLanguageResourceManager rm = new CBaseLanguageResourceManager(writeLanguageFile());
            int nChanged = 0;
            rm.languageChangedEvent += (a_sender, a_args) => nChanged++;
            // One setLanguage call raises languageChangedEvent exactly once.
            rm.setLanguage("deu");
            Assert.Equal(1, nChanged);
            Assert.Equal("Ja", rm.getString("strBoth"));
            // The German text "$$" counts as missing, so the English text is returned.
            Assert.Equal("Only", rm.getString("strEngOnly"));
            // A key whose row has no text and a key with no row both give "$$" followed by the
            // key; passing true as the second argument gives null instead.
            Assert.Equal("$$strEmpty", rm.getString("strEmpty"));
            Assert.Equal("$$strNone", rm.getString("strNone"));
            Assert.Null(rm.getString("strNone", true));
            // The available languages follow the eng and deu columns of the table, in that order.
            Assert.Equal(new[] { "eng", "deu" }, Array.ConvertAll(rm.getAvailableLanguages(), a_culture => a_culture.ThreeLetterISOLanguageName));


            CTurboDataSet dataSet = new CTurboDataSet();
            dataSet.readXml(writeLanguageFile());
            CLanguageResourceManager installerRm = new CLanguageResourceManager(dataSet.getTable("Languages"));
            // fra has no column in the table: getLanguage still reports it, while getString falls
            // back to the English text.
            installerRm.setLanguage("fra");
            Assert.Equal("fra", installerRm.getLanguage());
            Assert.Equal("Yes", installerRm.getString("strBoth"));
            // getFromISO gives a culture for a known three-letter code and null for an unknown
            // one.
            Assert.NotNull(CISOSupport.getFromISO("fra"));
            Assert.Null(CISOSupport.getFromISO("xyz"));
        }

        [Fact]
        public void languageManagerFindsBareFileNamesAndSetsGlobalLanguage()
        {
            // A bare file name without a folder is enough to find the language file, and asking
            // again for the same name returns the same manager instance.
            CBaseLanguageResourceManager rm = CLanguageManager.getLanguageResourceManager("SdcMemPenGUILanguages.xml");
            Assert.Same(rm, CLanguageManager.getLanguageResourceManager("SdcMemPenGUILanguages.xml"));
            string strOld = CLanguageManager.currentThreeLetterIsoLanguageName;
            try
            {
                CLanguageManager.setLanguage("deu");
                Assert.Equal("deu", rm.currentLanguage);
                // The global setLanguage reaches a manager handed out earlier, and its German text
                // for strCRCError is found, so no "$$" marker appears.
                Assert.False(rm.getString("strCRCError").StartsWith("$$"));
            }
            finally
            {
                // The language is process-wide, so the old one is put back even when an assertion
                // fails.
                CLanguageManager.setLanguage(strOld);
            }
        }
    }
}

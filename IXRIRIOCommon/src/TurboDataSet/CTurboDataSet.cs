/*
 * Holds named string tables and moves them between XML and an optional binary cache. readXml
 * either parses the XML through readXmlFile or, when asked and when the cache is fresh, loads the
 * cache through readCache; after a parse it writes the cache again through writeCache. Every
 * loaded table passes through addTable, so the tables already held stay and a table with the same
 * name is replaced. saveXml writes the same XML shape that readXmlFile reads, and writeCache
 * writes fields in exactly the order readCache reads them back, so those pairs must change
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using IXRIRIO.Common.Diagnostics;

namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// Named set of string tables, saved to and read from XML:
    /// <code>
    /// &lt;TurboDataSet name="set"&gt;
    ///   &lt;Table name="Languages"&gt;
    ///     &lt;Column name="ID" /&gt;&lt;Column name="eng" /&gt;
    ///     &lt;Row&gt;&lt;ID&gt;strHello&lt;/ID&gt;&lt;eng&gt;Hello&lt;/eng&gt;&lt;/Row&gt;
    ///   &lt;/Table&gt;
    /// &lt;/TurboDataSet&gt;
    /// </code>
    /// A cell element is named after its column (XmlConvert-encoded). Columns come from the Column
    /// elements, then from cell names in order of first appearance; a missing cell is "".
    /// </summary>
    public class CTurboDataSet
    {
        /// <summary>
        /// First string of a cache file; readCache throws InvalidDataException when it differs, and
        /// readXml then falls back to parsing the XML.
        /// </summary>
        private const string CACHE_MAGIC = "TurboDataSetCache1";

        /// <summary>
        /// Overwritten by the root's name attribute when the XML has one, and always overwritten by
        /// a successfully read cache.
        /// </summary>
        private string m_strName;
        /// <summary>
        /// Kept in insertion order, which is also the order in which saveXml and writeCache write
        /// the tables; addTable replaces a table with the same name in place.
        /// </summary>
        private List<CTurboDataTable> m_tables = new List<CTurboDataTable>();

        public CTurboDataSet()
            : this("TurboDataSet")
        {
        }

        public CTurboDataSet(string a_strName)
        {
            m_strName = a_strName;
        }

        internal IList<CTurboDataTable> tables
        {
            get { return m_tables; }
        }

        public void readXml(string a_strFile)
        {
            readXml(a_strFile, false);
        }

        /// <summary>
        /// With a_bUseCache the tables are read from the cache file Path.ChangeExtension(a_strFile, ".tmp")
        /// when it is not older than the XML file; otherwise the XML is parsed and the cache written.
        /// </summary>
        public void readXml(string a_strFile, bool a_bUseCache)
        {
            // Without the cache, the XML is parsed and no cache file is read or written.
            if (!a_bUseCache)
            {
                readXmlFile(a_strFile);
                return;
            }
            // For example, "lang.xml" gives the cache "lang.tmp" in the same folder.
            string strCacheFile = Path.ChangeExtension(a_strFile, ".tmp");
            // The cache is used only if it exists and was written at the same time as the XML or
            // later; an edited XML file makes the cache stale.
            if (File.Exists(strCacheFile) && File.GetLastWriteTimeUtc(strCacheFile) >= File.GetLastWriteTimeUtc(a_strFile))
            {
                try
                {
                    readCache(strCacheFile);
                    return;
                }
                catch (Exception exception)
                {
                    // An unreadable or foreign cache is only traced. readCache changes nothing
                    // until its whole file is read, so parsing the XML next starts from the same
                    // state.
                    CTracer.traceException("CTurboDataSet.readXml", exception, strCacheFile);
                }
            }
            // Reached when the cache is missing, stale or failed to load.
            readXmlFile(a_strFile);
            try
            {
                // Rewrites the cache from all tables now held, including any that were present
                // before this call.
                writeCache(strCacheFile);
            }
            catch (Exception exception)
            {
                // A failed cache write is only traced; the data just parsed stays loaded.
                CTracer.traceException("CTurboDataSet.readXml", exception, strCacheFile);
            }
        }

        public void saveXml(string a_strFile)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Writes UTF-8 without a byte order mark.
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(a_strFile, settings))
            {
                writer.WriteStartElement("TurboDataSet");
                writer.WriteAttributeString("name", m_strName);
                foreach (CTurboDataTable table in m_tables)
                {
                    writer.WriteStartElement("Table");
                    writer.WriteAttributeString("name", table.name);
                    foreach (string strColumn in table.columns)
                    {
                        writer.WriteStartElement("Column");
                        writer.WriteAttributeString("name", strColumn);
                        writer.WriteEndElement();
                    }
                    for (int nRow = 0; nRow < table.rowCount; nRow++)
                    {
                        writer.WriteStartElement("Row");
                        for (int nColumn = 0; nColumn < table.columns.Count; nColumn++)
                        {
                            string strValue = table.getItem(nColumn, nRow);
                            // Empty cells are left out. readXmlFile turns missing cells back into
                            // "", so the values come back unchanged, and a row of only empty cells
                            // is written as an empty Row.
                            if (strValue.Length > 0)
                            {
                                // Encodes column names into valid element names, for example "my
                                // col" becomes "my_x0020_col"; readXmlFile decodes them with
                                // XmlConvert.DecodeName.
                                writer.WriteElementString(XmlConvert.EncodeLocalName(table.columns[nColumn]), strValue);
                            }
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        public CTurboDataTable getTable(string a_strName)
        {
            // Returns the first table with that exact name, or null when there is none.
            return m_tables.Find(a_table => a_table.name == a_strName);
        }

        /// <summary>
        /// Adds the table; a table of the same name is replaced.
        /// </summary>
        public void addTable(CTurboDataTable a_table)
        {
            // Compares names with ==, so matching is case-sensitive and ordinal.
            int nIndex = m_tables.FindIndex(a_existing => a_existing.name == a_table.name);
            if (nIndex >= 0)
            {
                // Replacing in place keeps the position the older table had in the list.
                m_tables[nIndex] = a_table;
            }
            else
            {
                m_tables.Add(a_table);
            }
        }

        private void readXmlFile(string a_strFile)
        {
            XmlDocument document = new XmlDocument();
            // Keeps whitespace inside cell text. Whitespace between elements then appears as extra
            // child nodes, which the element check below skips.
            document.PreserveWhitespace = true;
            document.Load(a_strFile);
            XmlElement root = document.DocumentElement;
            // Without a name attribute the current set name is kept.
            if (root.HasAttribute("name"))
            {
                m_strName = root.GetAttribute("name");
            }
            // Only direct Table children of the root are read; Column and Row below are matched
            // the same way.
            foreach (XmlElement tableElement in root.SelectNodes("Table"))
            {
                CTurboDataTable table = new CTurboDataTable(tableElement.GetAttribute("name"));
                foreach (XmlElement columnElement in tableElement.SelectNodes("Column"))
                {
                    table.addColumn(columnElement.GetAttribute("name"));
                }
                foreach (XmlElement rowElement in tableElement.SelectNodes("Row"))
                {
                    List<string> row = new List<string>();
                    foreach (XmlNode cell in rowElement.ChildNodes)
                    {
                        if (cell.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        // Decodes the element name that saveXml encoded, so "my_x0020_col" becomes
                        // "my col".
                        string strColumn = XmlConvert.DecodeName(cell.LocalName);
                        int nColumn = table.indexOfColumn(strColumn);
                        // A cell naming an unknown column appends that column. With columns ID and
                        // eng, a cell <ger> becomes column 2 for this row and for all later rows.
                        if (nColumn < 0)
                        {
                            table.addColumn(strColumn);
                            nColumn = table.columns.Count - 1;
                        }
                        // Fills skipped columns with "". A row that has only an eng cell (index 1)
                        // becomes ["", "Hello"].
                        while (row.Count <= nColumn)
                        {
                            row.Add("");
                        }
                        // If the same column appears twice in one row, the last cell wins.
                        row[nColumn] = cell.InnerText;
                    }
                    // Rows read before a column was added stay shorter; CTurboDataTable.getItem
                    // returns "" past a row's end.
                    table.addRow(row.ToArray());
                }
                // A table named like one already held, even one read earlier from this same file,
                // replaces it.
                addTable(table);
            }
        }

        private void writeCache(string a_strCacheFile)
        {
            // File.Create replaces an existing cache. BinaryWriter prefixes each string with its
            // length, and readCache relies on that.
            using (BinaryWriter writer = new BinaryWriter(File.Create(a_strCacheFile), Encoding.UTF8))
            {
                writer.Write(CACHE_MAGIC);
                writer.Write(m_strName);
                writer.Write(m_tables.Count);
                foreach (CTurboDataTable table in m_tables)
                {
                    writer.Write(table.name);
                    writer.Write(table.columns.Count);
                    foreach (string strColumn in table.columns)
                    {
                        writer.Write(strColumn);
                    }
                    // The row count is followed by rowCount times columns.Count cells in row
                    // order. getItem returns "" for short rows, so each row on disk has exactly
                    // one cell per column.
                    writer.Write(table.rowCount);
                    for (int nRow = 0; nRow < table.rowCount; nRow++)
                    {
                        for (int nColumn = 0; nColumn < table.columns.Count; nColumn++)
                        {
                            writer.Write(table.getItem(nColumn, nRow));
                        }
                    }
                }
            }
        }

        private void readCache(string a_strCacheFile)
        {
            // Tables are collected in a local list and applied only after the whole file is read,
            // so a failure partway through leaves the set untouched.
            List<CTurboDataTable> tables = new List<CTurboDataTable>();
            string strName;
            using (BinaryReader reader = new BinaryReader(File.OpenRead(a_strCacheFile), Encoding.UTF8))
            {
                if (reader.ReadString() != CACHE_MAGIC)
                {
                    throw new InvalidDataException("Not a TurboDataSet cache file: " + a_strCacheFile);
                }
                strName = reader.ReadString();
                int nTables = reader.ReadInt32();
                for (int nTable = 0; nTable < nTables; nTable++)
                {
                    CTurboDataTable table = new CTurboDataTable(reader.ReadString());
                    int nColumns = reader.ReadInt32();
                    for (int nColumn = 0; nColumn < nColumns; nColumn++)
                    {
                        table.addColumn(reader.ReadString());
                    }
                    int nRows = reader.ReadInt32();
                    for (int nRow = 0; nRow < nRows; nRow++)
                    {
                        // Each row has exactly the stored column count, matching what writeCache
                        // wrote.
                        string[] row = new string[nColumns];
                        for (int nColumn = 0; nColumn < nColumns; nColumn++)
                        {
                            row[nColumn] = reader.ReadString();
                        }
                        table.addRow(row);
                    }
                    tables.Add(table);
                }
            }
            // The name and tables are applied only now, through addTable, so tables already held
            // with other names are kept.
            m_strName = strName;
            foreach (CTurboDataTable table in tables)
            {
                addTable(table);
            }
        }
    }
}

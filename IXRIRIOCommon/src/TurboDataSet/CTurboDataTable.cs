/*
 * Stores one table as a column name list plus rows of string arrays that may be shorter or longer
 * than the column list. normalize pads rows on the way in, and getItem treats any missing or null
 * cell as "", so rows added before a later addColumn keep working. getRow and setItem pad a short
 * stored row in place before it is handed out or written. sort reorders the row list in a stable
 * way by one column's text.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// Named table of string cells with named columns. Rows are string arrays; a missing or null
    /// cell reads as "".
    /// </summary>
    public class CTurboDataTable
    {
        private string m_strName;
        private List<string> m_columns = new List<string>();
        /// <summary>
        /// A row may be shorter than m_columns when columns were added after it; no code here
        /// shortens a longer row.
        /// </summary>
        private List<string[]> m_rows = new List<string[]>();

        public CTurboDataTable(string a_strName)
        {
            m_strName = a_strName;
        }

        internal string name
        {
            get { return m_strName; }
        }

        internal IList<string> columns
        {
            get { return m_columns; }
        }

        /// <summary>
        /// Gives the same value as getRowCount.
        /// </summary>
        public int rowCount
        {
            get { return m_rows.Count; }
        }

        public int getRowCount()
        {
            return m_rows.Count;
        }

        public void addColumn(string a_strName)
        {
            m_columns.Add(a_strName);
        }

        public void addRow()
        {
            // A fresh array of nulls; normalize turns every cell into "".
            addRow(new string[m_columns.Count]);
        }

        /// <summary>
        /// Adds a copy of the row; a shorter row is padded with "", a longer one keeps its extra cells.
        /// </summary>
        public void addRow(string[] a_row)
        {
            // normalize copies the array, so changing the caller's array later does not change the
            // table.
            m_rows.Add(normalize(a_row));
        }

        public void setRow(string[] a_row, int a_nRow)
        {
            m_rows[a_nRow] = normalize(a_row);
        }

        /// <summary>
        /// Returns the stored array itself, not a copy: writes into it change the table. A short
        /// row is first padded and stored back, so every column index is valid.
        /// </summary>
        public string[] getRow(int a_nRow)
        {
            string[] row = m_rows[a_nRow];
            if (row.Length < m_columns.Count)
            {
                row = normalize(row);
                m_rows[a_nRow] = row;
            }
            return row;
        }

        public void deleteRow(int a_nRow)
        {
            m_rows.RemoveAt(a_nRow);
        }

        public int indexOfColumn(string a_strColumn)
        {
            return m_columns.IndexOf(a_strColumn);
        }

        public bool containsColumn(string a_strColumn)
        {
            return m_columns.Contains(a_strColumn);
        }

        public int findRowIndex(string a_strColumn, string a_strValue)
        {
            return findRowIndex(indexOfColumn(a_strColumn), a_strValue);
        }

        /// <summary>
        /// Returns the first row whose cell equals the value exactly, or -1 for an unknown column
        /// or when no row matches. Searching for "" also matches missing cells, and a null value
        /// never matches because getItem never returns null.
        /// </summary>
        public int findRowIndex(int a_nColumn, string a_strValue)
        {
            if (a_nColumn < 0)
            {
                return -1;
            }
            for (int i = 0; i < m_rows.Count; i++)
            {
                if (getItem(a_nColumn, i) == a_strValue)
                {
                    return i;
                }
            }
            return -1;
        }

        public string getItem(string a_strColumn, int a_nRow)
        {
            int nColumn = indexOfColumn(a_strColumn);
            if (nColumn < 0)
            {
                // Unlike findRowIndex, an unknown column name throws here.
                throw new ArgumentException("Column '" + a_strColumn + "' not found in table '" + m_strName + "'.");
            }
            return getItem(nColumn, a_nRow);
        }

        public string getItem(int a_nColumn, int a_nRow)
        {
            string[] row = m_rows[a_nRow];
            // A column past this row's end counts as empty, so rows shorter than the column list
            // need no padding to be read.
            if (a_nColumn < 0 || a_nColumn >= row.Length)
            {
                return "";
            }
            return row[a_nColumn] ?? "";
        }

        public void setItem(string a_strColumn, int a_nRow, string a_strValue)
        {
            int nColumn = indexOfColumn(a_strColumn);
            if (nColumn < 0)
            {
                throw new ArgumentException("Column '" + a_strColumn + "' not found in table '" + m_strName + "'.");
            }
            // Goes through getRow so that a row shorter than the column list is padded first. A
            // null value is stored as "".
            getRow(a_nRow)[nColumn] = a_strValue ?? "";
        }

        /// <summary>
        /// Sorts the rows by the text of one column (ordinal, stable).
        /// </summary>
        public void sort(string a_strColumn)
        {
            int nColumn = indexOfColumn(a_strColumn);
            if (nColumn < 0)
            {
                throw new ArgumentException("Column '" + a_strColumn + "' not found in table '" + m_strName + "'.");
            }
            // Snapshot of the current order: m_rows is overwritten in place below, while the
            // comparer still reads the original rows through getItem.
            List<string[]> sorted = new List<string[]>(m_rows);
            int[] order = new int[sorted.Count];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            // Indices are sorted rather than rows, and ties fall back to the original index, which
            // makes the unstable Array.Sort stable. Values ["b","a","b"] give the order [1,0,2].
            Array.Sort(order, (a_nLeft, a_nRight) =>
            {
                int nResult = string.CompareOrdinal(getItem(nColumn, a_nLeft), getItem(nColumn, a_nRight));
                return nResult != 0 ? nResult : a_nLeft.CompareTo(a_nRight);
            });
            for (int i = 0; i < order.Length; i++)
            {
                m_rows[i] = sorted[order[i]];
            }
        }

        private string[] normalize(string[] a_row)
        {
            // The length is the larger of the row length and the column count. With 3 columns,
            // ["x"] becomes ["x","",""], a row of 4 cells keeps all 4, and a null row becomes 3
            // empty cells.
            string[] row = new string[Math.Max(a_row == null ? 0 : a_row.Length, m_columns.Count)];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = (a_row != null && i < a_row.Length ? a_row[i] : null) ?? "";
            }
            return row;
        }
    }
}

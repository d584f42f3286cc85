/*
 * Adds editing to the base language manager, whose table holds one row per string with an "ID"
 * column and one column per language named by its three-letter ISO code. Strings can be added or
 * changed for the current language, IDs listed, and the next numeric ID found.
 */
using IXRIRIO.BaseResourceManager;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXRIRIO.CommonWPFControls
{   
    public class CWPFLanguageResourceManager : CBaseLanguageResourceManager
    {
        public CWPFLanguageResourceManager(String a_strXMLFile)
            : base(a_strXMLFile)
        {}

        public CWPFLanguageResourceManager(TurboDataSet.CTurboDataTable a_languageTable)
            : base(a_languageTable)
        { }

        public void translateControl(FrameworkElement a_FrameworkElement)
        {
             translateObject(a_FrameworkElement);
        }

        public void setString(String a_strDesc, String a_strValue)
        {
            int nRowIndex = m_mainTable.findRowIndex("ID", a_strDesc);

            if (nRowIndex < 0)
            {
                nRowIndex = m_mainTable.rowCount;
                m_mainTable.addRow();
                m_mainTable.setItem("ID", nRowIndex, a_strDesc);
                // Sorting by ID moves the new row, so its index is looked up again.
                m_mainTable.sort("ID");

                nRowIndex = m_mainTable.findRowIndex("ID", a_strDesc);
            }


            // If the current language has no column the value is dropped, and a newly added row
            // keeps only its ID.
            if (m_mainTable.containsColumn(language))
            {
                m_mainTable.setItem(language, nRowIndex, a_strValue);


                foreach (System.Globalization.CultureInfo c in getAvailableLanguages())
                {
                    if (c.ThreeLetterISOLanguageName != language)
                    {

                        // Every other available language gets the literal "$$" for this row,
                        // overwriting any earlier text there.
                        m_mainTable.setItem(c.ThreeLetterISOLanguageName, nRowIndex, "$$");
                    }
                }
            }
        }

        public int getNextFreeIDNr()
        {
            int nMax = 0;

            for (int i = 0; i < m_mainTable.rowCount; ++i)
            {
                int nValue;
                String strID = m_mainTable.getItem("ID", i);

                // Non-numeric IDs are skipped: IDs "3", "17" and "abc" give 18, and an empty table
                // gives 1.
                if (Int32.TryParse(strID, out nValue) && nValue > nMax)
                    nMax = nValue;
            }

            return nMax + 1;
        }

        public bool containsString(string a_strDesc)
        {
            return getString(a_strDesc, true) != null;
        }

        public System.Collections.Generic.IList<string> getAllDescs()
        {
            // IDs come back in table order, which is sorted by ID after any row setString adds.
            string[] descs = new string[m_mainTable.rowCount];


            for (int i = 0; i < m_mainTable.rowCount; ++i)
            {
                descs[i] = m_mainTable.getItem("ID", i);
            }

            return descs;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.ResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseResourceManager
{
    /// <summary>
    /// Texts of one language table: column "ID" holds the key, one column per ISO 639-2 three-letter
    /// code ("eng", "deu") holds the texts. A text that is empty or starts with "$$" is missing.
    /// </summary>
    public class CBaseLanguageResourceManager
    {
        private const string ID_COLUMN = "ID";
        private const string ENGLISH = "eng";
        private const string MISSING_MARKER = "$$";

        protected CTurboDataTable m_mainTable;
        private string m_strLanguage;

        public event EventHandler languageChangedEvent;

        /// <summary>
        /// Reads the first table of a TurboDataSet XML file. A bare file name is looked up in the
        /// folders of the program's assemblies. A missing file gives an empty table (traced).
        /// </summary>
        public CBaseLanguageResourceManager(string a_strXmlFile)
        {
            m_strLanguage = CLanguageManager.currentThreeLetterIsoLanguageName;
            string strFile = findFile(a_strXmlFile);
            try
            {
                CTurboDataSet dataSet = new CTurboDataSet();
                dataSet.readXml(strFile);
                if (dataSet.tables.Count > 0)
                {
                    m_mainTable = dataSet.tables[0];
                }
            }
            catch (Exception exception)
            {
                CTracer.traceException("CBaseLanguageResourceManager", exception, strFile);
            }
            if (m_mainTable == null)
            {
                m_mainTable = new CTurboDataTable("Languages");
                m_mainTable.addColumn(ID_COLUMN);
                m_mainTable.addColumn(ENGLISH);
            }
        }

        public CBaseLanguageResourceManager(CTurboDataTable a_languageTable)
        {
            m_strLanguage = CLanguageManager.currentThreeLetterIsoLanguageName;
            m_mainTable = a_languageTable;
        }

        public string language
        {
            get { return m_strLanguage; }
        }

        public string currentLanguage
        {
            get { return m_strLanguage; }
        }

        /// <summary>
        /// Cultures of the language columns whose names are known three-letter codes.
        /// </summary>
        public CultureInfo[] getAvailableLanguages()
        {
            List<CultureInfo> cultures = new List<CultureInfo>();
            foreach (string strColumn in m_mainTable.columns)
            {
                CultureInfo culture = strColumn == ID_COLUMN ? null : CISOSupport.getCulture(strColumn);
                if (culture != null)
                {
                    cultures.Add(culture);
                }
            }
            return cultures.ToArray();
        }

        /// <summary>
        /// Text of the current language, else the English one, else "$$" + key.
        /// </summary>
        public string getString(string a_strKey)
        {
            return getString(a_strKey, false);
        }

        /// <summary>
        /// As getString, but returns null instead of the "$$" marker when a_bReturnNullIfMissing is set.
        /// </summary>
        public string getString(string a_strKey, bool a_bReturnNullIfMissing)
        {
            int nRow = m_mainTable.findRowIndex(ID_COLUMN, a_strKey);
            if (nRow >= 0)
            {
                foreach (string strLanguage in new string[] { m_strLanguage, ENGLISH })
                {
                    int nColumn = m_mainTable.indexOfColumn(strLanguage);
                    string strText = nColumn < 0 ? "" : m_mainTable.getItem(nColumn, nRow);
                    if (strText.Length > 0 && !strText.StartsWith(MISSING_MARKER))
                    {
                        return strText;
                    }
                }
            }
            return a_bReturnNullIfMissing ? null : MISSING_MARKER + a_strKey;
        }

        public void setLanguage(string a_strIso3Language)
        {
            if (m_strLanguage == a_strIso3Language)
            {
                return;
            }
            m_strLanguage = a_strIso3Language;
            if (languageChangedEvent != null)
            {
                languageChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Walks the WPF logical tree of a_object and sets Title/Header/Text/Content of named
        /// elements from the keys "Name" or "Name.Property". WPF types stay inside CWpfTranslator.
        /// </summary>
        public void translateObject(object a_object)
        {
            CWpfTranslator.translate(this, a_object);
        }

        internal static string findFile(string a_strFile)
        {
            if (Path.GetFileName(a_strFile) != a_strFile)
            {
                return a_strFile;
            }
            List<string> folders = new List<string>();
            folders.Add(AppDomain.CurrentDomain.BaseDirectory);
            folders.Add(Path.GetDirectoryName(typeof(CBaseLanguageResourceManager).Assembly.Location));
            if (Assembly.GetEntryAssembly() != null)
            {
                folders.Add(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                {
                    folders.Add(Path.GetDirectoryName(assembly.Location));
                }
            }
            foreach (string strFolder in folders)
            {
                string strPath = Path.Combine(strFolder, a_strFile);
                if (File.Exists(strPath))
                {
                    return strPath;
                }
            }
            return a_strFile;
        }
    }
}

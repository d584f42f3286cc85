using System;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Holds the global UI language (ISO 639-2 three-letter code) and one language manager per XML file.
    /// </summary>
    public static class CLanguageManager
    {
        private static readonly object m_lock = new object();
        private static string m_strLanguage = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
        private static Dictionary<string, CBaseLanguageResourceManager> m_managers = new Dictionary<string, CBaseLanguageResourceManager>(StringComparer.OrdinalIgnoreCase);

        public static string currentThreeLetterIsoLanguageName
        {
            get { return m_strLanguage; }
        }

        /// <summary>
        /// Returns the manager of the file, created on first request with the global language.
        /// </summary>
        public static CBaseLanguageResourceManager getLanguageResourceManager(string a_strXmlFile)
        {
            lock (m_lock)
            {
                CBaseLanguageResourceManager manager;
                if (!m_managers.TryGetValue(a_strXmlFile, out manager))
                {
                    manager = new CBaseLanguageResourceManager(a_strXmlFile);
                    m_managers.Add(a_strXmlFile, manager);
                }
                return manager;
            }
        }

        /// <summary>
        /// Sets the global language and passes it on to every manager handed out.
        /// </summary>
        public static void setLanguage(string a_strIso3Language)
        {
            List<CBaseLanguageResourceManager> managers;
            lock (m_lock)
            {
                m_strLanguage = a_strIso3Language;
                managers = new List<CBaseLanguageResourceManager>(m_managers.Values);
            }
            foreach (CBaseLanguageResourceManager manager in managers)
            {
                manager.setLanguage(a_strIso3Language);
            }
        }
    }
}

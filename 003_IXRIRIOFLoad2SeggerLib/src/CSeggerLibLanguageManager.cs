using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;

namespace IXRIRIO.FLoad2SeggerLib
{
    /// <summary>
    /// Stores the language-dependent resources for the LegacyLib.
    /// It is an internal class. Use the <see cref="CLanguageManager"/> object instead.
    /// </summary>
    static class CSeggerLibLanguageManager
    {
        #region Fields
        /// <summary>
        /// Loaded once, on the first use of this class. If loading fails, every later call throws
        /// TypeInitializationException.
        /// </summary>
        private static CBaseLanguageResourceManager m_languageMan = CLanguageManager.getLanguageResourceManager("F-Load2LegacyLibLanguages.xml");
        #endregion

        #region Methods
        public static string getString(string a_strKey)
        {
            return m_languageMan.getString(a_strKey);
        }

        public static void translateObject(object a_object)
        {
            m_languageMan.translateObject(a_object);
        }
        #endregion
    }
}

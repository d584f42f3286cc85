/*
 * Gives the library one shared translator, loaded from its own language resource file, and
 * forwards string lookup and object translation to it.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;


namespace IXRIRIO.FLoad2SspLib
{
    //**********************************************************************
    /// <summary>
    /// Provides methods for language translation.
    /// </summary>
    static class CSspLibLanguageManager
    //**********************************************************************
    {
        #region Member variables
        
        /// <summary>
        /// The static initializer runs once, before the class is first used, so both methods share
        /// this one resource manager.
        /// </summary>
        static CBaseLanguageResourceManager m_languageMan = CLanguageManager.getLanguageResourceManager("F-Load2SspLibLanguages.xml");

        #endregion

        #region Interface

        //.....................................................................
		public static string getString(string a_strKey)
        //.....................................................................
        {
            return m_languageMan.getString(a_strKey);
        }

		//.....................................................................
		public static void translateObject(object a_object)
        //.....................................................................
        {
            m_languageMan.translateObject(a_object);
        }

        #endregion
    }
}

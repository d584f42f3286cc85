/*
 * Loads the language resources from F-Load2LogicLanguages.xml once, when the class is first used,
 * and forwards string lookups and object translation to them.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;

namespace IXRIRIO.FLoad2Logic
{
    internal static class CFLoad2LogicLanguageManager
    {
        private static CBaseLanguageResourceManager m_languageMan = CLanguageManager.getLanguageResourceManager( "F-Load2LogicLanguages.xml" );

        public static string getString( string a_strKey )
        {
            return m_languageMan.getString( a_strKey );
        }

        public static void translateObject( object a_object )
        {
            m_languageMan.translateObject( a_object );
        }
    }
}

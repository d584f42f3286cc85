/*
 * Holds one shared language resource manager, created by the static constructor from the named
 * language file when the class is first used. The conversion functions and the dialog read their
 * texts through it.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
    public class CTrovisE71LanguageManager
    {
        protected const string SPRACHDATENBANK_NAME = "TrovisE71Functions_Language.xml";  //NICHT AENDERUNG LOKALISIERUNG!

        private static CWPFLanguageResourceManager m_RessourceManager;
        public static CWPFLanguageResourceManager ressourceManager
        {
            get
            {
                return m_RessourceManager;
            }

        }

        static CTrovisE71LanguageManager()
        {

            m_RessourceManager = new CWPFLanguageResourceManager(SPRACHDATENBANK_NAME);
            
           
        }
    }
}

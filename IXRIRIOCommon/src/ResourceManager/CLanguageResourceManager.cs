using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.ResourceManager
{
    /// <summary>
    /// Language table manager of the installer; shares the implementation of CBaseLanguageResourceManager.
    /// </summary>
    public class CLanguageResourceManager : CBaseLanguageResourceManager
    {
        public CLanguageResourceManager(string a_strXmlFile)
            : base(a_strXmlFile)
        {
        }

        public CLanguageResourceManager(CTurboDataTable a_languageTable)
            : base(a_languageTable)
        {
        }

        public string getLanguage()
        {
            return language;
        }
    }
}

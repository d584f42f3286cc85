using IXRIRIO.Common;

namespace IXRIRIO.FLoad2BaseLib
{
  internal static class CFLoad2BaseLibResources
  {
    #region //---   Public static read-only variables   ------------------------

    internal static readonly IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager LANGUAGE_MANAGER = CLanguageManager.getLanguageResourceManager("F-Load2BaseLibLanguages.xml");

    #endregion //---   Public static read-only variables   ------------------------
  }
}

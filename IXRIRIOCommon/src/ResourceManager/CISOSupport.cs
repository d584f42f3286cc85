using System;
using System.Globalization;

namespace IXRIRIO.ResourceManager
{
    /// <summary>
    /// Maps ISO 639-2 three-letter language codes ("eng", "deu") to neutral cultures.
    /// </summary>
    public static class CISOSupport
    {
        /// <summary>
        /// Returns the neutral CultureInfo of a three-letter code, or null for an unknown code.
        /// </summary>
        public static object getFromISO(string a_strIso3)
        {
            return getCulture(a_strIso3);
        }

        internal static CultureInfo getCulture(string a_strIso3)
        {
            if (string.IsNullOrEmpty(a_strIso3) || a_strIso3.Length != 3)
            {
                return null;
            }
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (culture != CultureInfo.InvariantCulture && string.Equals(culture.ThreeLetterISOLanguageName, a_strIso3, StringComparison.OrdinalIgnoreCase))
                {
                    return culture;
                }
            }
            return null;
        }
    }
}

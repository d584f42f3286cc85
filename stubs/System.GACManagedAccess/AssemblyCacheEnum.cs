// Stand-in for System.GACManagedAccess (Windows GAC API): enumerates the display names of the assemblies
// in the stand-in cache (see AssemblyCache.cs), all of them or those with the given name.
using System;
using System.Collections.Generic;

namespace System.GACManagedAccess
{
    public class AssemblyCacheEnum
    {
        private List<string> m_astrNames = new List<string>();
        private int m_nIndex;

        public AssemblyCacheEnum(string a_strAssemblyName)
        {
            foreach (KeyValuePair<string, string> entry in AssemblyCache.getEntries())
            {
                string strName = entry.Key.Split(',')[0].Trim();
                if (a_strAssemblyName == null || string.Equals(strName, a_strAssemblyName.Split(',')[0].Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    m_astrNames.Add(entry.Key);
                }
            }
        }

        public string GetNextAssembly()
        {
            if (m_nIndex >= m_astrNames.Count)
            {
                return null;
            }
            return m_astrNames[m_nIndex++];
        }
    }
}

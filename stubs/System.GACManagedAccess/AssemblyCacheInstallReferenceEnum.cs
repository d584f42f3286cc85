// Stand-in for System.GACManagedAccess (Windows GAC API): enumerates the install references of one
// assembly of the stand-in cache (see AssemblyCache.cs), given by its display name.
using System;
using System.Collections.Generic;

namespace System.GACManagedAccess
{
    public class AssemblyCacheInstallReferenceEnum
    {
        private List<InstallReference> m_references = new List<InstallReference>();
        private int m_nIndex;

        public AssemblyCacheInstallReferenceEnum(string a_strAssemblyName)
        {
            string strVersionDir = AssemblyCache.findVersionPath(a_strAssemblyName);
            if (strVersionDir != null)
            {
                m_references = AssemblyCache.readReferences(strVersionDir);
            }
        }

        public InstallReference GetNextReference()
        {
            if (m_nIndex >= m_references.Count)
            {
                return null;
            }
            return m_references[m_nIndex++];
        }
    }
}

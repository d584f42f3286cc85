// Stand-in for System.GACManagedAccess (Windows GAC API): one install reference (scheme, identifier,
// description) that keeps an assembly in the cache.
using System;

namespace System.GACManagedAccess
{
    public class InstallReference
    {
        private Guid m_guidScheme;
        private string m_strIdentifier;
        private string m_strDescription;

        public InstallReference(Guid a_guidScheme, string a_strIdentifier, string a_strDescription)
        {
            m_guidScheme = a_guidScheme;
            m_strIdentifier = a_strIdentifier;
            m_strDescription = a_strDescription;
        }

        public Guid GuidScheme { get { return m_guidScheme; } }
        public string Identifier { get { return m_strIdentifier; } }
        public string Description { get { return m_strDescription; } }
    }
}

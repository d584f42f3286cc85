using System;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Base of the per-module extensions that a module data set names in _Info/ASSEMBLY
    /// ("assembly:class"); the module passes name, language and install path, and calls the two hooks
    /// around its uninstall steps. The defaults only keep the values.
    /// </summary>
    public class CModuleEx
    {
        protected string m_strName = "";
        protected string m_strLanguage = "";
        protected string m_strInstallPath = "";

        public CModuleEx()
        {
        }

        public virtual void setName(string a_strName)
        {
            m_strName = a_strName;
        }

        public virtual void setLanguage(string a_strLanguage)
        {
            m_strLanguage = a_strLanguage;
        }

        public virtual void setInstallPath(string a_strInstallPath)
        {
            m_strInstallPath = a_strInstallPath;
        }

        public virtual void addUninstallStepsBeforeUninstall()
        {
        }

        public virtual void addUninstallStepsAfterUninstall()
        {
        }
    }
}

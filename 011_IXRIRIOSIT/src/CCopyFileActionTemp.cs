using System;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// This class can be used to move files to a temporary location
    /// used in conjuntion with the class CLoadFile and SIT.Program.Main()
    /// (SITx)
    /// </summary>
    public class CCopyFileActionTemp : CCopyFileAction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strFilename">Filename to be moved.</param>
        /// <param name="a_strModuleName">Module where file was loaded from</param>
        /// <param name="a_rm">LanguageResourceManager (used to display text)</param>
        public CCopyFileActionTemp(string a_strFilename,
            string a_strModuleName, CLanguageResourceManager a_rm)
        {

            m_rm = a_rm;
            m_strModuleName = a_strModuleName;
            fileName = a_strFilename;
            // The file always goes to ProgramFiles\SITTemp, no matter which install path is set.
            m_strDestination =
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)+"\\SITTemp";

        }

        public override void setInstallPath(string a_strInstallPath)
        {
            //do nothing
        }

        public override void install(CIUninstallActionCollection a_addUninstallActions)
        {
            CInstallLog.writeLogLine("copy file (temp) following");
            CIUninstallActionCollection addUninstallActions = new CIUninstallActionCollection();
            // The directory actions are collected in a throwaway collection and discarded.
            // CDeleteTempFileAction removes the SITTemp folder instead.
            base.install(addUninstallActions);
            //forget about the uninstall-actions:
        }

        public override bool uninstall()
        {
            return true;
        }
    }
}

using System;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    /// <summary>
    /// Installs every module of the package without a window (/noGui), or, for a shared project
    /// package (/sharedProjectInstall:), every module not yet installed in the same or a newer
    /// version.
    /// </summary>
    public class CNoGuiInstallation
    {
        public CNoGuiInstallation()
        {
        }

        /// <summary>
        /// Returns CSIT.RETURN_CODE_OK, RETURN_CODE_REBOOT_REQUIRED when a file waits for a restart,
        /// or RETURN_CODE_ERROR when the package cannot be read, a dependency is missing or an
        /// action failed (the reason is in the log).
        /// </summary>
        public int install(string[] a_strArgs, CLanguageResourceManager a_rm, bool a_bLanguageGivenExplicit, bool a_bSharedProjectInstallationMode)
        {
            CInstallLog.writeLogLine("CNoGuiInstallation.install(" + string.Join(" ", a_strArgs) + ") sharedProjectInstallationMode=" + a_bSharedProjectInstallationMode.ToString());
            try
            {
                CMainInstallation installation = new CMainInstallation(null, a_rm, a_bLanguageGivenExplicit, true);
                installation.selectAll();
                if (a_bSharedProjectInstallationMode)
                {
                    installation.deselectInstalledModules();
                }
                string[] astrMissing = installation.getMissingDependencies();
                if (astrMissing.Length > 0)
                {
                    CInstallLog.writeLogLine(a_rm.getString("strDependencyMissing") + " " + string.Join("; ", astrMissing));
                    return CSIT.RETURN_CODE_ERROR;
                }
                installation.install();
            }
            catch (Exception e)
            {
                CInstallLog.writeLogLine("CNoGuiInstallation exception:" + e.ToString());
                return CSIT.RETURN_CODE_ERROR;
            }
            if (CMoveFileEx.isRestartPending())
            {
                return CSIT.RETURN_CODE_REBOOT_REQUIRED;
            }
            return CSIT.RETURN_CODE_OK;
        }
    }
}

/*
 * An install step, run in installSortId order; install records the undo steps it creates.
 */
using System;

namespace IXRIRIO.SIT
{
    public interface IInstallAction
    {
        int installSortId { get; }
        void install(CIUninstallActionCollection a_addUninstallActions);
        void setInstallPath(string a_strInstallPath);
        string getInstallText();
    }
}

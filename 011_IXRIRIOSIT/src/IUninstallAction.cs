/*
 * An undo step, run in uninstallSortId order; false keeps it recorded.
 */
using System;

namespace IXRIRIO.SIT
{
    public interface IUninstallAction
    {
        int uninstallSortId { get; }
        bool uninstall();
        void setUninstallPath(string a_strUninstallPath);
        string getUninstallText();
    }
}

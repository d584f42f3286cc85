/*
 * Add-on contract: the windows, menu items, toolbar items and list view columns it contributes,
 * setters for the database and registry path, and two start calls.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    public interface ITV4AddOn
    {
        IList<IAddOnWindow> addOnWindows { get; }
        IList<IAddOnMenuItem> addOnMenuItems { get; }
        IList<IAddOnToolBarItem> addOnToolBarItems { get; }
        IList<IAddOnListViewColumn> addOnListViewColumns { get; }
        void setDatabase(IBaseDatabase a_database);
        void setRegistryPath(string a_strRegistryPath);
        void startAddOn();
        void startAddOnsCompleted();
    }
}

/*
 * Adds the firmware update feature to the host application, contributing only menu items: a
 * separator followed by the firmware update entry. It returns null for windows, toolbar items and
 * list view columns, and the registry and start hooks do nothing. setDatabase must be called
 * before addOnMenuItems is read, because the update item is created there and is null until then.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using System.Windows.Controls;
using System.Windows;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// This class implements the ITV4AddOn interface
    /// </summary>
    public class CFirmwareUpdateAddOn : ITV4AddOn
    {
        #region private members
        CFirmwareUpdateMenuItem m_firmwareUpdateMenuItem;
        private CSeparatorMenuItem m_separatorMenuItem = new CSeparatorMenuItem();
        #endregion

        #region public members
        public IList<IAddOnWindow> addOnWindows
        {
            get { return null; }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            // Builds a new array on each read, with the separator placed before the update item.
            get { return new IAddOnMenuItem[] { m_separatorMenuItem, m_firmwareUpdateMenuItem }; }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get { return null; }
        }

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get { return null; }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            // Each call creates a new menu item, which subscribes to the database's events.
            m_firmwareUpdateMenuItem = new CFirmwareUpdateMenuItem(a_database);
        }

        public void setRegistryPath(string a_strRegistryPath)
        {
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
        }
        #endregion
    }
}

/*
 * Host entry point for the add-on; its only contribution is the menu list, which holds a single
 * CMainMenuEntry created once the database is supplied.
 */
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using Microsoft.Win32;

namespace IXRIRIO.MemopenAddOn
{
    public class CMemopenAddOn : ITV4AddOn
    {
        public IList<IAddOnWindow> addOnWindows { get { return null; } }

        public IList<IAddOnMenuItem> addOnMenuItems { get { return m_menuItems; } }        

        public IList<IAddOnToolBarItem> addOnToolBarItems { get { return null; } }

        public IList<IAddOnListViewColumn> addOnListViewColumns { get { return null; } }

        /// <summary>
        /// Call setRegistryPath first, because the entry reads the registry in its constructor
        /// using m_strRegistryPath; addOnMenuItems stays null until this runs.
        /// </summary>
        public void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_menuItems = new IAddOnMenuItem[] { new CMainMenuEntry(m_database, m_strRegistryPath) };
        }
        private string m_strRegistryPath;

        public void setRegistryPath(string a_strRegistryPath)
        {
            m_strRegistryPath = a_strRegistryPath;
        }
        private IAddOnMenuItem[] m_menuItems;

        public void startAddOn()
        {
            
        }

        public void startAddOnsCompleted()
        {
            
        }
        private IBaseDatabase m_database;



    }
}

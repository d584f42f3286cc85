/*
 * Builds a Memopen submenu for the host's main menu and keeps it in step with the host. The
 * constructor reads lists of supported version numbers from the registry, builds and translates
 * the menu tree, and subscribes to language, version and connection-state events from the database
 * and its remote-control object. On each version change the command-pen and logging entries are
 * shown or collapsed by checking the current version against those lists. An open device
 * connection disables every entry, and each click runs one operation through a new command object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using System.Windows.Controls;
using IXRIRIO.PureBaseTools;
using Microsoft.Win32;

namespace IXRIRIO.MemopenAddOn
{
    public class CMainMenuEntry : IAddOnMenuItem
    {
        /// <summary>
        /// Fixed placement values the host reads through IAddOnMenuItem; menuItem returns the root
        /// item built in the constructor.
        /// </summary>
        public string parentMenuItemName { get { return "m_ctrlMainMenu"; } }
        public string nextName { get { return "m_ctrlOptionMenuItem"; } }
        public int nextOffset { get { return 0; } }
        public int order { get { return 2000; } }
        public System.Windows.FrameworkElement menuItem { get { return m_ctrlMemopenMainMenuItem; } }

        private MenuItem m_ctrlMemopenMainMenuItem;
        private MenuItem m_ctrlMemopenReadMenuItem;
        private MenuItem m_ctrlMemopenWriteMenuItem;
        private MenuItem m_ctrlMemopenChangeStatusMenuItem;        
        private MenuItem m_ctrlMemopenCommandPenMenuItem;
        private MenuItem m_ctrlMemopenReadLoggingMenuItem;
        private MenuItem m_ctrlMemopenConnectionMenuItem;
        private Separator m_ctrlLoggingSeparator;

        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// Version numbers parsed from the registry; an entry is shown only while the database's
        /// current version number is in its list, so an empty list keeps it collapsed.
        /// </summary>
        private List<int> m_nCommandPenVersions = new List<int>();
        private List<int> m_nLoggingVersions = new List<int>();

        /// <summary>
        /// One resource manager for the whole add-on; the same instance is passed to every command
        /// object, so they receive the language last set by applyLanguage.
        /// </summary>
        private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("MemopenAddOnLanguages.xml");

        public CMainMenuEntry(IBaseDatabase a_database, string a_strRegistryPath)
        {
            m_database = a_database;
            // Must run before updateVisiblityOfMenuItems at the end of the constructor, which
            // reads both version lists.
            readVersionsFromRegistry(a_strRegistryPath);
            m_database.languageChangedEvent += m_database_languageChangedEvent;

            // Each Header is a path string handed to translateControl in applyLanguage. The
            // Items[n] indices match the insertion order below: read 0, write 1, separator 2,
            // change status 3, command pen 4, logging separator 5, read logging 6, separator 7,
            // connection 8. Reordering the Add calls without changing these strings breaks that
            // pairing.
            m_ctrlMemopenMainMenuItem = new MenuItem { Header = "MenuItem.Header", Name = "m_ctrlMemopenMainMenuItem" };

            m_ctrlMemopenReadMenuItem = new MenuItem { Header = "MenuItem.Items[0].Header", Name = "m_ctrlMemopenReadMenuItem" };
            m_ctrlMemopenReadMenuItem.Click += m_ctrlMemopenReadMenuItem_Click;

            m_ctrlMemopenWriteMenuItem = new MenuItem { Header = "MenuItem.Items[1].Header", Name = "m_ctrlMemopenWriteMenuItem" };
            m_ctrlMemopenWriteMenuItem.Click += m_ctrlMemopenWriteMenuItem_Click;

            m_ctrlMemopenChangeStatusMenuItem = new MenuItem { Header = "MenuItem.Items[3].Header", Name = "m_ctrlMemopenChangeStatusMenuItem" };
            m_ctrlMemopenChangeStatusMenuItem.Click += m_ctrlMemopenChangeStatusMenuItem_Click;

            m_ctrlMemopenCommandPenMenuItem = new MenuItem { Header = "MenuItem.Items[4].Header", Name = "m_ctrlMemopenCommandPenMenuItem" };
            m_ctrlMemopenCommandPenMenuItem.Click += m_ctrlMemopenCommandPenMenuItem_Click;

            m_ctrlMemopenReadLoggingMenuItem = new MenuItem { Header = "MenuItem.Items[6].Header", Name = "m_ctrlMemopenReadLoggingMenuItem" };
            m_ctrlMemopenReadLoggingMenuItem.Click += m_ctrlMemopenReadLoggingMenuItem_Click;

            m_ctrlMemopenConnectionMenuItem = new MenuItem { Header = "MenuItem.Items[8].Header", Name = "m_ctrlMemopenConnectionMenuItem" };
            m_ctrlMemopenConnectionMenuItem.Click += m_ctrlMemopenConnectionMenuItem_Click;

            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenReadMenuItem);
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenWriteMenuItem);
            m_ctrlMemopenMainMenuItem.Items.Add(new Separator());
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenChangeStatusMenuItem);
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenCommandPenMenuItem);

            // Kept in a field, unlike the other separators, so it can be collapsed together with
            // the logging entry.
            m_ctrlLoggingSeparator = new Separator();
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlLoggingSeparator);
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenReadLoggingMenuItem);

            m_ctrlMemopenMainMenuItem.Items.Add(new Separator());
            m_ctrlMemopenMainMenuItem.Items.Add(m_ctrlMemopenConnectionMenuItem);

            // Runs after every item is added so the translation covers the complete tree.
            applyLanguage();

            // The cast throws if the stored value has another type, and a null value makes the
            // subscription on the next line throw.
            m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
            m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent += applicationRemoteControl_isDeviceConnectionOpenChangedEvent;
            m_applicationRemoteControl.versionChangedEvent += m_applicationRemoteControl_versionChangedEvent;            
            // Sets the initial visibility, since versionChangedEvent only reports later changes.
            updateVisiblityOfMenuItems();
        }

        /// <summary>
        /// Joins a fixed prefix, the database's module key and the add-on's own path, then opens
        /// that key read-only under HKEY_LOCAL_MACHINE.
        /// </summary>
        void readVersionsFromRegistry(string a_strRegistryPath)
        {
            string keyName = "Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\";
            keyName += m_database.getAdditionalValue("ModuleFullKey") as string;
            keyName += "\\AddOns\\";
            keyName += a_strRegistryPath;
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);

            // A missing key leaves both lists empty, which collapses the command-pen and logging
            // entries.
            if (key != null)
            {
                try
                {
                    string strCommandPenVersions = key.GetValue("CommandPenVersions") as string;
                    if (strCommandPenVersions != null)
                    {
                        // The value is comma-separated integers, e.g. "3,5" gives [3,5]. int.Parse
                        // throws on a non-number or an empty piece, and the exception leaves the
                        // constructor. The finally block still closes the key.
                        string[] strVersions = strCommandPenVersions.Split(',');
                        foreach (string versionStr in strVersions)
                        {
                            m_nCommandPenVersions.Add(int.Parse(versionStr));
                        }
                    }

                    // Same format as CommandPenVersions; either value may be absent on its own.
                    string strLoggingVersions = key.GetValue("LoggingVersions") as string;
                    if (strLoggingVersions != null)
                    {
                        string[] strVersions = strLoggingVersions.Split(',');
                        foreach (string versionStr in strVersions)
                        {
                            m_nLoggingVersions.Add(int.Parse(versionStr));
                        }
                    }
                }
                finally
                {
                    key.Close();
                }
            }

        }      

        private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            updateVisiblityOfMenuItems();
        }

        /// <summary>
        /// Tests each list separately: version 5 with command-pen list [3,5] and logging list [4]
        /// shows the command-pen entry and hides the logging entry with its separator.
        /// </summary>
        private void updateVisiblityOfMenuItems()
        {
            if (m_nCommandPenVersions.Contains(m_database.versionTable.currentVersionNr))
            {
                m_ctrlMemopenCommandPenMenuItem.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlMemopenCommandPenMenuItem.Visibility = Visibility.Collapsed;
            }

            if (m_nLoggingVersions.Contains(m_database.versionTable.currentVersionNr))
            {
                m_ctrlMemopenReadLoggingMenuItem.Visibility = Visibility.Visible;
                m_ctrlLoggingSeparator.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlMemopenReadLoggingMenuItem.Visibility = Visibility.Collapsed;
                m_ctrlLoggingSeparator.Visibility = Visibility.Collapsed;
            }
        }

        private void applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            // Disables every child, separators included, while a device connection is open, and
            // enables them once it closes. Each item is cast to FrameworkElement, which both
            // MenuItem and Separator are.
            MethodInvoker invokeMethod = delegate()
            {
                foreach (FrameworkElement menuElement in m_ctrlMemopenMainMenuItem.Items)
                {
                    menuElement.IsEnabled = !m_applicationRemoteControl.isDeviceConnectionOpen;
                }
            };

            // Controls are changed only inside the delegate passed to beginInvoke on a wrapper
            // around the root item, not directly in this handler.
            new CWPFInvokeWrapper(m_ctrlMemopenMainMenuItem).beginInvoke(invokeMethod);
        }

        /// <summary>
        /// Each click handler builds a new command object with the shared database and resource
        /// manager and calls one method on it, so no command state survives between clicks.
        /// </summary>
        private void m_ctrlMemopenReadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CReadMemoPenCommand readMemoPenCommand = new CReadMemoPenCommand(m_database, m_rm);
            readMemoPenCommand.read();
        }

        private void m_ctrlMemopenWriteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CWriteMemoPenCommand writeMemoPenCommand = new CWriteMemoPenCommand(m_database, m_rm);
            writeMemoPenCommand.write();
        }

        private void m_ctrlMemopenChangeStatusMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CReadWriteStatusMemoPenCommand readWriteStatusMemoPenCommand = new CReadWriteStatusMemoPenCommand(m_database, m_rm);
            readWriteStatusMemoPenCommand.readWriteStatus();
        }

        private void m_ctrlMemopenCommandPenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CCommandMemoPenCommand commandMemoPenCommand = new CCommandMemoPenCommand(m_database, m_rm);
            commandMemoPenCommand.writeCommandPen();
        }

        private void m_ctrlMemopenReadLoggingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CReadLoggingMemoPenCommand readLoggingMemoPenCommand = new CReadLoggingMemoPenCommand(m_database, m_rm);
            readLoggingMemoPenCommand.readLogging();
        }

        private void m_ctrlMemopenConnectionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CMemoPenBaseCommand memoPenBaseCommand = new CMemoPenBaseCommand(m_database, m_rm);
            memoPenBaseCommand.showConnectionDlg();
        }

        void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            applyLanguage();
        }

        /// <summary>
        /// Sets the language before translating, so translateControl uses the database's current
        /// language for the whole submenu.
        /// </summary>
        void applyLanguage()
        {
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_ctrlMemopenMainMenuItem);
        }
    }
}

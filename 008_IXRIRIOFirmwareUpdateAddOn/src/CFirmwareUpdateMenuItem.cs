/*
 * Provides a menu item, attached under "m_ctrlDeviceMenuItem", that opens the firmware update
 * wizard as a modal dialog over the main window. The item's text is translated from its own
 * language file at construction and again whenever the database raises a language change. While
 * the remote control reports an open device connection, the item is disabled. The host places it
 * using the parentMenuItemName, nextName, nextOffset and order properties.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using System.Resources;


namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// This class implements the IAddOnMenuItem interface
    /// </summary>
    public class CFirmwareUpdateMenuItem : IAddOnMenuItem
    {
        public CFirmwareUpdateMenuItem(IBaseDatabase a_database)
        {
            m_database = a_database;
            // Subscribed before the first translation, so later language switches also update the
            // item's text.
            a_database.languageChangedEvent += new EventHandler(a_database_languageChangedEvent);

            // A direct cast, so a stored value of another type throws InvalidCastException here.
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            m_applicationRemoteControl.isDeviceConnectionOpenChangedEvent += new EventHandler(m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent);
            translateControl();
            m_ctrlFirmwareUpdateMenuItem.Click += new RoutedEventHandler(m_ctrlFirmwareUpdateMenuItem_Click);
        }

        #region private members
        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_database;

        private MenuItem m_ctrlFirmwareUpdateMenuItem = new MenuItem() { Name = "m_ctrlFirmwareUpdateMenuItem" };
        CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("FirmwareUpdateAddOnLanguages.xml");

        /// <summary>
        /// Re-enables the item in every case, then starts the wizard only when the connect
        /// succeeded and was not aborted.
        /// </summary>
        private void connectCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAborted, object a_tag)
        {
            m_ctrlFirmwareUpdateMenuItem.IsEnabled = true;

            if (!a_bSuccessful)
            {
                return;
            }
            if (a_bAborted)
            {
                return;
            }

            startWizard();
        }

        private void startWizard()
        {
            //start the wizard for firmware update
            CFirmwareUpdateWizard l_CFirmwareUpdateWizard = new CFirmwareUpdateWizard(m_rm, m_database);
            // Owned by the main window; ShowDialog blocks until the wizard closes.
            l_CFirmwareUpdateWizard.Owner = Application.Current.MainWindow;
            l_CFirmwareUpdateWizard.ShowDialog();
        }
        #endregion

        #region private methods
        private void m_ctrlFirmwareUpdateMenuItem_Click(object sender, RoutedEventArgs e)
        {
            startWizard();
        }

        private void a_database_languageChangedEvent(object sender, EventArgs e)
        {
            translateControl();
        }

        private void translateControl()
        {
            // The language must be set before translating, or the item keeps the previous
            // language's text.
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_ctrlFirmwareUpdateMenuItem);
        }
        #endregion

        #region event handler
        private void m_applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            // The delegate reads isDeviceConnectionOpen when it runs, so the item reflects the
            // state at that moment, for example disabled while a connection is open.
            MethodInvoker l_delegate = 
                delegate
                {
                    m_ctrlFirmwareUpdateMenuItem.IsEnabled = !m_applicationRemoteControl.isDeviceConnectionOpen;
                };

            // The update is queued with beginInvoke on the wrapper built for the menu item rather
            // than set directly in the event handler.
            new CWPFInvokeWrapper(m_ctrlFirmwareUpdateMenuItem).beginInvoke(l_delegate);            
        }
        #endregion

        #region public members
        public string parentMenuItemName
        {
            get { return "m_ctrlDeviceMenuItem"; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            get { return 4001; }
        }

        public System.Windows.FrameworkElement menuItem
        {
            get { return m_ctrlFirmwareUpdateMenuItem; }
        }
        #endregion
    }
}

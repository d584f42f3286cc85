/*
 * Hosts the firmware update wizard in its own window, starting at a CWelcomePage with animation
 * switched off. It takes the main window's icon, translates itself, and then sets the shared
 * language manager to the resource manager's current language. Finishing and cancelling the wizard
 * both simply close the window.
 */
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;


namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// This class represents the firmware update wizard
    /// </summary>
    public partial class CFirmwareUpdateWizard : Window
    {
        #region constructors
        public CFirmwareUpdateWizard(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            InitializeComponent();

            // Depends on Application.Current.MainWindow being set, because its icon is read here.
            Icon = Application.Current.MainWindow.Icon;

            m_database = a_database;
            m_rm = a_rm;

			m_ctrlWizard.animationType = IXRIRIO.CommonWPFControls.Wizard.AnimationType.NONE;

            m_ctrlWizard.currentPage = new CWelcomePage(m_rm, m_database);

            m_rm.translateControl(this);

			// The global language manager is set to the same language this window was translated
			// with.
			IXRIRIO.Common.CLanguageManager.setLanguage(m_rm.currentLanguage);
        }
        #endregion

        #region private members
        /// <summary>
        /// The language resource manager
        /// </summary>
        CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// The database as IBaseDatabase
        /// </summary>
        private IBaseDatabase m_database;
        #endregion

        #region event handler
        /// <summary>
        /// No result is passed to the caller: finishing closes the window the same way cancelling
        /// does.
        /// </summary>
        private void m_ctrlWizard_finishedEvent(object sender, System.EventArgs e)
        {
            Close();
        }

        private void m_ctrlWizard_cancelEvent(object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion
    }
}

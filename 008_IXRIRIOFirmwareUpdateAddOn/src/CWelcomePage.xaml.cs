/*
 * Serves as the first page of the firmware update wizard, setting its logo and border images,
 * translating its controls and choosing which page follows. Each time a radio button is checked,
 * the next page is rebuilt, so the normal-mode button leads to the normal update page and any
 * other state leads to the expert page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using System.IO;
using System.Reflection;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    public partial class CWelcomePage : CWizardPage
	{
        private CWPFLanguageResourceManager m_rm;

        private IBaseDatabase m_database;
        

        public CWelcomePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
		{
            m_rm = a_rm;
            m_database = a_database;

			this.InitializeComponent();

            // add logo and border
            logoImageSource = this.FindResource("firmwareUpdateImage") as ImageSource;
            // CodeBase is a file URI, so Substring(8) strips its leading scheme prefix to leave a
            // path whose directory holds the border image.
            borderImageSource = CIconManager.getImage("FirmwareUpdateLeft.xaml", System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase.Substring(8)));

            // Runs after InitializeComponent so the controls to translate already exist.
            m_rm.translateControl(this);

            // set default next page
            setNextPage();
		}

        /// <summary>
        /// Set the next page.
        /// </summary>
        private void setNextPage()
        {
            // IsChecked is a nullable bool, so a null or false state falls through to the expert
            // page.
            if (m_ctrlNormalModeRadioButton.IsChecked == true)
            {
                nextPage = new CNormalUpdatePage(m_rm, m_database);
            }
            else
            {
                nextPage = new CExpertUpdatePage(m_rm, m_database);
            }

            // Gives the new page a link back to this page.
            nextPage.prevPage = this;
        }

        private void radioButtonChecked(object sender, RoutedEventArgs e)
        {
            setNextPage();
        }
	}
}

using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;

using IXRIRIO.CommonWPFControls.Wizard;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// This Class represents the last page of the wizard
	/// </summary>
	public partial class CFinishPage : CWizardPage
	{
		#region private members
		private CWPFLanguageResourceManager m_rm;
		#endregion

		#region constructors
		public CFinishPage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
		{
			InitializeComponent();

			logoImageSource = FindResource("firmwareUpdateImage") as ImageSource;

			m_rm = a_rm;
			m_rm.translateControl(this);
		}
		#endregion

		#region public methods
		/// <summary>
		/// This method sets an error message and shows it on the screen
		/// </summary>
		public void setErrorText(string a_strErrorMessage)
		{
			// Switches the page from the success image to the error image; the text replaces any
			// earlier message.
			m_ctrlFinishTextBlock.Text = a_strErrorMessage;
			// Collapsed rather than Hidden, though both images share a grid cell, so either way
			// only the error image shows.
			m_ctrlOKImage.Visibility = Visibility.Collapsed;
			m_ctrlErrorImage.Visibility = Visibility.Visible;
		}
		#endregion
	}
}

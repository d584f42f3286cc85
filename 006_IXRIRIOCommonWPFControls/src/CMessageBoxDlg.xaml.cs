using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Interaction logic for CMessageBoxDlg.xaml
    /// </summary>
    internal partial class CMessageBoxDlg : Window
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CMessageBoxDlg()
        {
            InitializeComponent();

            // Select none by default:
            pressedButton = 0;
        }

        /// <summary>
        /// Gets which button was pressed.
        /// </summary>
        public int pressedButton { get; private set; }

        /// <summary>
        /// Call-back.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void m_ctrlButton1_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = 1;

            // Setting DialogResult closes the modal window and makes ShowDialog return.
            DialogResult = true;
        }

        /// <summary>
        /// Call-back.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void m_ctrlButton2_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = 2;

            DialogResult = true;
        }

        /// <summary>
        /// Call-back.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void m_ctrlButton3_Click(object sender, RoutedEventArgs e)
        {
            pressedButton = 3;

            DialogResult = true;
        }

        /// <summary>
        /// Call-back.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsDefault button gets focus once the window has loaded, so its border shows as
            // focused and Space activates it. Only one of the three is ever set by CMessageBox.
            if (m_ctrlButton1.IsDefault)
            {
                m_ctrlButton1.Focus();
            }
            if (m_ctrlButton2.IsDefault)
            {
                m_ctrlButton2.Focus();
            }
            if (m_ctrlButton3.IsDefault)
            {
                m_ctrlButton3.Focus();
            }
        }
    }
}

/*
 * Dialog that edits a CZoomFactor through a slider shown in percent. Each slider move is written
 * straight into the object, and Cancel writes back the value captured when the window loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Interaction logic for CZoomDlg.xaml
    /// </summary>
    public partial class CZoomDlg : Window
    {
        /// <summary>
        /// Value read when the window loads; Cancel writes it back.
        /// </summary>
        double m_fStartZoomFactor;
        CZoomFactor m_zoomFactor;

        public CZoomDlg()
        {
            InitializeComponent();

            CWPFCommonLanguages.rm.translateControl(this);
            Title = CWPFCommonLanguages.rm.getString("CZoomDlg.Title");
        }

        public CZoomFactor zoomFactor
        {
            get
            {
                return m_zoomFactor;
            }
            set
            {
                m_zoomFactor = value;
                // The slider works in percent: a factor of 1.25 shows as 125. Setting it raises
                // ValueChanged, which writes the value back into the object.
                m_ctrlSlider.Value = m_zoomFactor.zoomFactor * 100.0;
            }
        }

        // -------------------------------------------
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The null check lets slider events arrive before zoomFactor is assigned.
            if (m_zoomFactor != null)
                m_zoomFactor.zoomFactor = e.NewValue / 100.0;
        }

        // -------------------------------------------
        private void CCancelButton_Click(object sender, RoutedEventArgs e)
        {
            m_zoomFactor.zoomFactor = m_fStartZoomFactor;
        }

        // -------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // zoomFactor must be assigned before the window loads, because Loaded and Cancel
            // dereference it without a check.
            m_fStartZoomFactor = m_zoomFactor.zoomFactor;
        }
    }
}

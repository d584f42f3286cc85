using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CLEDToggleButton.xaml
    /// <br/><br/>Classification:<br/>
    /// This class provides user control.
    /// </summary>
    public partial class CLEDToggleButton : UserControl
    {
        /// <summary>
        /// Selection result of the class
        /// </summary>
        public bool isChecked
        {
            get
            {
                // .Value requires IsChecked to be non-null. The toggle button is not set to
                // three-state, so a click never produces null.
                if (this.m_ctrlToggleButton.IsChecked.Value)
                {
                    return true;
                }

                return false;
            }
            set
            {
                // Setting the value from code does not raise Click, so the LED colour is updated
                // here as well.
                this.m_ctrlToggleButton.IsChecked = value;
                if (!value)
                {
                    // A new brush is created on every change, so later colour property changes do
                    // not alter a brush already shown.
                    this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
                    return;
                }
                this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
            }
        }

        /// <summary>
        /// Text from the description text block
        /// </summary>
        public string text
        {
            get
            {
                return this.m_ctrlTextBlock.Text;
            }
            set
            {
                this.m_ctrlTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Identification color of the CLEDToggleButton which represents the enabled state
        /// </summary>
        public System.Windows.Media.Color ellipseStrokeColor
        {
            get
            {
                return this.m_ElipseStrokeColor;
            }
            set
            {
                this.m_ElipseStrokeColor = value;
                // Only the outline changes here, and it does not depend on the checked state.
                this.m_ctrlEllipse.Stroke = new SolidColorBrush(this.m_ElipseStrokeColor);
            }
        }

        /// <summary>
        /// Identification color of the CLEDToggleButton which represents the active state
        /// </summary>
        public System.Windows.Media.Color ellipseFillColorActive
        {
            get
            {
                return this.m_EllipseFillColorActive;
            }
            set
            {
                this.m_EllipseFillColorActive = value;
                // The active colour is applied at once only while the button is checked.
                if (this.m_ctrlToggleButton.IsChecked == true)
                {
                    this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
                }
            }
        }

        /// <summary>
        /// Identification color of the CLEDToggleButton which represents the inactive state
        /// </summary>
        public System.Windows.Media.Color ellipseFillColorInactive
        {
            get
            {
                return this.m_EllipseFillColorInactive;
            }
            set
            {
                this.m_EllipseFillColorInactive = value;
                // The inactive colour is applied at once only while the button is unchecked.
                if (this.m_ctrlToggleButton.IsChecked != true)
                {
                    this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
                }
            }
        }

        /// <summary>
        /// Constructor of class CLEDToggleButton
        /// </summary>
        public CLEDToggleButton()
        {
            this.InitializeComponent();
            // Reads the toggle button's current state and writes it back. The fill below then
            // starts consistent with it.
            this.m_ctrlToggleButton.IsChecked = this.isChecked;
            this.m_ctrlEllipse.Stroke = new SolidColorBrush(this.m_ElipseStrokeColor);
            // Both fill colours come from field initializers, so the default LED is dark red when
            // off and red when on.
            if (this.isChecked)
            {
                this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
            }
            else
            {
                this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
            }
        }

        /// <summary>
        /// Handler of the Click event of the toggle button
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="e">event arguments</param>
        private void m_ctrlToggleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Click fires after the toggle, so IsChecked already holds the new state.
            if (this.m_ctrlToggleButton.IsChecked == true)
            {
                this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorActive);
                return;
            }
            this.m_ctrlEllipse.Fill = new SolidColorBrush(this.m_EllipseFillColorInactive);
        }

        /// <summary>
        /// Identification color of the CLEDToggleButton represents the enabled state
        /// </summary>
        protected System.Windows.Media.Color m_ElipseStrokeColor = Colors.Black;

        /// <summary>
        /// Identification color of the CLEDToggleButton which represents the active state
        /// </summary>
        protected System.Windows.Media.Color m_EllipseFillColorActive = Colors.Red;

        /// <summary>
        /// Identification color of the CLEDToggleButton which represents the inactive state
        /// </summary>
        protected System.Windows.Media.Color m_EllipseFillColorInactive = Colors.DarkRed;
    }
}

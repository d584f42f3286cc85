/*
 * Manual level control for an analog output. A check box switches manual mode, and a toggle button
 * switches the output on and off while manual mode is set. Both states live in dependency
 * properties. The isActive setter also swaps the mode symbol and button caption, which come from
 * static properties shared by every instance, so those must be assigned before the first toggle.
 * The four value properties raise PropertyChanged, so bound views follow values pushed in through
 * IManualLevelControl, for example by the polling adapter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IXRIRIO.TrovisE71Functions
{
    public partial class CAnalogOutputManualLevelControl : UserControl, IManualLevelControl, System.ComponentModel.INotifyPropertyChanged
    {
        public CAnalogOutputManualLevelControl()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty isManualModeProperty = DependencyProperty.Register("isManualMode", typeof(bool), typeof(CAnalogOutputManualLevelControl), new FrameworkPropertyMetadata(false));
        internal bool isManualMode
        {
            get
            {
                return (bool)GetValue(isManualModeProperty);
            }
            set
            {
                SetValue(isManualModeProperty, value);
            }
        }

        public static readonly DependencyProperty isActiveProperty = DependencyProperty.Register("isActice", typeof(bool), typeof(CAnalogOutputManualLevelControl), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Visuals follow only assignments made through this wrapper; a value set via SetValue or a
        /// binding skips the symbol and caption update.
        /// </summary>
        internal bool isActive
        {
            get
            {
                return (bool)GetValue(isActiveProperty);
            }
            set
            {
                SetValue(isActiveProperty, value);
                // Reads isActive back through GetValue, so the value just stored picks the image;
                // a null static source shows no image.
                m_ctrlAnalogOutputModeSymbol.Source = (isActive ? activeSymbolSource : inactiveSymbolSource);
                m_ctrlAnalogOutputOnOffToggleButton.Content = (isActive ? analogOutputActiveText : analogOutputInactiveText);                
            }
        }        
        
        #region IManualLevelControl implementation
        public string localOperationEnabledSspId { get; set; }
        public string remoteOperationEnabledSspId { get; set; }
        public string remoteOperationValueSspId { get; set; }
        public string currentOperationValueSspId { get; set; }
        public static ImageSource inactiveSymbolSource { get; set; }
        public static ImageSource activeSymbolSource { get; set; }
        public static string analogOutputActiveText { get; set; }
        public static string analogOutputInactiveText { get; set; }
        public static string checkBoxToolTip { get; set; }
        #endregion // IManualLevelControl implementation

        #region event handler
        private void m_ctrlAnalogOutputEnableCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            bool? b_isChecked = ((CheckBox)a_sender).IsChecked;
            // A null (indeterminate) check box state counts as unchecked.
            if ((b_isChecked == true) && (b_isChecked.HasValue))
            {
                isManualMode = true;
            }
            else
            {
                // Leaving manual mode also switches the output off and unchecks the toggle, so the
                // button does not keep showing an on state.
                isActive = false;
                isManualMode = false;
                m_ctrlAnalogOutputOnOffToggleButton.IsChecked = false;
            }            
        }
        private void m_ctrlAnalogOutputOnOffToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            bool? b_isChecked = ((ToggleButton)a_sender).IsChecked;
            // Checked means active; unchecked or null means inactive.
            isActive = ((b_isChecked == true) && (b_isChecked.HasValue));
        }  
        #endregion // event handler

        #region IManualLevelControl implementation
        private string m_currentOperationValue;
        /// <summary>
        /// PropertyChanged is raised on every set, even when the value is unchanged.
        /// </summary>
        public string currentOperationValue { get { return m_currentOperationValue; } set { m_currentOperationValue = value; onPropertyChanged("currentOperationValue"); } }
        private string m_remoteOperationValue;
        public string remoteOperationValue { get { return m_remoteOperationValue; } set { m_remoteOperationValue = value; onPropertyChanged("remoteOperationValue"); } }
        private bool m_isLocalOperationEnabled;
        public bool isLocalOperationEnabled { get { return m_isLocalOperationEnabled; } set { m_isLocalOperationEnabled = value; onPropertyChanged("isLocalOperationEnabled"); } }
        private bool m_isRemoteOperationEnabled;
        public bool isRemoteOperationEnabled { get { return m_isRemoteOperationEnabled; } set { m_isRemoteOperationEnabled = value; onPropertyChanged("isRemoteOperationEnabled"); } }
        #endregion // IManualLevelControl implementation		

        #region INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string a_propertyName)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave it null.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(a_propertyName));
            }
        }
        #endregion // INotifyPropertyChanged implementation
    }
}

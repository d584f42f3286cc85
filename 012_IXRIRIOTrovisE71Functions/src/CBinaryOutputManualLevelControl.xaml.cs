/*
 * Manual level control for a binary output. It holds the four operating values and raises
 * PropertyChanged on each assignment so bound elements in its view refresh. Symbol images,
 * captions and the tool tip are static, so every instance shares them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.TrovisE71Functions {   
    public partial class CBinaryOutputManualLevelControl : UserControl, IManualLevelControl, System.ComponentModel.INotifyPropertyChanged {                

        #region definitions
        private bool m_bIsLocalOperationEnabled = false; 
        private bool m_bIsRemoteOperationEnabled = false; 
        #endregion // definitions
        public CBinaryOutputManualLevelControl() {
            this.InitializeComponent();            
        }
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is subscribed.
        /// </summary>
        private void onPropertyChanged(string a_strPropertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(a_strPropertyName));
            }
        }
        #region IManualLevelControl implementation
        /// <summary>
        /// Static, so assigning it once sets the image for every binary output control.
        /// </summary>
        public static ImageSource inactiveSymbolSource { get; set; }
        public static ImageSource activeSymbolSource { get; set; }
        public static string binaryOutputActiveText { get; set; }
        public static string binaryOutputInactiveText { get; set; }
        public static string checkBoxToolTip { get; set; }
        #endregion // IManualLevelControl implementation
        #region event handler
        private void m_ctrlBinaryOutputEnableCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
        }
        private void m_ctrlBinaryOutputOnOffToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
        }
        #endregion // event handler

        #region private variables
        /// <summary>
        /// Starts as String.Empty rather than null, so bindings see empty text before the first
        /// value arrives.
        /// </summary>
        private string m_strCurrentOperationValue = String.Empty;
        private string m_strRemoteOperationValue = String.Empty;
        #endregion

        #region IManualLevelControl implementation
        public string currentOperationValue {
            get { return m_strCurrentOperationValue; }
            set {
                m_strCurrentOperationValue = value;
                onPropertyChanged("currentOperationValue");
            }
        }
        /// <summary>
        /// Set from polled values; a set with an unchanged value still notifies.
        /// </summary>
        public bool isLocalOperationEnabled {
            get { return m_bIsLocalOperationEnabled; }
            set {
                m_bIsLocalOperationEnabled = value;
                onPropertyChanged("isLocalOperationEnabled");
            }
        }
        public bool isRemoteOperationEnabled {
            get { return m_bIsRemoteOperationEnabled; }
            set {
                m_bIsRemoteOperationEnabled = value;
                onPropertyChanged("isRemoteOperationEnabled");
            }
        }
        public string remoteOperationValue {
            get { return m_strRemoteOperationValue; }
            set {
                m_strRemoteOperationValue = value;
                onPropertyChanged("remoteOperationValue");
            }
        }
        #endregion // IManualLevelControl implementation

        #region INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion // INotifyPropertyChanged implementation
    }
}

/*
 * Manual level control for a control loop. A check box enables manual operation, and two toggle
 * buttons drive the loop down or up. Every click goes through evaluateControlMode, which derives
 * the new ControlMode from the clicked element's state and keeps at most one toggle checked. The
 * mode lives in a dependency property whose CLR setter also shows or hides the mode symbol.
 * CControlModeToBoolConverter turns the mode into a bool for bindings, and the four operating
 * values raise PropertyChanged like the other manual level controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace IXRIRIO.TrovisE71Functions
{    
    public partial class CControlLoopManualLevelControl : UserControl, IManualLevelControl, System.ComponentModel.INotifyPropertyChanged
    {
        public enum ControlMode
        {
            /// <summary>
            /// None of the handlers here produces ActiveSetpointMode; passing it or OffMode as the
            /// target mode to evaluateControlMode throws ArgumentException.
            /// </summary>
            OffMode, InactiveMode, ActiveDownMode, ActiveUpMode, ActiveSetpointMode
        };

        public static readonly DependencyProperty currentControlModeProperty = DependencyProperty.Register("currentControlMode", typeof(ControlMode), typeof(CControlLoopManualLevelControl), new FrameworkPropertyMetadata(ControlMode.OffMode));
        internal ControlMode currentControlMode
        {
            get { return (ControlMode)GetValue(currentControlModeProperty); }
            set
            {                                
                SetValue(currentControlModeProperty, value);
                // While moving up or down no symbol is shown. Any other mode shows the shared
                // inactive symbol, which is null until it is assigned.
                m_ctrlControlLoopModeSymbol.Source = ((value == ControlMode.ActiveUpMode) || (value == ControlMode.ActiveDownMode) ? null : inactiveSymbolSource);
            }
        }
        public CControlLoopManualLevelControl()
        {
            this.InitializeComponent();            
        }

        #region IManualLevelControl implementation
        public string localOperationEnabledSspId { get; set; }
        private bool m_isLocalOperationEnabled;
        public bool isLocalOperationEnabled { get { return m_isLocalOperationEnabled; } set { m_isLocalOperationEnabled = value; onPropertyChanged("isLocalOperationEnabled"); } }
        public string remoteOperationEnabledSspId { get; set; }
        private bool m_isRemoteOperationEnabled;
        public bool isRemoteOperationEnabled { get { return m_isRemoteOperationEnabled; } set { m_isRemoteOperationEnabled = value; onPropertyChanged("isRemoteOperationEnabled"); } }
        public string remoteOperationValueSspId { get; set; }
        private string m_remoteOperationValue;
        public string remoteOperationValue { get { return m_remoteOperationValue; } set { m_remoteOperationValue = value; onPropertyChanged("remoteOperationValue"); } }
        public string currentOperationValueSspId { get; set; }
        private string m_currentOperationValue;
        public string currentOperationValue { get { return m_currentOperationValue; } set { m_currentOperationValue = value; onPropertyChanged("currentOperationValue"); } }
        public static ImageSource inactiveSymbolSource { get; set; }
        public static string checkBoxToolTip { get; set; }        
        public static string moveUpToggleButtonText { get; set; }
        public static string moveDownToggleButtonText { get; set; }
        #endregion // IManualLevelControl implementation
        #region event handler
        private void m_ctrlControlLoopEnableCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {            
            // The check box stands for InactiveMode: checking it enables manual operation without
            // moving.
            evaluateControlMode(((CheckBox)a_sender).IsChecked, ControlMode.InactiveMode);            
        }
        private void m_ctrlControlLoopMoveDownToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            evaluateControlMode(((ToggleButton)a_sender).IsChecked, ControlMode.ActiveDownMode);
        }            
        private void m_ctrlControlLoopMoveUpToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            evaluateControlMode(((ToggleButton)a_sender).IsChecked, ControlMode.ActiveUpMode);
        }      
        #endregion // event handler

        private void evaluateControlMode(bool? a_isChecked, ControlMode a_controlMode)
        {
            // A null (indeterminate) state takes the unchecked branch.
            if ((a_isChecked == true) && (a_isChecked.HasValue))
            {
                // Example: pressing up while down is checked sets ActiveUpMode, and
                // evaluateToggleButtons then unchecks down.
                currentControlMode = a_controlMode;
                switch (a_controlMode)
                {
                    case ControlMode.ActiveUpMode:                    
                    {
                        evaluateToggleButtons(m_ctrlControlLoopMoveUpToggleButton);

                        break;
                    }
                    case ControlMode.ActiveDownMode:                    
                    {
                        evaluateToggleButtons(m_ctrlControlLoopMoveDownToggleButton);

                        break;
                    }          
                    case ControlMode.InactiveMode:  // == true && m_ctrlControlLoopEnableCheckBox.IsChecked == true
                    {                         
                        // Passing null unchecks both toggles.
                        evaluateToggleButtons(null);
                        break;
                    }
                    default:
                        throw new ArgumentException("Unknown mode");
                }            
            }
            else
            {    
                // Releasing a toggle drops back to InactiveMode while the check box stays checked;
                // unchecking the check box itself gives OffMode. Either way, both toggles are
                // cleared below.
                if ((m_ctrlControlLoopEnableCheckBox.IsChecked == false) && (m_ctrlControlLoopEnableCheckBox.IsChecked.HasValue))
                {
                    currentControlMode = ControlMode.OffMode;                    
                }
                else
                {
                    currentControlMode = ControlMode.InactiveMode;
                }                
                evaluateToggleButtons(null);                
            }            
        }

        private void evaluateToggleButtons(ToggleButton a_toggleButton)
        {
            // Each toggle is checked only when it is the one passed in, so after this call at most
            // one is checked.
            m_ctrlControlLoopMoveUpToggleButton.IsChecked = (m_ctrlControlLoopMoveUpToggleButton == a_toggleButton);
            m_ctrlControlLoopMoveDownToggleButton.IsChecked = (m_ctrlControlLoopMoveDownToggleButton == a_toggleButton);                              
        }        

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
    /// <summary>
    /// One-way converter: OffMode gives false, and every other mode gives true.
    /// </summary>
    public class CControlModeToBoolConverter : IValueConverter
    {
        public Object Convert(Object a_value, Type a_targetType, Object a_parameter, System.Globalization.CultureInfo a_culture) {
            // Unboxing throws InvalidCastException if the bound value is not a ControlMode, and
            // NullReferenceException if it is null.
            return ((CControlLoopManualLevelControl.ControlMode)a_value == CControlLoopManualLevelControl.ControlMode.OffMode ? false : true);
        }
        public Object ConvertBack(Object a_value, Type a_targetType, Object a_parameter, System.Globalization.CultureInfo a_culture) {
            // Always throws, so bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}

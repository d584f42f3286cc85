using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CEditTimeProgramDialog.xaml
    /// <br/><br/>Classification:<br/>
    /// This class provides user control.
    /// </summary>
    public partial class CEditTimeProgramDialog : Window
    {
        /// <summary>
        /// error string static property of CEditTimeProgramDialog
        /// </summary>
        static internal string errorString
        {
            get;
            set;
        }

        /// <summary>
        /// error caption static property of CEditTimeProgramDialog
        /// </summary>
        static internal string errorCaption
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor of class CEditTimeProgramDialog
        /// </summary>
        public CEditTimeProgramDialog()
        {
            this.InitializeComponent();
            // The list order is Monday to Sunday. The OK check and the rebuilt selection both
            // depend on this order.
            this.m_timeProgramControlsList = new List<CTimeProgramControl>()
            {
                this.m_ctrlTimeProgramControl1,
                this.m_ctrlTimeProgramControl2,
                this.m_ctrlTimeProgramControl3,
                this.m_ctrlTimeProgramControl4,
                this.m_ctrlTimeProgramControl5,
                this.m_ctrlTimeProgramControl6,
                this.m_ctrlTimeProgramControl7
            };
            foreach (CTimeProgramControl timeProgramControl in this.m_timeProgramControlsList)
            {
                // Each day's bit field and check box share these handlers. The sending day is
                // found by walking up the visual tree.
                timeProgramControl.m_ctrlBitFieldControl.BitFieldItemStateChanged += CBitFieldControl_BitFieldItemStateChanged;
                timeProgramControl.m_ctrlBitFieldControl.HighlightedIndexChanged += CBitFieldControl_HighlightedIndexChanged;
                timeProgramControl.m_ctrlCheckBox.Click += CTimeProgramControl_m_ctrlCheckBox_Click;
            }
        }

        /// <summary>
        /// Constructor of class CEditTimeProgramDialog
        /// </summary>
        /// <param name="a_weekdayHexStringsList">A list of weekdays in hexadecimal string format</param>
        /// <param name="a_nSelectedWeekdayIndex">The index number of the selected weekday (0 ... 6)</param>
        /// <param name="a_strDefaultValue">The default value in hexadecimal string format</param>
        public CEditTimeProgramDialog(IList<string> a_weekdayHexStringsList, int a_nSelectedWeekdayIndex, string a_strDefaultValue)
            : this()
        {
            // Exactly seven hex strings are required, one per day, Monday first.
            if (a_weekdayHexStringsList == null)
            {
                throw new ArgumentNullException("The list of weekdays may not be null!");
            }
            if (a_weekdayHexStringsList.Count != 7)
            {
                throw new ArgumentOutOfRangeException("The count of weekdays must be 7!");
            }

            // Stored only for the Default button. It is not validated here.
            this.m_defaultValue = a_strDefaultValue;

            this.m_ctrlTimeProgramControl1.init(a_weekdayHexStringsList[0]);
            this.m_ctrlTimeProgramControl2.init(a_weekdayHexStringsList[1]);
            this.m_ctrlTimeProgramControl3.init(a_weekdayHexStringsList[2]);
            this.m_ctrlTimeProgramControl4.init(a_weekdayHexStringsList[3]);
            this.m_ctrlTimeProgramControl5.init(a_weekdayHexStringsList[4]);
            this.m_ctrlTimeProgramControl6.init(a_weekdayHexStringsList[5]);
            this.m_ctrlTimeProgramControl7.init(a_weekdayHexStringsList[6]);

            CTimeProgramControl timeProgramControl = null;
            // An index outside 0 to 6 leaves every day unselected without raising an error.
            switch (a_nSelectedWeekdayIndex)
            {
                case 0:
                    timeProgramControl = this.m_ctrlTimeProgramControl1;
                    break;
                case 1:
                    timeProgramControl = this.m_ctrlTimeProgramControl2;
                    break;
                case 2:
                    timeProgramControl = this.m_ctrlTimeProgramControl3;
                    break;
                case 3:
                    timeProgramControl = this.m_ctrlTimeProgramControl4;
                    break;
                case 4:
                    timeProgramControl = this.m_ctrlTimeProgramControl5;
                    break;
                case 5:
                    timeProgramControl = this.m_ctrlTimeProgramControl6;
                    break;
                case 6:
                    timeProgramControl = this.m_ctrlTimeProgramControl7;
                    break;
            }
            if (timeProgramControl != null)
            {
                timeProgramControl.m_ctrlCheckBox.IsChecked = true;
                // Box and list are kept in step from the start. The m_weekDayStates flags are not
                // updated and stay None.
                this.m_selectedTimeProgramControlsList.Add(timeProgramControl);
            }
        }

        /// <summary>
        /// Handler of the BitFieldItemStateChanged event of the bit field
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_eventArgs">event arguments</param>
        private void CBitFieldControl_BitFieldItemStateChanged(object a_sender, EventArgs a_eventArgs)
        {
            CTimeProgramControl timeProgramControl = this.findNextTimeProgramControlInVisualTree(a_sender as DependencyObject);
            if (timeProgramControl == null)
            {
                return;
            }

            // Editing a day that is not selected replaces the whole selection with that day alone,
            // so its pattern is never copied onto days that were selected before.
            if (timeProgramControl.m_ctrlCheckBox.IsChecked != true)
            {
                // deselect a currently selected time program control
                foreach (CTimeProgramControl selectedTimeProgramControl in this.m_selectedTimeProgramControlsList)
                {
                    selectedTimeProgramControl.m_ctrlCheckBox.IsChecked = false;
                }
                this.m_selectedTimeProgramControlsList.Clear();

                // select the time program control which contains the bit field that has been clicked 
                timeProgramControl.m_ctrlCheckBox.IsChecked = true;
                this.m_selectedTimeProgramControlsList.Add(timeProgramControl);
            }
            else
            {
                // update all selected time program controls but the one which contains the bit field that has been clicked
                CBitFieldControl bitFieldControl = a_sender as CBitFieldControl;
                foreach (CTimeProgramControl selectedTimeProgramControl in this.m_selectedTimeProgramControlsList)
                {
                    // The clicked day already holds the new pattern, so it is skipped. Every other
                    // selected day receives the sender's full bit pattern, not just the one item
                    // that changed.
                    if (selectedTimeProgramControl != timeProgramControl)
                    {
                        // This assumes the sender is a CBitFieldControl. It is only reached
                        // through the handler wired to m_ctrlBitFieldControl in the constructor.
                        selectedTimeProgramControl.m_ctrlBitFieldControl.bitFieldItemStates = bitFieldControl.bitFieldItemStates;
                        // Copied days are revalidated one by one, so each day's
                        // isTimePeriodFailure reflects the new pattern before OK is pressed.
                        selectedTimeProgramControl.validate();
                    }
                }
            }
        }

        /// <summary>
        /// Handler of the HighlightedIndexChanged event of the bit field
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_highlightedIndexChangedEventArgs">event arguments</param>
        private void CBitFieldControl_HighlightedIndexChanged(object a_sender, CHighlightedIndexChangedEventArgs a_highlightedIndexChangedEventArgs)
        {
            CTimeProgramControl timeProgramControl = this.findNextTimeProgramControlInVisualTree(a_sender as DependencyObject);
            // Highlighting is mirrored only while the hovered day is selected. Otherwise other
            // selected days would track a day that is not being edited.
            if (timeProgramControl == null || timeProgramControl.m_ctrlCheckBox.IsChecked != true)
            {
                return;
            }

            foreach (CTimeProgramControl selectedTimeProgramControl in this.m_selectedTimeProgramControlsList)
            {
                selectedTimeProgramControl.m_ctrlBitFieldControl.highlightedIndex = a_highlightedIndexChangedEventArgs.highlightedIndex;
            }
        }

        /// <summary>
        /// Handler of the Clicking event of the OK button
        /// </summary>
        /// <param name="a_sender">sending object</param>
        /// <param name="a_cancelEventArgs">cancel event arguments</param>
        private void COKButton_Clicking(object a_sender, System.ComponentModel.CancelEventArgs a_cancelEventArgs)
        {
            // All seven days are checked, not only the selected ones, because an earlier edit may
            // have left an unselected day invalid.
            foreach (CTimeProgramControl timeProgramControl in this.m_timeProgramControlsList)
            {
                if (timeProgramControl.isTimePeriodFailure)
                {
                    // Cancelling keeps the dialog open. The scan stops at the first failing day,
                    // so one message is shown however many days fail.
                    a_cancelEventArgs.Cancel = true;
                    // errorString and errorCaption are static and must be set by the caller
                    // beforehand. The dialog never assigns them.
                    MessageBox.Show(this, errorString, errorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
        }

        /// <summary>
        /// Click handler of the binary check box which controls the selection state of the time program control
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_routedEventArgs">routed event arguments</param>
        private void CTimeProgramControl_m_ctrlCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            CTimeProgramControl timeProgramControl = this.findNextTimeProgramControlInVisualTree(a_sender as DependencyObject);
            if (timeProgramControl == null)
            {
                return;
            }

            // The check box has already toggled when Click fires, so IsChecked is the new state.
            // The Contains guards keep the list free of duplicates.
            if (timeProgramControl.m_ctrlCheckBox.IsChecked == true)
            {
                if (!this.m_selectedTimeProgramControlsList.Contains(timeProgramControl))
                {
                    this.m_selectedTimeProgramControlsList.Add(timeProgramControl);
                }
            }
            else
            {
                if (this.m_selectedTimeProgramControlsList.Contains(timeProgramControl))
                {
                    this.m_selectedTimeProgramControlsList.Remove(timeProgramControl);
                }
            }
        }

        /// <summary>
        /// Click handler of the button which controls the quick selection from Monday to Sunday
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_routedEventArgs">routed event arguments</param>
        private void m_ctrlMoToSuButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // The quick selection replaces the whole weekday state instead of adding to it. The
            // list is then rebuilt from the check boxes, so list and boxes agree.
            this.setWeekDayState(WeekDayStates.MondayToSunday);
            this.updateSelectedTimeProgramControlsList();
        }

        /// <summary>
        /// Click handler of the button which controls the quick selection from Monday to Friday
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_routedEventArgs">routed event arguments</param>
        private void m_ctrlMoToFrButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            this.setWeekDayState(WeekDayStates.MondayToFriday);
            this.updateSelectedTimeProgramControlsList();
        }

        /// <summary>
        /// Click handler of the button which controls the quick selection from Saturday to Sunday
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_routedEventArgs">routed event arguments</param>
        private void m_ctrlSaToSuButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            this.setWeekDayState(WeekDayStates.SaturdayToSunday);
            this.updateSelectedTimeProgramControlsList();
        }

        /// <summary>
        /// Click handler of the button which controls the deselection of all weekdays
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_routedEventArgs">routed event arguments</param>
        private void m_ctrlResetButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // MondayToSunday (127) covers all seven flag bits, so clearing it leaves None and
            // unchecks every box.
            this.updateWeekDayStates(WeekDayStates.MondayToSunday, false);
            // The list is emptied directly because no check box is left checked after the update
            // above.
            this.m_selectedTimeProgramControlsList.Clear();
        }

        /// <summary>
        /// Click handler of the button which resets the time program control to its default value
        /// </summary>
        /// <param name="a_sender">event sender object</param>
        /// <param name="a_routedEventArgs">routed event arguments</param>
        private void m_ctrlDefaultValueButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Only selected days are overwritten. With nothing selected this does nothing.
            foreach (CTimeProgramControl selectedTimeProgramControl in this.m_selectedTimeProgramControlsList)
            {
                // The same default string goes to every selected day. A null default passed to the
                // constructor is passed on unchanged.
                selectedTimeProgramControl.hexEncodedString = this.m_defaultValue;
            }
        }

        /// <summary>
        /// Finds the next time program control in the visual tree. 
        /// </summary>
        /// <param name="a_dependencyObject">dependency object</param>
        /// <returns>instance if the first time program control found. It returns null if no instance has been found.</returns>
        private CTimeProgramControl findNextTimeProgramControlInVisualTree(DependencyObject a_dependencyObject)
        {
            CTimeProgramControl timeProgramControl = null;
            do
            {
                // The search starts at the parent, so a sender that is itself a
                // CTimeProgramControl is skipped. It climbs until a CTimeProgramControl is found
                // or the root's parent, null, is reached.
                a_dependencyObject = VisualTreeHelper.GetParent(a_dependencyObject);
                timeProgramControl = a_dependencyObject as CTimeProgramControl;
            } while (a_dependencyObject != null && timeProgramControl == null);

            return timeProgramControl;
        }

        /// <summary>
        /// Checks, whether a particular weekday state is set or not.
        /// </summary>
        /// <param name="a_weekDayState">weekday state</param>
        /// <returns>true if weekday state is set, false if not</returns>
        private bool isWeekDayStateSet(WeekDayStates a_weekDayState)
        {
            // All bits of the argument must be set. For example, with state 31 (Mo–Fr), Friday
            // (16) is set, but SaturdayToSunday (96) is not.
            return (this.m_weekDayStates & a_weekDayState) == a_weekDayState;
        }

        /// <summary>
        /// Sets the specified weekday state and updates the weekday time program controls.
        /// </summary>
        /// <param name="a_weekDayState">weekday state</param>
        private void setWeekDayState(WeekDayStates a_weekDayState)
        {
            // Assigns rather than ORs. Pressing Mo–Fr after Sa–Su selects only Monday to Friday.
            this.m_weekDayStates = a_weekDayState;
            this.updateTimeProgramControls();
        }

        /// <summary>
        /// Updates the list of selected weekday time program controls.
        /// </summary>
        private void updateSelectedTimeProgramControlsList()
        {
            this.m_selectedTimeProgramControlsList.Clear();
            foreach (CTimeProgramControl timeProgramControl in this.m_timeProgramControlsList)
            {
                if (timeProgramControl.m_ctrlCheckBox.IsChecked == true)
                {
                    this.m_selectedTimeProgramControlsList.Add(timeProgramControl);
                }
            }
        }

        /// <summary>
        /// Updates the weekday time program controls.
        /// </summary>
        private void updateTimeProgramControls()
        {
            // Index order matters: control 1 is Monday through control 7 is Sunday, matching the
            // constructor's list indices 0 to 6.
            this.m_ctrlTimeProgramControl1.m_ctrlCheckBox.IsChecked = this.isWeekDayStateSet(WeekDayStates.Monday);
            this.m_ctrlTimeProgramControl2.m_ctrlCheckBox.IsChecked = this.isWeekDayStateSet(WeekDayStates.Tuesday);
            this.m_ctrlTimeProgramControl3.m_ctrlCheckBox.IsChecked = this.isWeekDayStateSet(WeekDayStates.Wednesday);
            this.m_ctrlTimeProgramControl4.m_ctrlCheckBox.IsChecked = this.isWeekDayStateSet(WeekDayStates.Thursday);
            this.m_ctrlTimeProgramControl5.m_ctrlCheckBox.IsChecked = this.isWeekDayStateSet(WeekDayStates.Friday);
            this.m_ctrlTimeProgramControl6.m_ctrlCheckBox.IsChecked = this.isWeekDayStateSet(WeekDayStates.Saturday);
            this.m_ctrlTimeProgramControl7.m_ctrlCheckBox.IsChecked = this.isWeekDayStateSet(WeekDayStates.Sunday);
        }

        /// <summary>
        /// Updates the specified weekday state and updates the selection state of the weekday time program control.
        /// </summary>
        /// <param name="a_weekDayState">weekday state</param>
        /// <param name="a_bIsChecked">selection state like "checked" or "not checked" of the specified weekday time program control</param> 
        private void updateWeekDayStates(WeekDayStates a_weekDayState, bool? a_bIsChecked)
        {
            // A null or false value clears the given days. Only true sets them.
            this.m_weekDayStates = (a_bIsChecked == true) ? m_weekDayStates | a_weekDayState : m_weekDayStates & ~a_weekDayState;
            this.updateTimeProgramControls();
        }

        /// <summary>
        /// Contains all time program controls
        /// </summary>
        private List<CTimeProgramControl> m_timeProgramControlsList;

        /// <summary>
        /// Contains all selected time program controls
        /// </summary>
        private List<CTimeProgramControl> m_selectedTimeProgramControlsList = new List<CTimeProgramControl>(7);

        /// <summary>
        /// Internal enumeration type for the week day states
        /// </summary>
        [Flags]
        private enum WeekDayStates
        {
            /// <summary>
            /// Single days use bits 0 to 6. The group values are their unions: 31 = 1+2+4+8+16, 96
            /// = 32+64, 127 = all seven.
            /// </summary>
            None = 0,
            Monday = 1,
            Tuesday = 2,
            Wednesday = 4,
            Thursday = 8,
            Friday = 16,
            MondayToFriday = 31,
            Saturday = 32,
            Sunday = 64,
            SaturdayToSunday = 96,
            MondayToSunday = 127
        }

        /// <summary>
        /// Indicates the current state of weekdays
        /// </summary>
        private WeekDayStates m_weekDayStates;

        /// <summary>
        /// Default value of a time program given in hexadecimal string representation
        /// </summary>
        private string m_defaultValue;
    }
}

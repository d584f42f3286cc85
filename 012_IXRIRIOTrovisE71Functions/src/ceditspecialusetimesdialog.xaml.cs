/*
 * Backs a dialog for editing one period of special use times: a start and end date (month and
 * day), a time in quarter hours for each, and an operation mode. The constructor fills the month
 * comboboxes from the shared static monthDetailsList, so that list must be set before any instance
 * is built. It then fills day, hour and minute lists, selects the values passed in and checks one
 * radio button. Selection handlers keep the day lists matched to the month and keep
 * startQuarterCount and endQuarterCount in step with the time comboboxes. The OK handler reads
 * those counts and cancels the close with the static error text unless the period runs forward or
 * the mode is inactive.
 */
namespace IXRIRIO.TrovisE71Functions
{
	using System;

	/// <summary>
	/// Interaktionslogik für CEditSpecialUseTimesDialog.xaml
	/// </summary>
	public partial class CEditSpecialUseTimesDialog
    {
        #region speceval types

        /// <summary>
        /// InactiveMode is the only value for which changeOperationMode disables the date and time
        /// comboboxes.
        /// </summary>
        public enum OperationMode { OffMode = 0, NominalMode = 1, ReducedMode = 2, InactiveMode = 100 }
        #endregion

        #region public properties
        /// <summary>
        /// Written only by the radio button Checked handlers through changeOperationMode; until one
        /// runs it holds the default OffMode.
        /// </summary>
        internal OperationMode currentOperationMode { get; set; }
        /// <summary>
        /// Quarter hours since midnight, hour * 4 + quarter index: 6:30 gives 6 * 4 + 2 = 26, and
        /// 24:00 gives 96, the largest value the comboboxes allow.
        /// </summary>
        internal int startQuarterCount { get; set; } 
        internal int endQuarterCount { get; set; }
        /// <summary>
        /// Static, so one text serves every dialog instance; it is shown when OK validation fails.
        /// </summary>
        internal static string errorString { get; set; }
        internal static string errorCaption { get; set; }
        
        /// <summary>
        /// Keys are looked up as month number (SelectedIndex + 1) in initDayComboBox, while the
        /// constructor selects index month - 1 in comboboxes bound to Values, so the code needs the
        /// keys to be consecutive month numbers starting at 1.
        /// </summary>
        internal static System.Collections.Generic.SortedList<int, TMonthDetails> monthDetailsList { get; set; }
        
        #endregion

        

        /// <summary>
		///  Initialize window if window is called by existing special use times 
		/// </summary>
		public CEditSpecialUseTimesDialog(Int32 a_nStartMonth, Int32 a_nStartDay, int a_nStartQuarterCount, Int32 a_nEndMonth, Int32 a_nEndDay, int a_nEndQuarterCount, OperationMode a_nOperationMode)
        {
            InitializeComponent();

            // A zero in any date part is treated as no stored period; start and end both fall back
            // to today at the current full hour, so the minutes are dropped: 14:37 gives 14 * 4 =
            // 56 quarters.
            if (a_nStartMonth == 0 || a_nStartDay == 0 || a_nEndMonth == 0 || a_nEndDay == 0)
            {
                a_nStartMonth = System.DateTime.Now.Month;
                a_nStartDay = System.DateTime.Now.Day;
                a_nEndMonth = System.DateTime.Now.Month;
                a_nEndDay = System.DateTime.Now.Day;
                startQuarterCount = System.DateTime.Now.Hour * 4;
                endQuarterCount = System.DateTime.Now.Hour * 4;
            }
            else
            {
                startQuarterCount = a_nStartQuarterCount;
                endQuarterCount = a_nEndQuarterCount;
            }


            // Both month comboboxes share the same value collection.
            m_ctrlStartMonthComboBox.ItemsSource = monthDetailsList.Values;
            m_ctrlEndMonthComboBox.ItemsSource = monthDetailsList.Values;

            // The day lists are filled through Items, not ItemsSource, and must exist before their
            // SelectedIndex is set further down.
            initDayComboBox(m_ctrlStartDayComboBox, a_nStartMonth);
            initDayComboBox(m_ctrlEndDayComboBox, a_nEndMonth);

            //initialize hour comboboxes
            System.Collections.Generic.List<string> _hours = new System.Collections.Generic.List<string>(25);
            // Twenty-five entries, 0 to 24; "24" marks the end of a day and
            // refreshTimeMinuteComboBox then limits the minutes to "00".
            for (int i = 0; i <= 24; i++)
            {
                _hours.Add(System.Convert.ToString(i));
            }
            m_ctrlStartTimeHourComboBox.ItemsSource = _hours;
            m_ctrlEndTimeHourComboBox.ItemsSource = _hours;


            //initialize minute comboboxes

            System.Collections.Generic.List<string> _minutes = new System.Collections.Generic.List<string>(4) { "00", "15", "30", "45" } ;
            // Both minute comboboxes share one list; refreshTimeMinuteComboBox swaps in new lists
            // instead of changing this one.
            m_ctrlStartTimeMinuteComboBox.ItemsSource = _minutes;
            m_ctrlEndTimeMinuteComboBox.ItemsSource = _minutes;

            //setting month and day for the start and the end of period time stamp
            m_ctrlStartMonthComboBox.SelectedIndex = a_nStartMonth - 1;
            // The day index is set after the month index, so it applies to a day list sized for
            // the selected month.
            m_ctrlStartDayComboBox.SelectedIndex = a_nStartDay - 1;
            m_ctrlEndMonthComboBox.SelectedIndex = a_nEndMonth - 1;
            m_ctrlEndDayComboBox.SelectedIndex = a_nEndDay - 1;

            //setting the time for the start of period time stamp
            setTimeComboBoxSelectedIndex(m_ctrlStartTimeHourComboBox, m_ctrlStartTimeMinuteComboBox, startQuarterCount);
            //setting the time for the end of period time stamp
            setTimeComboBoxSelectedIndex(m_ctrlEndTimeHourComboBox, m_ctrlEndTimeMinuteComboBox, endQuarterCount);

            // Checking a radio button raises its Checked event, and that is how
            // currentOperationMode and the enabled state get their start values; any value outside
            // the four cases throws after the controls are already filled.
            switch (a_nOperationMode)
            {
                case OperationMode.OffMode: m_ctrlOffRadioButton.IsChecked = true;
                    break;
                case OperationMode.NominalMode: m_ctrlNominalRadioButton.IsChecked=true;
                    break;
                case OperationMode.ReducedMode: m_ctrlReducedRadioButton.IsChecked = true;
                    break;
                case OperationMode.InactiveMode: m_ctrlInactivRadioButton.IsChecked = true;
                    break;
                default: throw new System.ArgumentException("Unknown operation mode!");
            }
        }


        #region OperationMode RadioButtons SelectionChanged
        private void m_ctrlOffRadioButton_Checked(object a_sender, System.Windows.RoutedEventArgs a_routedEventArgs)
        {
            changeOperationMode(OperationMode.OffMode, true);
        }

        private void m_ctrlNominalRadioButton_Checked(object a_sender, System.Windows.RoutedEventArgs a_routedEventArgs)
        {
            changeOperationMode(OperationMode.NominalMode, true);
        }

        private void m_ctrlReducedRadioButton_Checked(object a_sender, System.Windows.RoutedEventArgs a_routedEventArgs)
        {
            changeOperationMode(OperationMode.ReducedMode, true);
        }

        private void m_ctrlRadioButtonInactiv_Checked(object a_sender, System.Windows.RoutedEventArgs a_routedEventArgs)
        {
            // Inactive passes false, so all date and time comboboxes become disabled and OK
            // validation is skipped.
            changeOperationMode(OperationMode.InactiveMode, false);
        }
        #endregion

        #region Start and End ComboBox SelectionChanged

        private void m_ctrlStartMonthComboBox_SelectionChanged(object a_sender, System.Windows.Controls.SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            System.Windows.Controls.ComboBox _ctrlCmbBox = (System.Windows.Controls.ComboBox)a_sender;
            // The month number is index + 1; the day list is rebuilt for that month and keeps the
            // old day index where it still fits.
            initDayComboBox(m_ctrlStartDayComboBox, _ctrlCmbBox.SelectedIndex + 1);

            // If the old index does not exist in the new month, for example day 31 when switching
            // to a month of 30 days, the selection is left at -1, and the last day of the month is
            // chosen instead.
            if (m_ctrlStartDayComboBox.SelectedIndex == -1)
            {
                m_ctrlStartDayComboBox.SelectedIndex = m_ctrlStartDayComboBox.Items.Count - 1;
            }
        }

        private void m_ctrlEndMonthComboBox_SelectionChanged(object a_sender, System.Windows.Controls.SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            System.Windows.Controls.ComboBox _ctrlCmbBox = (System.Windows.Controls.ComboBox)a_sender;
            initDayComboBox(m_ctrlEndDayComboBox, _ctrlCmbBox.SelectedIndex + 1);

            if (m_ctrlEndDayComboBox.SelectedIndex == -1)
            {
                m_ctrlEndDayComboBox.SelectedIndex = m_ctrlEndDayComboBox.Items.Count - 1;
            }
        }

        private void m_ctrlStartTimeComboBox_SelectionChanged(object a_sender, System.Windows.Controls.SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            refreshTimeMinuteComboBox(m_ctrlStartTimeHourComboBox, m_ctrlStartTimeMinuteComboBox);
            // refreshTimeMinuteComboBox runs first so the minute index is valid; hour 24 forces
            // minute index 0 and gives 96.
            startQuarterCount = m_ctrlStartTimeHourComboBox.SelectedIndex * 4 + m_ctrlStartTimeMinuteComboBox.SelectedIndex;
        }

        private void m_ctrlEndTimeComboBox_SelectionChanged(object a_sender, System.Windows.Controls.SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            refreshTimeMinuteComboBox(m_ctrlEndTimeHourComboBox, m_ctrlEndTimeMinuteComboBox);
            // Same calculation as for the start time, applied to the end comboboxes.
            endQuarterCount = m_ctrlEndTimeHourComboBox.SelectedIndex * 4 + m_ctrlEndTimeMinuteComboBox.SelectedIndex;
        }

        /// <summary>
        /// The start is compared with the end as month, then day, then quarter count; any return
        /// leaves the close allowed. An equal start and end fails, and so does an end earlier in
        /// the year than the start.
        /// </summary>
        private void COKButton_Clicking(object a_sender, System.ComponentModel.CancelEventArgs a_cancelEventArgs)
        {
            //comparing selected start and end month

            if (m_ctrlStartMonthComboBox.SelectedIndex < m_ctrlEndMonthComboBox.SelectedIndex)
            {
                //validation is ok, special use times have to be from someone to another date
                return;
            }

            //comparing selected start and end day

            if (m_ctrlStartMonthComboBox.SelectedIndex == m_ctrlEndMonthComboBox.SelectedIndex && m_ctrlStartDayComboBox.SelectedIndex < m_ctrlEndDayComboBox.SelectedIndex)
            {
                //validation is ok, special use times have to be from someone to another date
                return;
            }

            //comparing selected start and end hour

            if (m_ctrlStartMonthComboBox.SelectedIndex == m_ctrlEndMonthComboBox.SelectedIndex && m_ctrlStartDayComboBox.SelectedIndex == m_ctrlEndDayComboBox.SelectedIndex && startQuarterCount < endQuarterCount)
			{
				//validation is ok, special use times have to be from someone to another hour
				return;
			}

			// Reached only when the period checks above have failed; inactive mode accepts any
			// period.
			if (currentOperationMode == OperationMode.InactiveMode)
			{
				//no validation if threre is no operation mode to select
				return;
			}

			// Setting Cancel keeps the dialog open so the user can correct the period.
			a_cancelEventArgs.Cancel = true;
			System.Windows.MessageBox.Show(this, errorString, errorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

        }
		#endregion

		//enabling and disabling comboboxes depending on status of operation mode buttons
        private void changeOperationMode(OperationMode a_operationMode, bool a_bEnable)
        {
            // One flag covers all eight date and time comboboxes; the radio buttons are not
            // touched.
            currentOperationMode = a_operationMode;
            m_ctrlStartTimeHourComboBox.IsEnabled = a_bEnable;
            m_ctrlStartTimeMinuteComboBox.IsEnabled = a_bEnable;
            m_ctrlEndTimeHourComboBox.IsEnabled = a_bEnable;
            m_ctrlEndTimeMinuteComboBox.IsEnabled = a_bEnable;
            m_ctrlEndDayComboBox.IsEnabled = a_bEnable;
            m_ctrlEndMonthComboBox.IsEnabled = a_bEnable;
            m_ctrlStartDayComboBox.IsEnabled = a_bEnable;
            m_ctrlStartMonthComboBox.IsEnabled = a_bEnable;
        }

        //refilling a combobox with day integers conforming to different count of days of the month selected in the a_ctrlmonthcombobox
        private void initDayComboBox(System.Windows.Controls.ComboBox a_ctrlComboBox, int a_nMonthId)
        {
            // Kept because Items.Clear resets the selection.
            int enIdx = a_ctrlComboBox.SelectedIndex;
            {
                a_ctrlComboBox.Items.Clear();

                // A month number that is not a key throws, such as 0 when the month combobox has
                // no selection.
                int _nDaysCount = monthDetailsList[a_nMonthId].daysCount;
                for (int i = 1; i <= _nDaysCount; i++)
                {
                    a_ctrlComboBox.Items.Add(System.Convert.ToString(i));
                }
            }
            // When the old index is too large for the new list it does not stay selected, which
            // the month handlers detect as -1.
            a_ctrlComboBox.SelectedIndex = enIdx;
        }

        //forbiddes selection of other minutes than 00 if hour combobox shows '24'
        private void refreshTimeMinuteComboBox(System.Windows.Controls.ComboBox a_ctrlTimeHourComoboBox, System.Windows.Controls.ComboBox a_ctrlTimeMinuteComboBox)
        {
            // With no selected hour the cast string is null and Convert.ToInt32 returns 0, so the
            // full four-minute list is used.
            if (System.Convert.ToInt32((string)a_ctrlTimeHourComoboBox.SelectedItem) == 24)
            {
                a_ctrlTimeMinuteComboBox.ItemsSource = new System.Collections.Generic.List<string> { "00" };
                a_ctrlTimeMinuteComboBox.SelectedIndex = 0;
            }
            else
            {
                // A count other than four means the single "00" list left from hour 24 is still in
                // place; the new list clears the selection, so the check below selects "00".
                if (a_ctrlTimeMinuteComboBox.Items.Count != 4)
                {
                    a_ctrlTimeMinuteComboBox.ItemsSource = new System.Collections.Generic.List<string>(4) { "00", "15", "30", "45" };
                }
                if (a_ctrlTimeMinuteComboBox.SelectedIndex == -1)
                {
                    a_ctrlTimeMinuteComboBox.SelectedIndex = 0;
                }
            }
        }

        //generalized setting of combo box index for time [h:min] if there is one selected index 
        //in the _ctrlCMHourComboBox that describes hours and one in _ctrlMinuteComboBox that describes the quarter hours 
        private void setTimeComboBoxSelectedIndex(System.Windows.Controls.ComboBox m_ctrlHourComboBox, System.Windows.Controls.ComboBox m_ctrlMinuteComboBox, int a_nTimePoint)
        {
            //set ComboBox
            m_ctrlHourComboBox.SelectedIndex = a_nTimePoint * 15 / 60;
            // Quarter count to indices: 26 gives hour index 26 * 15 / 60 = 6 and minute index (390
            // % 60) / 15 = 2, meaning "30"; 96 gives hour 24 and minute index 0.
            m_ctrlMinuteComboBox.SelectedIndex = (a_nTimePoint * 15) % 60 / 15;
        }
    }
}

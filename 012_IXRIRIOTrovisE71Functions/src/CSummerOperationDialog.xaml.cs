/*
 * Dialog for picking a day and month, pre-filled from the constructor arguments. The day list is
 * rebuilt from a fixed table of days per month whenever the month changes, and the chosen day and
 * month are copied out when OK is clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CSummerOperationDialog.xaml
    /// </summary>
    public partial class CSummerOperationDialog : Window
    {
        #region Properties
        public int selectedDay { get; private set; }
        public int selectedMonth { get; private set; }
        #endregion

        #region Variables

        /// <summary>
        /// Maps month number to day count; February always has 28 entries.
        /// </summary>
        private SortedList<int, int> m_monthList = new SortedList<int,int>()
        {{  1, 31 },
        {  2, 28 },
        {  3, 31 },
        {  4, 30 },
        {  5, 31 },
        {  6, 30 },
        {  7, 31 },
        {  8, 31 },
        {  9, 30 },
        { 10, 31 },
        { 11, 30 },
        { 12, 31 }};

        #endregion

        public CSummerOperationDialog(String a_strParameterName, int a_nDay, int a_nMonth)
        {
            InitializeComponent();
            m_ctrlNameTextBox.Text = a_strParameterName;
            m_ctrlMonthComboBox.ItemsSource = m_monthList.Keys;
            // Month and day are 1-based, so they become list indexes by subtracting 1.
            m_ctrlMonthComboBox.SelectedIndex = a_nMonth - 1;
            initDayComboBox(a_nMonth);
            m_ctrlDayComboBox.SelectedIndex = a_nDay - 1;

            ((BaseResourceManager.CBaseLanguageResourceManager)CTrovisE71LanguageManager.ressourceManager).translateObject(this);
        }

        private void initDayComboBox(int a_nMonth)
        {
            int oldSelectedIndex = m_ctrlDayComboBox.SelectedIndex;
            m_ctrlDayComboBox.Items.Clear();

            int daysInMonth = m_monthList[a_nMonth];
            for (int day = 1; day <= daysInMonth; ++day)
            {
                m_ctrlDayComboBox.Items.Add(day);
            }
            // Keeps the previous day when it fits, otherwise selects the last day. Index 30 (day
            // 31) becomes index 29 (day 30) when switching to the 30-day April.
            m_ctrlDayComboBox.SelectedIndex = (daysInMonth <= oldSelectedIndex) ? daysInMonth - 1 : oldSelectedIndex;
        }

        private void COKButton_Clicking(object a_sender, System.ComponentModel.CancelEventArgs a_cancelEventArgs)
        {
            // Indexes map back to 1-based numbers; when nothing is selected the result is 0.
            selectedDay   = m_ctrlDayComboBox.SelectedIndex + 1;
            selectedMonth = m_ctrlMonthComboBox.SelectedIndex + 1;
        }

        private void m_ctrlMonthComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            initDayComboBox(m_ctrlMonthComboBox.SelectedIndex + 1);
        }
    }

}

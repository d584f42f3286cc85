using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.CommonControls;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// One day of a weekly time program: the check box selects the day in CEditTimeProgramDialog,
    /// the bit field shows the 96 quarter hours (24 hex characters, see CTimeProgramCodec), and
    /// the text below lists the on periods. More than three on periods mark the day as failed.
    /// </summary>
    public partial class CTimeProgramControl : UserControl
    {
        /// <summary>
        /// Most on periods a day may hold.
        /// </summary>
        public const int MAX_MARKED_TIME_PERIOD_COUNT = 3;

        /// <summary>
        /// Shown below the bit field when a day has more than three on periods.
        /// </summary>
        public static string markedTimePeriodCountExceededText { get; set; }

        /// <summary>
        /// Shown below the bit field when a day has no on period.
        /// </summary>
        public static string noMarkedTimePeriodText { get; set; }

        /// <summary>
        /// The weekday name shown at the check box.
        /// </summary>
        public string weekDayNameString
        {
            set { m_ctrlCheckBox.Content = value; }
        }

        /// <summary>
        /// The program as 24 upper-case hex characters. While all states are undefined (init got
        /// no valid program) or equal the initial ones, the text given to init is returned unchanged.
        /// </summary>
        public string hexEncodedString
        {
            get
            {
                IList<bool> states = getDefinedStates();
                string strHex = (states == null) ? m_strHexEncodedString : CTimeProgramCodec.convertBoolListToHexString(states);
                // an unchanged program keeps the spelling it was given (e.g. lower-case hex)
                return String.Equals(strHex, m_strHexEncodedString, StringComparison.OrdinalIgnoreCase) ? m_strHexEncodedString : strHex;
            }
            set
            {
                init(value);
            }
        }

        /// <summary>
        /// True while the day holds more on periods than allowed; updated by validate.
        /// </summary>
        public bool isTimePeriodFailure { get; private set; }

        public CTimeProgramControl()
        {
            InitializeComponent();

            List<CScaleItem> scaleItems = new List<CScaleItem>(CTimeProgramCodec.QUARTER_HOURS_PER_DAY + 1);
            for (int i = 0; i < CTimeProgramCodec.QUARTER_HOURS_PER_DAY; ++i)
            {
                m_ctrlBitFieldControl.bitFieldItems.Add(new CBitFieldItem()
                {
                    isSet = false,
                    toolTipText = CTimeProgramCodec.createTimeString(i) + " - " + CTimeProgramCodec.createTimeString(i + 1)
                });
            }
            // a tick per quarter hour, a long one with its label every two hours
            for (int i = 0; i <= CTimeProgramCodec.QUARTER_HOURS_PER_DAY; ++i)
            {
                bool bLabeled = (i % 8) == 0;
                scaleItems.Add(new CScaleItem()
                {
                    lineHeight = bLabeled ? 10 : ((i % 4) == 0 ? 6 : 3),
                    lineThickness = 1,
                    value = bLabeled ? (i / 4).ToString() : null
                });
            }
            m_ctrlScaleControl.scaleValuesList = scaleItems;

            m_ctrlBitFieldControl.BitFieldItemStateChanged += m_ctrlBitFieldControl_BitFieldItemStateChanged;
        }

        /// <summary>
        /// Shows the program; a text that is no valid program leaves every quarter hour undefined.
        /// </summary>
        public void init(string a_strHex)
        {
            m_strHexEncodedString = a_strHex;
            IList<bool> states = CTimeProgramCodec.convertHexStringToBoolList(a_strHex);
            List<bool?> bitFieldStates = new List<bool?>(CTimeProgramCodec.QUARTER_HOURS_PER_DAY);
            for (int i = 0; i < CTimeProgramCodec.QUARTER_HOURS_PER_DAY; ++i)
            {
                bitFieldStates.Add((states == null) ? (bool?)null : states[i]);
            }
            m_ctrlBitFieldControl.bitFieldItemStates = bitFieldStates;
            validate();
        }

        /// <summary>
        /// Counts the on periods, sets isTimePeriodFailure and shows the periods or the matching
        /// message below the bit field.
        /// </summary>
        public void validate()
        {
            IList<bool> states = getDefinedStates();
            if (states == null)
            {
                isTimePeriodFailure = false;
                m_ctrlTimePeriodsTextBlock.Text = string.Empty;
                return;
            }

            IList<string> periods = CTimeProgramCodec.convertBoolListToDisplayStringList(states);
            isTimePeriodFailure = periods.Count > MAX_MARKED_TIME_PERIOD_COUNT;
            if (isTimePeriodFailure)
            {
                m_ctrlTimePeriodsTextBlock.Text = markedTimePeriodCountExceededText;
            }
            else if (periods.Count == 0)
            {
                m_ctrlTimePeriodsTextBlock.Text = noMarkedTimePeriodText;
            }
            else
            {
                m_ctrlTimePeriodsTextBlock.Text = String.Join("; ", periods);
            }
            m_ctrlTimePeriodsTextBlock.Foreground = isTimePeriodFailure ? Brushes.Red : SystemColors.ControlTextBrush;
        }

        /// <summary>
        /// The bit field states, or null while all of them are undefined (init got no valid
        /// program); once the user has set some, the undefined rest counts as off.
        /// </summary>
        private IList<bool> getDefinedStates()
        {
            IList<bool?> bitFieldStates = m_ctrlBitFieldControl.bitFieldItemStates;
            if (bitFieldStates.All(bState => !bState.HasValue))
            {
                return null;
            }
            return bitFieldStates.Select(bState => bState == true).ToList();
        }

        private void m_ctrlBitFieldControl_BitFieldItemStateChanged(object a_sender, EventArgs a_eventArgs)
        {
            validate();
        }

        /// <summary>
        /// Spaces the scale ticks like the bit field items once these have their size.
        /// </summary>
        private void CTimeProgramControl_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            ListViewItem firstItem = findFirstListViewItem(m_ctrlBitFieldControl);
            if (firstItem != null && firstItem.ActualWidth > 0)
            {
                m_ctrlScaleControl.scaleLineDistance = firstItem.ActualWidth + firstItem.Margin.Left + firstItem.Margin.Right;
                m_ctrlScaleControl.Width = m_ctrlScaleControl.scaleLineDistance * CTimeProgramCodec.QUARTER_HOURS_PER_DAY;
                m_ctrlScaleControl.Margin = new Thickness(firstItem.TranslatePoint(new Point(0, 0), m_ctrlBitFieldControl).X, 0, 0, 12);
                m_ctrlScaleControl.InvalidateVisual();
            }
        }

        private static ListViewItem findFirstListViewItem(DependencyObject a_parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_parent); ++i)
            {
                DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
                ListViewItem item = (child as ListViewItem) ?? findFirstListViewItem(child);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        private string m_strHexEncodedString;
    }
}

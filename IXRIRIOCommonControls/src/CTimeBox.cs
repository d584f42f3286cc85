/*
 * Edits a time of day as hours and minutes in two text boxes bound to the timeSpan dependency
 * property. Typing updates timeSpan through textBox_TextChanged once both boxes parse. A change
 * from outside rewrites the boxes through onTimeSpanChanged, except while the change comes from
 * typing, which m_bUpdatingFromText marks. Losing focus rewrites the boxes from timeSpan. The Up
 * and Down keys step the focused field and wrap around.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.Common.Controls
{
    /// <summary>
    /// hh:mm editor: two text boxes for hours (0..23) and minutes (0..59). timeSpan holds the
    /// edited time of day; typed text is taken over when it parses, out-of-range numbers are
    /// clamped and other text is reset to the current value when the box loses focus. The arrow
    /// keys step the focused field by one.
    /// </summary>
    public class CTimeBox : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a binding gets the typed value back without setting Mode.
        /// </summary>
        public static readonly DependencyProperty timeSpanProperty = DependencyProperty.Register(
            "timeSpan", typeof(TimeSpan), typeof(CTimeBox),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onTimeSpanChanged));

        public TimeSpan timeSpan
        {
            get { return (TimeSpan)GetValue(timeSpanProperty); }
            set { SetValue(timeSpanProperty, value); }
        }

        public CTimeBox()
        {
            m_ctrlHoursTextBox = createTextBox();
            m_ctrlMinutesTextBox = createTextBox();

            StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            stackPanel.Children.Add(m_ctrlHoursTextBox);
            stackPanel.Children.Add(new TextBlock() { Text = ":", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) });
            stackPanel.Children.Add(m_ctrlMinutesTextBox);
            Content = stackPanel;

            // Shows the default value of TimeSpan.Zero as 00 and 00 before any binding applies.
            updateTextBoxes();
        }

        private TextBox createTextBox()
        {
            TextBox textBox = new TextBox() { MinWidth = 28, MaxLength = 2, HorizontalContentAlignment = HorizontalAlignment.Right };
            textBox.TextChanged += textBox_TextChanged;
            textBox.LostKeyboardFocus += textBox_LostKeyboardFocus;
            textBox.PreviewKeyDown += textBox_PreviewKeyDown;
            textBox.GotKeyboardFocus += (a_sender, a_args) => ((TextBox)a_sender).SelectAll();
            return textBox;
        }

        private static void onTimeSpanChanged(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_args)
        {
            CTimeBox timeBox = (CTimeBox)a_dependencyObject;
            // While typing drives the change, the boxes are not rewritten; reformatting "7" to
            // "07" in mid-edit would replace text under the caret.
            if (!timeBox.m_bUpdatingFromText)
            {
                timeBox.updateTextBoxes();
            }
        }

        private void updateTextBoxes()
        {
            // Only the Hours and Minutes parts are shown, so a value of one day, 2 hours and 30
            // minutes displays as 02:30.
            m_ctrlHoursTextBox.Text = timeSpan.Hours.ToString("00", CultureInfo.InvariantCulture);
            m_ctrlMinutesTextBox.Text = timeSpan.Minutes.ToString("00", CultureInfo.InvariantCulture);
        }

        private void textBox_TextChanged(object a_sender, TextChangedEventArgs a_args)
        {
            int nHours;
            int nMinutes;
            // Returns while either box is not yet assigned.
            if (m_ctrlHoursTextBox == null || m_ctrlMinutesTextBox == null)
            {
                return;
            }
            // NumberStyles.None rejects signs, spaces and separators, so only digits parse; an
            // empty box leaves timeSpan unchanged.
            if (int.TryParse(m_ctrlHoursTextBox.Text, NumberStyles.None, CultureInfo.InvariantCulture, out nHours)
                && int.TryParse(m_ctrlMinutesTextBox.Text, NumberStyles.None, CultureInfo.InvariantCulture, out nMinutes))
            {
                m_bUpdatingFromText = true;
                // Out-of-range input is clamped, for example "75" minutes gives 59. Seconds and
                // days are dropped.
                timeSpan = new TimeSpan(Math.Min(nHours, 23), Math.Min(nMinutes, 59), 0);
                m_bUpdatingFromText = false;
            }
        }

        private void textBox_LostKeyboardFocus(object a_sender, KeyboardFocusChangedEventArgs a_args)
        {
            // Reformats the box from timeSpan: "7" becomes "07", "75" shows the clamped 59, and
            // unparsable text returns to the current value.
            updateTextBoxes();
        }

        private void textBox_PreviewKeyDown(object a_sender, KeyEventArgs a_args)
        {
            if (a_args.Key != Key.Up && a_args.Key != Key.Down)
            {
                return;
            }
            int nStep = (a_args.Key == Key.Up) ? 1 : -1;
            int nHours = timeSpan.Hours;
            int nMinutes = timeSpan.Minutes;
            if (a_sender == m_ctrlHoursTextBox)
            {
                // Adding 24 before the modulo keeps the result positive, so Down from 0 gives (0 -
                // 1 + 24) % 24 = 23.
                nHours = (nHours + nStep + 24) % 24;
            }
            else
            {
                // Down from minute 0 gives 59, and the hour does not change.
                nMinutes = (nMinutes + nStep + 60) % 60;
            }
            // Setting timeSpan here rewrites both boxes through onTimeSpanChanged, because
            // m_bUpdatingFromText is false.
            timeSpan = new TimeSpan(nHours, nMinutes, 0);
            ((TextBox)a_sender).SelectAll();
            // Marked handled so the arrow key does not also move the caret or the focus.
            a_args.Handled = true;
        }

        private TextBox m_ctrlHoursTextBox;
        private TextBox m_ctrlMinutesTextBox;
        /// <summary>
        /// True only while textBox_TextChanged assigns timeSpan.
        /// </summary>
        private bool m_bUpdatingFromText;
    }
}

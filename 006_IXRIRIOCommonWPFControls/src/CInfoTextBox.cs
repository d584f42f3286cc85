using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// TextBox control that can display additional information text when no text is set.
    /// </summary>
    public class CInfoTextBox : TextBox
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        static CInfoTextBox()
        {
            // Override the normal default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CInfoTextBox), new FrameworkPropertyMetadata(typeof(CInfoTextBox)));

            // We want to register a call-back routine for the Text value.
            TextProperty.OverrideMetadata(typeof(CInfoTextBox), new FrameworkPropertyMetadata(textPropertyChanged));
        }

        /// <summary>
        /// The text that is displayed when the text box is has not text.
        /// </summary>
        public static readonly DependencyProperty textBoxInfoProperty = DependencyProperty.Register("textBoxInfo", typeof(string), typeof(CInfoTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets/sets the text that is displayed when the text box is has not text.
        /// </summary>
        public string textBoxInfo
        {
            get { return (string)GetValue(textBoxInfoProperty); }
            set { SetValue(textBoxInfoProperty, value); }
        }

        /// <summary>
        /// The key is kept private so only this class can change hasText; outside code can read or
        /// bind to it but never set it.
        /// </summary>
        private static readonly DependencyPropertyKey hasTextPropertyKey = DependencyProperty.RegisterReadOnly("hasText", typeof(bool), typeof(CInfoTextBox), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// A property that determines when to show/hide the info text.
        /// </summary>
        public static readonly DependencyProperty hasTextProperty = hasTextPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets true when the text box contains some text.
        /// </summary>
        public bool hasText
        {
            get { return (bool)GetValue(hasTextProperty); }
        }

        /// <summary>
        /// Call-back routine for the text property change.
        /// </summary>
        /// <param name="a_sender">The text box that owns the text property.</param>
        /// <param name="a_args">Information about the property change.</param>
        private static void textPropertyChanged(DependencyObject a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            CInfoTextBox txtBox = (CInfoTextBox)a_sender;
            // Text is treated as never null here; an empty string counts as "no text" and shows
            // the hint.
            bool hasTextContent = txtBox.Text.Length > 0;
            // Writing only on a real change avoids raising a property change, and restyling the
            // hint, on every keystroke.
            if (hasTextContent != txtBox.hasText)
            {
                txtBox.SetValue(hasTextPropertyKey, hasTextContent);
            }
        }
    }
}

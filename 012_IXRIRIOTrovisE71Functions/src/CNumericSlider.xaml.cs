/*
 * Numeric entry control that pairs a text box with a slider and keeps both in step with the Value
 * dependency property. Typed text is filtered to digits, signs, comma and period, then parsed
 * through m_numberFormatConverter and range-checked, with hasValidValue reporting the result.
 * Dragging the slider snaps Value to realMinStepSize and rewrites the text.
 * m_bSliderValueChangeByTextBox is set around each slider update made from the text box, so the
 * slider handler does not write back into Value and the text. Minimum and Maximum are mirrored
 * onto the inner slider, which is hidden when a bound is double.MinValue or double.MaxValue.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Media;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonControls;
using IXRIRIO.BaseTools;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CNumericSlider.xaml
    /// </summary>

    [System.Windows.Markup.ContentProperty("Value")]
    public partial class CNumericSlider : UserControl
    {
        /// <summary>
        /// Property-changed callbacks do not run for the defaults 0 and 100, so the inner slider
        /// keeps the range it starts with until either bound is assigned.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(CNumericSlider),
            new FrameworkPropertyMetadata((double)0, onRangeChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(CNumericSlider),
            new FrameworkPropertyMetadata((double)100, onRangeChanged));


       

        public double Minimum
        {
            set { SetValue(MinimumProperty, value); }
            get { return (double)GetValue(MinimumProperty); }
        }

        public double Maximum
        {
            set { SetValue(MaximumProperty, value); }
            get { return (double)GetValue(MaximumProperty); }
        }




        /// <summary>
        /// Changing decimalPlaces updates both the converter's digit count and the derived step
        /// size.
        /// </summary>
        public static readonly DependencyProperty decimalPlacesProperty =
                    DependencyProperty.Register("decimalPlaces", typeof(int), typeof(CNumericSlider),
                    new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.None,
                    onDecimalPlacesChanged));

        public int decimalPlaces
        {
            set { SetValue(decimalPlacesProperty, value); }
            get { return (int)GetValue(decimalPlacesProperty); }
        }


        /// <summary>
        /// NaN, the default, means the step is derived from decimalPlaces instead.
        /// </summary>
        public static readonly DependencyProperty minStepSizePropoperty =
                   DependencyProperty.Register("minStepSize", typeof(double), typeof(CNumericSlider),
                   new FrameworkPropertyMetadata((double)double.NaN, FrameworkPropertyMetadataOptions.None,
                   onMinStepSizeChanged));

        public double minStepSize
        {
            set { SetValue(minStepSizePropoperty, value); }
            get { return (double)GetValue(minStepSizePropoperty); }
        }

        /// <summary>
        /// Written only by updateRealMinStepSize. Slider moves and loading use it as the grid that
        /// values are snapped to.
        /// </summary>
        private static readonly DependencyPropertyKey realMinStepSizeProperty =
                    DependencyProperty.RegisterReadOnly("realMinStepSize", typeof(double), typeof(CNumericSlider),
                                                        new FrameworkPropertyMetadata((double)0));
        public double realMinStepSize
        {
            private set { SetValue(realMinStepSizeProperty, value); }
            get { return (double)GetValue(realMinStepSizeProperty.DependencyProperty); }
        }

        //
        //		Value
        //

        public static readonly DependencyProperty ValueProperty =
                    DependencyProperty.Register("Value", typeof(double), typeof(CNumericSlider),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onValueChanged));

        /// <summary>
        /// Raised after every change of Value, whether it came from the slider, the text box or a
        /// binding.
        /// </summary>
        public event EventHandler valueChangedEvent;

        /// <summary>
        /// Read-only to callers. It starts as true and is recomputed by text edits, slider moves
        /// and loading.
        /// </summary>
        private static readonly DependencyPropertyKey hasValidValuePropertyKey =
            DependencyProperty.RegisterReadOnly("hasValidValue", typeof(bool), typeof(CNumericSlider),
                                                new FrameworkPropertyMetadata((bool)true, FrameworkPropertyMetadataOptions.None, onHasValidValueChanged));


        public static readonly DependencyProperty hasValidValueProperty = hasValidValuePropertyKey.DependencyProperty;
        public event EventHandler hasValidValueChangedEvent;

        /// <summary>
        /// m_bSelectAll makes the next TextChanged select all again, so the selection survives a
        /// text rewrite such as the one in UserControl_Loaded.
        /// </summary>
        public void selectAll()
        {
            m_ctrlTextBox.Focus();
            m_ctrlTextBox.SelectAll();
            m_bSelectAll = true;
        }

        /// <summary>
        /// For example, minStepSize NaN with decimalPlaces 2 gives 10^-2 = 0.01. An explicit
        /// minStepSize such as 0.5 is used as it is.
        /// </summary>
        private void updateRealMinStepSize()
        {
            double step = (double)GetValue(minStepSizePropoperty);
            if (double.IsNaN(step))
            {
                step = Math.Pow(10, -this.decimalPlaces);
            }
            this.realMinStepSize = step;
        }

        public bool hasValidValue
        {
            private set { SetValue(hasValidValuePropertyKey, value); }
            get { return (bool)GetValue(hasValidValueProperty); }
        }

        public double Value
        {
            set { SetValue(ValueProperty, value); }
            get { return (double)GetValue(ValueProperty); }
        }
        /// <summary>
        /// Formats Value for display and converts typed text back. Its decimalPlaces follows the
        /// control's through onDecimalPlacesChanged.
        /// </summary>
        private CFormatNumberConverter m_numberFormatConverter = new CFormatNumberConverter();

        //
        //		constructor
        //

        public CNumericSlider()
        {
            InitializeComponent();
            // Called directly because property-changed callbacks do not run for default values.
            // With the defaults NaN and 0, this sets a step of 1.
            updateRealMinStepSize();
        }

       
        #region numeric propertys

        protected static void onDecimalPlacesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {

            CNumericSlider slider = (CNumericSlider)o;
            slider.m_numberFormatConverter.decimalPlaces = (int)e.NewValue;
            slider.updateRealMinStepSize();
        }

        protected static void onMinStepSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider slider = (CNumericSlider)o;
            slider.updateRealMinStepSize();
        }

        protected static void onValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider slider = (CNumericSlider)o;
            slider.onValueChanged();
        }

        protected static void onHasValidValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider slider = (CNumericSlider)o;
            slider.onHasValidValueChanged();

        }

        private void onHasValidValueChanged()
        {
            if (hasValidValueChangedEvent != null)
            {
                hasValidValueChangedEvent(this, EventArgs.Empty);
            }
        }


        //
        //		onValueChanged
        //

        protected void onValueChanged()
        {
            if (valueChangedEvent != null)
            {
                this.valueChangedEvent(this, EventArgs.Empty);
            }
        }


        //
        //		onRangeChanged
        //

        protected static void onRangeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider slider = (CNumericSlider)o;

            // Infinite bounds are refused. double.MinValue and double.MaxValue act as an open
            // range instead and hide the slider below.
            if (double.IsInfinity(slider.Maximum) || double.IsInfinity(slider.Minimum))
            {
                throw new ArgumentOutOfRangeException("Ranges are not allowed to be infinite. Use double.MinValue/MaxValue instead.");
            }

            slider.m_ctrlSlider.Minimum = slider.Minimum;
            slider.m_ctrlSlider.Maximum = slider.Maximum;

            // An open bound leaves the slider hidden, and no LargeChange is computed from such a
            // range.
            if (slider.Maximum == double.MaxValue || slider.Minimum == double.MinValue)
            {
                slider.m_ctrlSlider.Visibility = Visibility.Hidden;
            }
            else
            {
                slider.m_ctrlSlider.Visibility = Visibility.Visible;
                slider.updateLargeStep(); //changing the ranges could change the large step as well
            }

        }

        //
        //		updateLargeStep
        //

        private void updateLargeStep()
        {
            // The absolute width is used so swapped bounds still give a positive step; 0..100 and
            // 100..0 both give a LargeChange of 20.
            double range = this.Maximum - this.Minimum;
            
            if (range < 0)
            {
                range = -range;
            }
            m_ctrlSlider.LargeChange = range / 5;

        }

        #endregion
        #region CNumericSlider Events
        private void m_ctrlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {


            // Skipped while the text box is driving the slider, so typed values are not snapped or
            // reformatted while the user types.
            if (!m_bSliderValueChangeByTextBox)
            {
                // Snaps to the step grid, then rounds to decimalPlaces. A slider at 3.14159 with
                // step 0.01 gives round(314.159) = 314, times 0.01 and rounded to 2 places, 3.14.
                // With step 0.5 and 1 place, 3.3 gives round(6.6) = 7, so 3.5.
                Value = Math.Round(Math.Round(m_ctrlSlider.Value*(1 / realMinStepSize))*realMinStepSize,decimalPlaces);

          
                m_ctrlTextBox.Text = m_numberFormatConverter.Convert(Value, null, null,CultureInfo.CurrentCulture).ToString();
                
                hasValidValue = true;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!e.Handled)
            {
                string newString = e.Text;

                // One disallowed character rejects the whole input, so multi-character input is
                // accepted only if every character passes.
                for (int i = 0; i < newString.Length; ++i)
                {
                    char c = newString[i];

                    if (!isAllowedChar(c))
                    {
                        e.Handled = true;
                        SystemSounds.Beep.Play();
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Both ',' and '.' are allowed so either decimal separator can be typed, and the parse in
        /// TextChanged decides whether the text is valid. Char.IsDigit also accepts non-ASCII
        /// Unicode digits.
        /// </summary>
        private bool isAllowedChar(char a_char)
        {
            if (Char.IsDigit(a_char))
            {
                return true;
            }
            if (a_char == '+')
            {
                return true;
            }
            if (a_char == '-')
            {
                return true;
            }
            if (a_char == ',')
            {
                return true;
            }
            if (a_char == '.')
            {
                return true;
            }
            return false;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked as a key press here, separately from the character filter.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                SystemSounds.Beep.Play();
            }
        }

        private bool m_bSelectAll = false;
        /// <summary>
        /// True only for the duration of a slider assignment made from the text box.
        /// </summary>
        private bool m_bSliderValueChangeByTextBox = false;

        private void m_ctrlTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_bSelectAll)
            {
                m_ctrlTextBox.SelectAll();
                m_bSelectAll = false;
            }
            // Only edits made while the box has focus are parsed. Text written by code while the
            // box is unfocused, such as from the slider or on load, does not feed back into Value.
            if (m_ctrlTextBox.IsFocused)
            {
                hasValidValue = true;

                double value;
                // The converter's output is read with the invariant culture, so '.' is the decimal
                // separator there. A parse failure leaves Value unchanged and marks the entry
                // invalid.
                if (!double.TryParse((String)m_numberFormatConverter.ConvertBack(m_ctrlTextBox.Text, null,null,CultureInfo.CurrentCulture), 
                                     NumberStyles.Float, CultureInfo.InvariantCulture,out value))
                {
                    hasValidValue = false;
                    return;
                }
                
                // Out-of-range input pins the slider to the nearest bound but keeps Value as it
                // was. For example, typing 150 with Maximum 100 moves the slider to 100, leaves
                // Value alone and sets hasValidValue to false.
                if (value > Maximum)
                {
                    m_bSliderValueChangeByTextBox = true;
                    m_ctrlSlider.Value = Maximum;
                    m_bSliderValueChangeByTextBox = false;

                    hasValidValue = false;
                    return;
                }
                if (value < Minimum)
                {
                    m_bSliderValueChangeByTextBox = true;
                    m_ctrlSlider.Value = Minimum;
                    m_bSliderValueChangeByTextBox = false;

                    hasValidValue = false;
                    return;
                }

                // An in-range value is stored as typed, without snapping to realMinStepSize.
                m_bSliderValueChangeByTextBox = true;
                m_ctrlSlider.Value = value;
                m_bSliderValueChangeByTextBox = false;

                Value = value;
                hasValidValue = true;
                
            }
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            hasValidValue = true;
            // The starting or bound Value is snapped in the same way as a slider move before it is
            // shown.
            Value = Math.Round(Math.Round(Value * (1 / realMinStepSize)) * realMinStepSize, decimalPlaces);

            String strCurrentText = m_numberFormatConverter.Convert(Value, null, null, CultureInfo.CurrentCulture).ToString();
            // Assigning identical text raises no TextChanged, so the pending select-all is cleared
            // here rather than being left for a later edit.
            if(strCurrentText==m_ctrlTextBox.Text)
            {
                m_bSelectAll = false;
            }
            m_ctrlTextBox.Text = strCurrentText;
            
            // The range check runs after snapping, so a Value outside Minimum..Maximum is shown
            // but flagged invalid.
            if (Value > Maximum)
            {
                hasValidValue = false;
            }
            if (Value < Minimum)
            {
                hasValidValue = false;
            }
        }

        /// <summary>
        /// Opening is marked handled and any attached menu is closed, so no context menu appears on
        /// the slider; the repeat buttons get the same treatment below.
        /// </summary>
        private void m_ctrlSlider_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            Slider s = (Slider)sender;
            if (s.ContextMenu != null)
            {
                s.ContextMenu.IsOpen = false;
            }
        }

        private void RepeatButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            System.Windows.Controls.Primitives.RepeatButton s = (System.Windows.Controls.Primitives.RepeatButton)sender;
            if (s.ContextMenu != null)
            {
                s.ContextMenu.IsOpen = false;
            }
        }
        #endregion

    }
}

/*
 * Keeps a text box and a slider in step around one double Value, clamped to a Minimum–Maximum
 * range and snapped to a step size. Dragging the slider snaps the position to realMinStepSize,
 * rounds it to decimalPlaces, writes it to Value and shows it formatted in the text box. Typing
 * while the box is focused parses the text through the number converter; in-range numbers move the
 * slider and set Value, while unparsable or out-of-range input only sets hasValidValue to false
 * and leaves Value alone. The flag m_bSliderValueChangeByTextBox is raised around every slider
 * move made from typing, so the slider handler does not overwrite the text being edited.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Globalization;
using System.Media;

using IXRIRIO.BaseTools;

namespace IXRIRIO.CommonWPFControls
{
    // Summary:
    //     This attribure tells the parent widget which part of our control is the actual value
    //     This way it becomes easier to set up recursive controls and Designer's Code Completion
    //     still lists all your properties regardless.
    /// <summary>
    /// Interaction logic for CNumericSlider.xaml
    /// </summary>
    [ContentProperty("Value")]
    public partial class CNumericSlider : UserControl
    {
        #region Properties
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty decimalPlacesProperty;
        public static readonly DependencyProperty minStepSizePropoperty;
        public static readonly DependencyProperty ValueProperty;

        public static readonly DependencyProperty hasValidValueProperty;

        /// <summary>
        /// Read-only keys keep the setters of realMinStepSize and hasValidValue private to this
        /// class, while the public properties can still be bound.
        /// </summary>
        static readonly DependencyPropertyKey realMinStepSizeProperty;
        static readonly DependencyPropertyKey hasValidValuePropertyKey;

        /// <summary>
        /// All properties are registered once per type here, before any instance exists; Minimum
        /// defaults to 0, Maximum to 100, decimalPlaces to 0 and Value to 0.
        /// </summary>
        static CNumericSlider()
        {
            MinimumProperty = DependencyProperty.Register(
                "Minimum", typeof(double), typeof(CNumericSlider),
                new FrameworkPropertyMetadata(0d, onRangeChanged));

            MaximumProperty = DependencyProperty.Register(
                "Maximum", typeof(double), typeof(CNumericSlider),
                new FrameworkPropertyMetadata(100d, onRangeChanged));

            decimalPlacesProperty = DependencyProperty.Register(
                "decimalPlaces", typeof(int), typeof(CNumericSlider),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(CNumericSlider.onDecimalPlacesChanged)));

            //minimal step size - will default to 10^-decimalPlaces if NaN
            minStepSizePropoperty = DependencyProperty.Register(
                "minStepSize", typeof(double), typeof(CNumericSlider),
                new FrameworkPropertyMetadata(Double.NaN, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(CNumericSlider.onMinStepSizeChanged)));

            // Value binds two-way by default, so a plain binding in XAML also receives values the
            // user types or drags.
            ValueProperty = DependencyProperty.Register("Value", typeof(double),
                typeof(CNumericSlider), new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(CNumericSlider.onValueChanged)));

            //there's no real reason this value needed to be a dependency property... well, of course it had to be because WPF only allows to bind stuff to dependency propertes.
            //It just shouldn't be public - it should just get read from code...
            realMinStepSizeProperty = DependencyProperty.RegisterReadOnly(
                "realMinStepSize", typeof(double), typeof(CNumericSlider),
                new FrameworkPropertyMetadata(0.0));
            // Its change callback raises hasValidValueChangedEvent; the callback fires only when
            // the stored value really changes.
            hasValidValuePropertyKey = DependencyProperty.RegisterReadOnly("hasValidValue",
                typeof(bool), typeof(CNumericSlider), new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(CNumericSlider.onHasValidValueChanged)));
            hasValidValueProperty = hasValidValuePropertyKey.DependencyProperty;
        }

        #endregion

        #region Events

        public event EventHandler valueChangedEvent; //this will be triggered whenever the user modifies the value - even if the value is not valid (e.g. too big) because it's still more up to date than the current one.
        public event EventHandler hasValidValueChangedEvent; //this will be triggered whenever the current value becomes valid or invalid (which is relevant when the user e.g. entered a too large value)

        #endregion

        /// <summary>
        /// The flag makes the next text change select all again, so text replaced right after this
        /// call still ends up fully selected.
        /// </summary>
        public void selectAll()
        {
            m_ctrlTextBox.Focus();
            m_ctrlTextBox.SelectAll();
            m_bSelectAll = true;
        }

        #region Members

        private bool m_bSelectAll = false;
        /// <summary>
        /// Set only for the duration of a slider assignment made from the text box, so
        /// m_ctrlSlider_ValueChanged can tell that update apart from user dragging.
        /// </summary>
        private bool m_bSliderValueChangeByTextBox = false;
        /// <summary>
        /// Formats Value for display and turns typed text back into an invariant-culture number
        /// string; its decimalPlaces is kept in sync by onDecimalPlacesChanged.
        /// </summary>
        private CFormatNumberConverter m_numberFormatConverter = new CFormatNumberConverter();

        #endregion


        /// <summary>
        /// Used as the snapping grid: an explicit minStepSize wins, and NaN falls back to one unit
        /// of the last shown decimal.
        /// </summary>
        private void updateRealMinStepSize()
        {
            double minSize = (double)GetValue(minStepSizePropoperty);

            if (Double.IsNaN(minSize))
            {
                // For example, decimalPlaces 2 gives 10^-2 = 0.01.
                minSize = Math.Pow(10, -decimalPlaces);
            }

            realMinStepSize = minSize;
        }

        #region Accessors

        //this tells us whether the textbox contains a value that could be parsed. It doesn't necessarily mean, that this new value is allowed to be assigned (e.g. might be too big...)
        public bool hasValidValue
        {
            get { return (bool)GetValue(hasValidValueProperty); }
            private set { SetValue(hasValidValuePropertyKey, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int decimalPlaces
        {
            get { return (int)GetValue(decimalPlacesProperty); }
            set { SetValue(decimalPlacesProperty, value); }
        }

        public double minStepSize
        {
            get { return (double)GetValue(minStepSizePropoperty); }
            set { SetValue(minStepSizePropoperty, value); }
        }

        public double realMinStepSize
        {
            get { return (double)GetValue(realMinStepSizeProperty.DependencyProperty); }
            private set { SetValue(realMinStepSizeProperty, value); }
        }

        #endregion

        public CNumericSlider()
        {

            InitializeComponent();
            // Runs once here because the property callbacks only fire on changes, and the defaults
            // (NaN step, 0 places) would otherwise never produce the initial step size of 1.
            updateRealMinStepSize();
        }

        //Change callback methods
        protected static void onDecimalPlacesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider instance = (CNumericSlider)o;
            // The display format and the fallback step size both depend on decimalPlaces, so both
            // are refreshed together.
            instance.m_numberFormatConverter.decimalPlaces = (int)e.NewValue;
            instance.updateRealMinStepSize();
        }

        protected static void onMinStepSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider instance = (CNumericSlider)o;
            instance.updateRealMinStepSize();
        }

        //method sets value of real slider-control from contents of this property (Value)

        protected static void onValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider instance = (CNumericSlider)o;
            instance.onValueChanged();
        }

        protected static void onHasValidValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider instance = (CNumericSlider)o;
            instance.onHasValidValueChanged();
        }

        private void onHasValidValueChanged()
        {
            if (hasValidValueChangedEvent != null)
            {
                hasValidValueChangedEvent(this, EventArgs.Empty);
            }
        }

        protected void onValueChanged()
        {
            // Mirrors every Value change into the slider, whether it came from a binding, from
            // code or from typing.
            m_ctrlSlider.Value = Value;
            if (valueChangedEvent != null)
            {
                valueChangedEvent(this, EventArgs.Empty);
            }
        }

        protected static void onRangeChanged(
                DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            CNumericSlider instance = (CNumericSlider)o;

            // Both bounds are read from the instance, so the check and the slider update cover
            // whichever one just changed.
            if (Double.IsInfinity(instance.Maximum) || Double.IsInfinity(instance.Minimum))
            {
                throw new ArgumentOutOfRangeException("Ranges are not allowed to be infinite. Use double.MinValue/MaxValue instead.");
            }

            instance.m_ctrlSlider.Minimum = instance.Minimum;
            instance.m_ctrlSlider.Maximum = instance.Maximum;

            // A bound at double.MaxValue or double.MinValue means the range is open, so the slider
            // is hidden and LargeChange is not recomputed.
            if (instance.Maximum == Double.MaxValue || instance.Minimum == Double.MinValue)
            {
                // don't show the slider under certain circumcstances
                instance.m_ctrlSlider.Visibility = Visibility.Hidden;
            }
            else
            {
                instance.m_ctrlSlider.Visibility = Visibility.Visible;
                instance.updateLargeStep();
            }
        }
        private void updateLargeStep()
        {
            double size = this.Maximum - Minimum;
            if (size < 0.0)
            {
                size = -size;
            }
            // The slider jumps a fifth of the range per large step; with the defaults 0 and 100
            // that is 20.
            m_ctrlSlider.LargeChange = (size / 5.0);
        }

        private void m_ctrlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!m_bSliderValueChangeByTextBox)
            {
                // Snaps to the step grid, then rounds to decimalPlaces to drop floating-point
                // noise. With step 0.5, one decimal place and a slider at 3.37: 3.37*2 = 6.74
                // rounds to 7, 7*0.5 = 3.5, and rounding to one place leaves 3.5.
                Value = System.Math.Round(System.Math.Round(m_ctrlSlider.Value * (1.0 / realMinStepSize)) * realMinStepSize, decimalPlaces);
                m_ctrlTextBox.Text = m_numberFormatConverter.Convert(Value, null, null, CultureInfo.CurrentCulture).ToString();
                // A slider position always lies within the range, so the value it produces counts
                // as valid.
                hasValidValue = true;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!e.Handled)
            {
                string ts = e.Text;
                // One disallowed character rejects the whole composition, so pasted or IME text
                // containing a letter is not inserted at all.
                for (int i = 0; i < ts.Length; ++i)
                {
                    char ch = ts[i];
                    if (!isAllowedChar(ch))
                    {
                        e.Handled = true;
                        SystemSounds.Beep.Play();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Both comma and period are accepted whatever the culture; the later parse through the
        /// converter decides whether the text forms a number.
        /// </summary>
        private bool isAllowedChar(char a_char)
        {
            if (Char.IsDigit(a_char))
            {
                //only digits allowed
                return true;
            }
            if( a_char == '+')
            {
                return true;
            }
            if( a_char == '-')
            {
                return true;
            }
            if( a_char == ',')
            {
                return true;
            }
            if( a_char == '.')
            {
                return true;
            }
            return false;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is rejected at key level, in addition to the character filter.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                SystemSounds.Beep.Play();
            }
        }

        private void m_ctrlTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Consumes the flag set by selectAll, so only the first text change after that call
            // selects all.
            if( m_bSelectAll )
            {
                m_ctrlTextBox.SelectAll();
                m_bSelectAll = false;
            }
            // Only edits made while the box has focus are parsed, so text written by the slider
            // handler or on load while the box is unfocused does not feed back into Value.
            if (m_ctrlTextBox.IsFocused)
            {
                hasValidValue = true;

                double newValue;
                // The converter first turns the displayed text into an invariant number string,
                // which is then parsed with invariant rules.
                if (!Double.TryParse((string)m_numberFormatConverter.ConvertBack(m_ctrlTextBox.Text, null, null, CultureInfo.CurrentCulture),
                    NumberStyles.Float, NumberFormatInfo.InvariantInfo, out newValue))
                {
                    hasValidValue = false;
                    return;
                }

                // Too large or too small: the slider is parked at the bound under the guard flag,
                // but Value keeps its last good number and the input is flagged invalid.
                if (newValue > Maximum)
                {
                    m_bSliderValueChangeByTextBox = true;
                    m_ctrlSlider.Value = Maximum;
                    m_bSliderValueChangeByTextBox = false;
                    hasValidValue = false;
                    return;
                }
                if (newValue < Minimum)
                {
                    m_bSliderValueChangeByTextBox = true;
                    m_ctrlSlider.Value = Minimum;
                    m_bSliderValueChangeByTextBox = false;
                    hasValidValue = false;
                    return;
                }
                m_bSliderValueChangeByTextBox = true;
                m_ctrlSlider.Value = newValue;
                m_bSliderValueChangeByTextBox = false;

                // Value is set after the guarded slider update, and its change callback raises
                // valueChangedEvent for the typed number.
                Value = newValue;

                hasValidValue = true;
            }
        }

        /// <summary>
        /// Normalises the initial Value to the step grid and shows it, then flags it invalid if it
        /// lies outside the range; Value itself is not clamped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            hasValidValue = true;
            Value = System.Math.Round(System.Math.Round(Value * (1.0 / realMinStepSize)) * realMinStepSize, decimalPlaces);
            string val = m_numberFormatConverter.Convert(Value, null, null, CultureInfo.CurrentCulture).ToString();
            // Assigning identical text raises no TextChanged, so a pending select-all would
            // otherwise linger until some later edit; it is cleared here instead.
            if( val == m_ctrlTextBox.Text )
            {
                m_bSelectAll = false;
            }
            m_ctrlTextBox.Text = val;

            if (Value > Maximum)
            {
                hasValidValue = false;
            }
            if (Value < Minimum)
            {
                hasValidValue = false;
            }
        }
    }
}

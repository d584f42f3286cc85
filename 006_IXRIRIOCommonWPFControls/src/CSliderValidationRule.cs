/*
 * Checks text typed for a numeric slider: it must parse as a number and lie within the slider's
 * Minimum and Maximum, otherwise validation fails with an empty message.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace IXRIRIO.CommonWPFControls
{
    internal class CSliderValidationRule : ValidationRule
    {
        private CNumericSlider m_numberSlider;

        public CSliderValidationRule(CNumericSlider a_numberSlider)
        {
            m_numberSlider = a_numberSlider;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            double fDParsedValue;
            // Commas are turned into dots and parsed with the invariant culture, so "2,5" and
            // "2.5" both yield 2.5 whatever the current culture is.
            if (!Double.TryParse(value.ToString().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fDParsedValue))
            {
                return new ValidationResult(false, "");
            }
            // Both bounds are inclusive: a value equal to Minimum or Maximum passes.
            if (fDParsedValue < m_numberSlider.m_ctrlSlider.Minimum)
            {
                return new ValidationResult(false, "");
            }
            if (fDParsedValue > m_numberSlider.m_ctrlSlider.Maximum)
            {
                return new ValidationResult(false, "");
            }
            return new ValidationResult(true, null);
        }
    }
}
